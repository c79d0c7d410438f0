using UnityEngine;

/// <summary>
/// Positions UI against a given Transform and toggles its visibility.
/// </summary>
public interface Selectable{
	void SetUIPosition(Transform transform);

	void Show();
	void Hide();
}

/*
 * Exposes option labels, the selected index, and a way to apply an option by index.
 */
using UnityEngine;

public interface ILevelLayerOptions
{
    string[] GetOptions();
    int GetCurrentOption();
    void ApplyOption(int option);
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A component of AI Tracker that is responsible for visually showing a non-normalized value number!
/// </summary>
public class AITrackerBar : MonoBehaviour
{
    /// <summary>
    /// The bar image
    /// </summary>
    [SerializeField]
    Image barImage;
    /// <summary>
    /// The value text for the bar.
    /// </summary>
    [SerializeField]
    Text valueText;
    [SerializeField]
    Text titleText;
    [SerializeField]
    RectTransform rt;

    public void Awake()
    {
        
    }

    public void UpdateValue(float value)
    {
        valueText.text = value.ToString("F2");
        // The text shows the raw value, but Image clamps fillAmount to 0..1, so any value above 1
        // draws a full bar.
        barImage.fillAmount = value;
    }

    public void SetColor(Color color)
    {
        barImage.color = color;
    }

    public void SetTitleText(string text)
    {
        titleText.text = text;
    }

    /// <summary>
    /// Only x and y are used, because sizeDelta is two-dimensional. A Vector2 argument converts
    /// implicitly.
    /// </summary>
    public void SetScale(Vector3 sizeDelta)
    {
        rt.sizeDelta = sizeDelta;
    }
}

/*
 * Converts between HSV and Color: into HSV through the ToHSV extension, and back through the
 * piecewise hue ramps below, with alpha passed through unchanged.
 */
using UnityEngine;

// A colour as hue, saturation, value and alpha, each from 0 to 1.
public struct ColorHSV
{
	public float h;
	public float s;
	public float v;
	public float a;

	public ColorHSV(float h, float s, float v, float a)
	{
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = a;
	}

	public static explicit operator ColorHSV(Color rgb)
	{
		return rgb.ToHSV();
	}

	public static implicit operator Color(ColorHSV hsv)
	{
		// For hue 0: r = 2 clamped to 1, g = 0, b = -2 clamped to 0, giving red. Saturation 0
		// turns each channel to 1, and value scales the result.
		float r = Mathf.Clamp01(Mathf.Abs(hsv.h * 6f - 3f) - 1f);
		float g = Mathf.Clamp01(2f - Mathf.Abs(hsv.h * 6f - 2f));
		float b = Mathf.Clamp01(2f - Mathf.Abs(hsv.h * 6f - 4f));
		return new Color(((r - 1f) * hsv.s + 1f) * hsv.v, ((g - 1f) * hsv.s + 1f) * hsv.v, ((b - 1f) * hsv.s + 1f) * hsv.v, hsv.a);
	}
}

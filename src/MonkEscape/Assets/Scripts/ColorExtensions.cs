/*
 * Converts an RGB Color to ColorHSV and passes alpha through unchanged. It first computes hue,
 * chroma and value, then takes saturation as chroma divided by value.
 */
using UnityEngine;

public static class ColorExtension
{
	private const float EPSILON = 0.0000000001f;

	public static ColorHSV ToHSV(this Color rgb)
	{
		Vector3 hcv = RGBtoHCV(rgb);
		// EPSILON stops black from dividing by zero, so black gets a saturation of 0.
		float s = hcv.y / (hcv.z + EPSILON);
		return new ColorHSV(hcv.x, s, hcv.z, rgb.a);
	}

	private static Vector3 RGBtoHCV(Color rgb)
	{
		Vector4 p = (rgb.g < rgb.b) ? new Vector4(rgb.b, rgb.g, -1.0f, 0.6666666666666666f) : new Vector4(rgb.g, rgb.b, 0f, -0.3333333333333333f);
		Vector4 q = (rgb.r < p.x) ? new Vector4(p.x, p.y, p.w, rgb.r) : new Vector4(rgb.r, p.y, p.z, p.x);
		float c = q.x - Mathf.Min(q.w, q.y);
		float h = Mathf.Abs((q.w - q.y) / (6.0f * c + EPSILON) + q.z);
		return new Vector3(h, c, q.x);
	}
}

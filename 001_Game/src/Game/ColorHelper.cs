/*
 * Holds colour helpers for Unity Color: two distance measures between colours, one ignoring alpha
 * and one including it, and an HSV shift that adds offsets to hue, saturation, value and alpha.
 */
using UnityEngine;

namespace Game
{
	public static class ColorHelper
	{
		/// <summary>
		/// 获取RGB颜色的位差，用于判断两个颜色的差异性，顺便排除alpha影响
		/// 最大的颜色位差约为147.22
		/// color1与color2的RGB颜色位差=√[(r1-r2)²+(g1-g2)²+(b1-b2)²]*255/3
		/// 当两种颜色的位差在0-位差系数范围内，我们就认为两种颜色相同。
		/// </summary>
		public static float getColorDifferenceRGB(this Color color1, Color color2)
		{
			Color colorOffset = color1 - color2;
			float distance = Mathf.Pow(colorOffset.r, 2) + Mathf.Pow(colorOffset.g, 2) + Mathf.Pow(colorOffset.b, 2);
			// For example, pure red against black gives sqrt(1) * 255 / 3 = 85.
			return Mathf.Sqrt(distance) * 255 / 3;
		}

		/// <summary>
		/// 获取RGBA颜色的位差，用于判断两个颜色的差异性
		/// 最大的颜色位差为127.5
		/// color1与color2的RGBA颜色位差=√[(r1-r2)²+(g1-g2)²+(b1-b2)²+(a1-a2)²]*255/4
		/// 当两种颜色的位差在0-位差系数范围内，我们就认为两种颜色相同。
		/// </summary>
		public static float getColorDifferenceRGBA(this Color color1, Color color2)
		{
			Color colorOffset = color1 - color2;
			float distance = Mathf.Pow(colorOffset.r, 2) + Mathf.Pow(colorOffset.g, 2) + Mathf.Pow(colorOffset.b, 2) + Mathf.Pow(colorOffset.a, 2);
			return Mathf.Sqrt(distance) * 255 / 4;
		}

		public static UnityEngine.Color modifyHSV(this UnityEngine.Color color, float hue, float saturation, float value, float alpha)
		{
			Color.RGBToHSV(color, out var h, out var s, out var v);
			// Hue is given in degrees, and saturation and value in percent. For example, hue -30
			// on h = 0.05 gives about -0.0333, which wraps to about 0.9667; only negative results
			// are wrapped.
			h += hue / 360;
			h = h < 0 ? 1 + h : h;
			// A saturation of +20 adds 0.2, and the sum is then clamped to the 0..1 range.
			s = Mathf.Clamp01(s + saturation / 100);
			v = Mathf.Clamp01(v + value / 100);
			float a = color.a;
			color = Color.HSVToRGB(h, s, v);
			// Alpha is taken from the input colour, not HSVToRGB's result, and the offset is in
			// 0..1 units.
			color.a = Mathf.Clamp01(a + alpha);
			return color;
		}
	}
}

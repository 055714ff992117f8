/*
 * Color helpers: extension methods that replace alpha, an HSV-to-RGB conversion, tinting toward
 * white or toward grey, and conversions between colors and packed 24-bit integers or six-digit hex
 * strings. The integer and hex forms carry only red, green and blue, so alpha is dropped on the
 * way out and set opaque on the way back.
 */
using UnityEngine;

public static class ColorUtils {
	public static Color SetAlpha(this Color color, float alpha) {
		return new Color(color.r, color.g, color.b, alpha);
	}

    public static Color SetAlpha(this Color color, int alpha)
    {
        // This overload treats alpha as 0..255, so 128 gives about 0.502.
        return new Color(color.r, color.g, color.b, alpha / 255f);
    }

    /// <summary>
    /// Expects h in degrees 0..360 and s, v in 0..1. For example h=120, s=1, v=1 gives pure green.
    /// h=360 wraps around to 0, which gives red.
    /// </summary>
    public static Color FromHSV(float h, float s, float v, float a = 1f) {
		// Zero saturation gives a grey of brightness v, whatever the hue.
		if(s == 0) {
			return new Color(v,v,v,a);
		}
		// Normalize
		float k = (h % 360f) / 60f;
		// i is the 60-degree sector of the hue and f the position inside it; for example, h=90
		// gives k=1.5, i=1 and f=0.5.
		int i = (int)k;
		float f = k - i;
		float p = v * (1f - s);
		float q = v * (1f - s * f);
		float t = v * (1f - s * (1f - f));
		Color result = new Color(0,0,0,a);
		switch(i)
        {
			case 0:
				result.r = v;
				result.g = t;
				result.b = p;
				break;
			case 1:
				result.r = q;
				result.g = v;
				result.b = p;
				break;
			case 2:
				result.r = p;
				result.g = v;
				result.b = t;
				break;
			case 3:
				result.r = p;
				result.g = q;
				result.b = v;
				break;
			case 4:
				result.r = t;
				result.g = p;
				result.b = v;
				break;
			default:
				result.r = v;
				result.g = p;
				result.b = q;
				break;
		}
		return result;
	}

	public static Color Lighten(Color color, float percent)
    {
		float hMix = color.r;
		float sMix = color.g;
		float lMix = color.b;
		// Each channel moves the given fraction of its distance to 1, so r=0.5 with percent 0.5
		// gives 0.75. A percent above 1 pushes any channel below 1 past 1, which returns white
		// with alpha 1.
		hMix = (1f - color.r) * percent + color.r;
		sMix = (1f - color.g) * percent + color.g;
		lMix = (1f - color.b) * percent + color.b;
		if(hMix > 1f || sMix > 1f || lMix > 1f) {
			return Color.white;
		} else {
			return new Color(hMix, sMix, lMix, color.a);
		}
	}

	public static Color Desaturate(Color color, float percent)
    {
		// Grey level comes from the weights 0.3, 0.6 and 0.1; percent 1 gives that grey, and 0
		// leaves the color unchanged.
		float L = 0.3f * color.r + 0.6f * color.g + 0.1f * color.b;
		float mixR = color.r + percent * (L - color.r);
		float mixG = color.g + percent * (L - color.g);
		float mixB = color.b + percent * (L - color.b);
		return new Color(mixR, mixG, mixB, color.a);
	}

	public static int ToInt(Color32 colorRGB)
    {
		// Packs the channels as r·65536 + g·256 + b; for example, (255, 128, 0) gives 16744448.
		int colorINT = colorRGB.r * 256 * 256 + colorRGB.g * 256 + colorRGB.b;
		return colorINT;
	}

	public static Color32 FromInt(int colorINT)
    {
		Color32 color = new Color32(0,0,0,255);

		color.b = (byte)(colorINT % 256);
		color.g = (byte)((colorINT / 256) % 256);
		color.r = (byte)(((colorINT / 256) / 256) % 256);

		return color;
	}

	public static string ToHex(Color32 color)
    {
		string hex =
			color.r.ToString("X2") +
			color.g.ToString("X2") +
			color.b.ToString("X2");
		return hex;
	}

	public static Color FromHex(string hex)
    {
		// The input is expected without a leading '#', which is added here for ColorUtility.
		hex = "#" + hex;
		ColorUtility.TryParseHtmlString(hex, out Color color);
		return color;
	}
}

/*
 * Measures how different two colours look. Each Unity Color goes from sRGB to linear RGB, then to
 * CIE XYZ with the D65 white point, then to CIE L*a*b*. The method returns the straight-line
 * distance between the two Lab points, which is the CIE76 delta E. Alpha is ignored.
 */
using UnityEngine;

public class ColorPerceptionV2
{
    public static float GetPerceptualDifference(Color color1, Color color2)
    {
        Vector3 lab1 = RgbToLab(color1);
        Vector3 lab2 = RgbToLab(color2);
        // Example: white gives about Lab (100, 0, 0) and black gives (0, 0, 0), so their distance
        // is about 100. Identical colours give 0.
        return Vector3.Distance(lab1, lab2);
    }

    private static Vector3 RgbToLab(Color color)
    {
        Vector3 xyz = RgbToXyz(color);
        return XyzToLab(xyz);
    }

    private static Vector3 RgbToXyz(Color color)
    {
        float r = PivotRgb(color.r);
        float g = PivotRgb(color.g);
        float b = PivotRgb(color.b);

        float x = r * 0.4124564f + g * 0.3575761f + b * 0.1804375f;
        float y = r * 0.2126729f + g * 0.7151522f + b * 0.0721750f;
        float z = r * 0.0193339f + g * 0.1191920f + b * 0.9503041f;

        return new Vector3(x, y, z);
    }

    private static Vector3 XyzToLab(Vector3 xyz)
    {
        xyz.x /= 0.95047f;
        xyz.y /= 1.00000f;
        xyz.z /= 1.08883f;

        xyz.x = PivotXyz(xyz.x);
        xyz.y = PivotXyz(xyz.y);
        xyz.z = PivotXyz(xyz.z);

        float l = 116 * xyz.y - 16;
        float a = 500 * (xyz.x - xyz.y);
        float b = 200 * (xyz.y - xyz.z);

        return new Vector3(l, a, b);
    }

    private static float PivotRgb(float n)
    {
        return (n > 0.04045f) ? Mathf.Pow((n + 0.055f) / 1.055f, 2.4f) : n / 12.92f;
    }

    private static float PivotXyz(float n)
    {
        // Below the threshold the linear branch keeps Lab defined near black: an XYZ value of 0
        // maps to 16/116, which makes L exactly 0.
        return (n > 0.008856f) ? Mathf.Pow(n, 1 / 3f) : 7.787f * n + 16 / 116f;
    }
}

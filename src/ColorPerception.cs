using UnityEngine;

/// <summary>
/// Scores how alike two colours look using Euclidean distance in CIELAB.
/// </summary>
public class ColorPerception 
{
    public static float GetPerceptualDifference(Color color1, Color color2)
    {
        // Convert RGB to CIELAB
        Vector3 lab1 = RgbToLab(color1);
        Vector3 lab2 = RgbToLab(color2);

        // Calculate Euclidean distance in Lab space
        float distance = Vector3.Distance(lab1, lab2);

        // Normalize the distance to a 0-100 scale (where 0 is identical and 100 is maximally different)
        // Note: The maximum possible distance in Lab space for RGB colors is approximately 176
        float normalizedDistance = 100 * (1 - Mathf.Min(distance, 176) / 176);

        // Returns 100 for identical colours, falling to 0 at a distance of 176 or more. Example: a
        // distance of 44 gives 100 * (1 - 44/176) = 75.
        return normalizedDistance;
    }

    private static Vector3 RgbToLab(Color color)
    {
        Vector3 xyz = RgbToXyz(color);
        return XyzToLab(xyz);
    }

    private static Vector3 RgbToXyz(Color color)
    {
        // Expects sRGB channels in 0..1 and undoes the sRGB gamma to get linear light. Alpha is
        // ignored.
        float r = PivotRgb(color.r);
        float g = PivotRgb(color.g);
        float b = PivotRgb(color.b);

        // Observer. = 2°, Illuminant = D65
        float x = r * 0.4124564f + g * 0.3575761f + b * 0.1804375f;
        float y = r * 0.2126729f + g * 0.7151522f + b * 0.0721750f;
        float z = r * 0.0193339f + g * 0.1191920f + b * 0.9503041f;

        return new Vector3(x, y, z);
    }

    private static Vector3 XyzToLab(Vector3 xyz)
    {
        // Dividing by the white point maps white to L=100, a=0, b=0.
        float x = xyz.x / 0.95047f; // Reference X
        float y = xyz.y / 1.00000f; // Reference Y
        float z = xyz.z / 1.08883f; // Reference Z

        x = PivotXyz(x);
        y = PivotXyz(y);
        z = PivotXyz(z);

        float l = (116f * y) - 16f;
        float a = 500f * (x - y);
        float b = 200f * (y - z);

        return new Vector3(l, a, b);
    }

    private static float PivotRgb(float n)
    {
        return n > 0.04045f ? Mathf.Pow((n + 0.055f) / 1.055f, 2.4f) : n / 12.92f;
    }

    private static float PivotXyz(float n)
    {
        // The linear segment below 0.008856 avoids the cube root's steep slope near zero.
        return n > 0.008856f ? Mathf.Pow(n, 1f / 3f) : 7.787f * n + 16f / 116f;
    }
}

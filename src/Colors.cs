/*
 * Measures how different two colors look. It converts each sRGB color to CIELAB under the D65
 * white point and returns the straight-line distance between the two Lab points, the CIE 1976
 * delta E, where 0 means identical.
 */
using System;
using UnityEngine;

public static class Colors
{
    private static double[] RGBtoLABColors(Color c)
    {
        double r, g, b, var_X, var_Y, var_Z, var_R, var_G, var_B;
        double Ref_X = 95.047;
        double Ref_Y = 100.0;
        double Ref_Z = 108.883;


        r = c.r; g = c.g; b = c.b;
        // Undoes the sRGB gamma curve per channel, using a linear segment near black and a power
        // curve above it.
        if (r > 0.04045)
            r = Math.Pow((r + 0.055) / 1.055, 2.4000);
        else
            r = r / 12.92;
        if (g > 0.04045)
            g = Math.Pow((g + 0.055) / 1.055, 2.4000);
        else
            g = g / 12.92;
        if (b > 0.04045)
            b = Math.Pow((b + 0.055) / 1.055, 2.4000);
        else
            b = b / 12.92;

        // Scales the channels to 0-100 so the XYZ values share the scale of the reference white
        // below.
        r = r * 100.0; g = g * 100.0; b = b * 100.0;
        //X = 0.4124 * R + 0.3576 * G + 0.1805 * B
        //Y = 0.2126 * R + 0.7152 * G + 0.0722 * B
        //Z = 0.0193 * R + 0.1192 * G + 0.9505 * B
        var_X = 0.4124 * r + 0.3576 * g + 0.1805 * b;
        var_Y = 0.2126 * r + 0.7152 * g + 0.0722 * b;
        var_Z = 0.0193 * r + 0.1192 * g + 0.9505 * b;

        var_R = var_X / Ref_X;          //ref_X =  95.047   Observer= 2°, Illuminant= D65
        var_G = var_Y / Ref_Y;          //ref_Y = 100.000
        var_B = var_Z / Ref_Z;          //ref_Z = 108.883

        // Takes the cube root above the small threshold and uses a straight line below it, where a
        // cube root would be too steep.
        if (var_R > 0.008856)
            var_R = Math.Pow(var_R, 0.3333333333);
        else
            var_R = (7.787 * var_R) + (16.0 / 116.0);
        if (var_G > 0.008856)
            var_G = Math.Pow(var_G, 0.3333333333);
        else
            var_G = (7.787 * var_G) + (16.0 / 116.0);
        if (var_B > 0.008856)
            var_B = Math.Pow(var_B, 0.3333333333);
        else
            var_B = (7.787 * var_B) + (16.0 / 116.0);

        // L depends only on Y. White gives Y = 100, so L = 100; black gives 16/116, so L = 0.
        return new double[] { ((116.0 * var_G) - 16.0), (500.0 * (var_R - var_G)), (200.0 * (var_G - var_B)) };
    }

    public static double CalculateDeltaE(Color colorX, Color colorY)
    {
        double[] labx = RGBtoLABColors(colorX);
        double[] laby = RGBtoLABColors(colorY);
        double deltaL = (labx[0] - laby[0]) * (labx[0] - laby[0]);
        double deltaA = (labx[1] - laby[1]) * (labx[1] - laby[1]);
        double deltaB = (labx[2] - laby[2]) * (labx[2] - laby[2]);
        // Black against white yields about 100, almost all of it from L; equal inputs yield 0.
        return Math.Sqrt(deltaL + deltaA + deltaB);    //Use CIE 1976
    }
}

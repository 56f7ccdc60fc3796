/*
 * Checks three colour-difference functions against fixed Unity colours: identical colours and
 * black against white. ColorPerception is a 0–100 similarity score, while Colors.CalculateDeltaE
 * and ColorPerceptionV2 give the raw Lab distance.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ColorTests
{
    /// <summary>
    /// Two fixed, clearly different colours, so the symmetry check compares two real, non-zero
    /// distances.
    /// </summary>
    private static readonly Color Orange = new Color(0.9f, 0.5f, 0.1f);
    private static readonly Color Blue = new Color(0.1f, 0.3f, 0.85f);

    [Fact]
    public void ColorPerceptionScoresIdenticalAt100AndFallsWithLabDistance()
    {
        // The third argument is the number of decimal places both values are rounded to before
        // comparing.
        Assert.Equal(100, ColorPerception.GetPerceptualDifference(Orange, Orange), 3);
        // White and black lie 100 apart in Lab: 100 * (1 - 100 / 176).
        Assert.Equal(43.18, ColorPerception.GetPerceptualDifference(new Color(1, 1, 1), new Color(0, 0, 0)), 2);
    }

    [Fact]
    public void ColorsDeltaEIsZeroForIdenticalAndTheLabDistanceOtherwise()
    {
        Assert.Equal(0, Colors.CalculateDeltaE(Orange, Orange), 9);
        Assert.Equal(100, Colors.CalculateDeltaE(new Color(1, 1, 1), new Color(0, 0, 0)), 1);
        // Swapping the arguments must give the same distance to nine places.
        Assert.Equal(Colors.CalculateDeltaE(Orange, Blue), Colors.CalculateDeltaE(Blue, Orange), 9);
    }

    [Fact]
    public void ColorPerceptionV2GivesTheLabDistance()
    {
        Assert.Equal(0, ColorPerceptionV2.GetPerceptualDifference(Orange, Orange), 3);
        Assert.Equal(100, ColorPerceptionV2.GetPerceptualDifference(new Color(1, 1, 1), new Color(0, 0, 0)), 1);
    }
}

/*
 * Tolerance comparisons for float and int; a difference exactly equal to the tolerance still
 * counts as equal.
 */
namespace DorneVex.Extensions;

public static class DXExtensions
{
    /// <summary>|a − b| ≤ tolerance.</summary>
    public static bool AlmostEqual(this float a, float b, float tolerance) => Math.Abs(a - b) <= tolerance;

    /// <summary>|a − b| ≤ tolerance.</summary>
    public static bool AlmostEqual(this int a, int b, int tolerance) => Math.Abs(a - b) <= tolerance;
}

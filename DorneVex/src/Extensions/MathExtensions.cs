using DorneVex.Model;

namespace DorneVex.Extensions;

public static class MathExtensions
{
    public static double ToDegrees(this double radians) => radians * 180 / Math.PI;

    public static double ToRadians(this double degrees) => degrees * Math.PI / 180;

    /// <summary>
    /// The compass orientation of a bearing in degrees clockwise from north.
    /// </summary>
    public static Orientation ToOrientation(this double bearing) => new Orientation(bearing);

    /// <summary>The mean of the red, green and blue channels.</summary>
    public static double AverageRGB(this System.Drawing.Color color) => (color.R + color.G + color.B) / 3d;
}

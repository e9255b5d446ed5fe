using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using MediaColor = System.Windows.Media.Color;

namespace ZenmeTec.Utils;

/// <summary>
/// Conversions from the extracted geometry to the 3D viewer's types.
/// </summary>
internal static class ViewerExtensions
{
    public static Vector3Collection ToVector3Collection(this IEnumerable<Point3D> points)
    {
        return new Vector3Collection(points.Select(p => new Vector3((float)p.X, (float)p.Y, (float)p.Z)));
    }

    public static IntCollection ToIntCollection(this IEnumerable<int> values)
    {
        return new IntCollection(values);
    }

    /// <summary>
    /// Revit's Z-up coordinates to the viewer's Y-up ones: (x, y, z) becomes (x, z, -y).
    /// </summary>
    public static Vector3Collection ConvertToRightHand(this Vector3Collection positions)
    {
        return new Vector3Collection(positions.Select(p => new Vector3(p.X, p.Z, -p.Y)));
    }

    /// <summary>
    /// alpha is a percentage (0 to 100).
    /// </summary>
    public static Color4 ToColor4(this MediaColor colour, float alpha)
    {
        return new Color4(colour.R / 255f, colour.G / 255f, colour.B / 255f, alpha / 100f);
    }
}

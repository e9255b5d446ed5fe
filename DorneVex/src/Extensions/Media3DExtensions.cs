using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace DorneVex.Extensions;

/// <summary>
/// Conversions of WPF and viewer geometry.
/// </summary>
public static class Media3DExtensions
{
    /// <summary>
    /// From Revit's coordinates (Z up) to the viewer's (Y up): (x, y, z) → (x, z, −y).
    /// </summary>
    public static Point3D ConvertToRightHand(this Point3D point) => new Point3D(point.X, point.Z, -point.Y);

    /// <inheritdoc cref="ConvertToRightHand(Point3D)"/>
    public static Vector3D ConvertToRightHand(this Vector3D vector) => new Vector3D(vector.X, vector.Z, -vector.Y);

    /// <inheritdoc cref="ConvertToRightHand(Point3D)"/>
    public static List<Point3D> ConvertToRightHand(this IEnumerable<Point3D> points) => points.Select(i => i.ConvertToRightHand()).ToList();

    public static Vector3Collection ToVector3Collection(this IEnumerable<Point3D> points) =>
        new Vector3Collection(points.Select(i => new Vector3((float)i.X, (float)i.Y, (float)i.Z)));

    public static IntCollection ToIntCollection(this IEnumerable<int> indices) => new IntCollection(indices);

    public static Color4 ToColor4(this SolidColorBrush brush) =>
        new Color4(brush.Color.R / 255f, brush.Color.G / 255f, brush.Color.B / 255f, brush.Color.A / 255f);
}

using System.Linq;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using MediaColor = System.Windows.Media.Color;

namespace ZenmeTec.Utils;

/// <summary>
/// Conversions from the extracted geometry to the 3D viewer's types.
/// </summary>
internal static class ViewerExtensions
{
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

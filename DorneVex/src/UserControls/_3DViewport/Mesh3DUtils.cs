using System.Windows.Media.Media3D;
using DorneVex.Model;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;

namespace DorneVex.UserControls._3DViewport;

/// <summary>
/// Builds small meshes for the 3D viewport and their texture coordinates.
/// </summary>
public class Mesh3DUtils
{
    private static readonly Lazy<Mesh3DUtils> _instance = new(() => new Mesh3DUtils());

    public static Mesh3DUtils Instance => _instance.Value;

    /// <summary>
    /// A round marker (sphere) at the centre, coloured by the material; its opacity percentage
    /// is the transparency. It is tagged with the material's name, by which it can be found again.
    /// </summary>
    public MeshGeometryModel3D CreateEllipse(Vector3 center, double radius, FPMaterialModel material)
    {
        var builder = new MeshBuilder();
        builder.AddSphere(center, radius);
        var color = material.MaterialColor;

        return new MeshGeometryModel3D
        {
            Geometry = builder.ToMeshGeometry3D(),
            Tag = material.MaterialName,
            Material = new PhongMaterial
            {
                DiffuseColor = new Color4(color.R / 255f, color.G / 255f, color.B / 255f, 1 - material.MaterialOpacity / 100f)
            }
        };
    }

    /// <summary>
    /// Planar texture coordinates: the positions are projected along the normal's main axis (along
    /// the thinnest extent when no normal is given), and one texture tile spans the chosen extent
    /// of their bounds. The image is upright on side faces and has its top to the north on
    /// horizontal ones.
    /// </summary>
    public Vector2Collection CreateUVs(Vector3Collection positions, TexturePatternSideEnum side, Vector3D? normal = null)
    {
        var uvs = new Vector2Collection(positions.Count);
        if (positions.Count == 0) return uvs;

        var min = positions.Aggregate(Vector3.Min);
        var size = positions.Aggregate(Vector3.Max) - min;
        var extents = new[] { size.X, size.Y, size.Z };

        int axis;
        if (normal is { } n)
            axis = Math.Abs(n.X) >= Math.Abs(n.Y) && Math.Abs(n.X) >= Math.Abs(n.Z) ? 0 : Math.Abs(n.Y) >= Math.Abs(n.Z) ? 1 : 2;
        else
            axis = Array.IndexOf(extents, extents.Min());

        // u runs along the first index, v along the second
        var (u, v) = axis switch { 0 => (2, 1), 1 => (0, 2), _ => (0, 1) };
        // seen from outside: the +X and -Z faces run right-to-left in u, the bottom face upside down in v
        var flipU = normal is { } m && (axis == 0 ? m.X > 0 : axis == 2 && m.Z < 0);
        var flipV = axis != 1 || normal is { Y: < 0 };
        var tile = extents.OrderBy(e => e).ElementAt((int)side);
        if (tile <= 0) tile = 1;

        foreach (var p in positions)
        {
            var s = (p[u] - min[u]) / tile;
            var t = (p[v] - min[v]) / tile;
            uvs.Add(new Vector2(flipU ? 1 - s : s, flipV ? 1 - t : t));
        }

        return uvs;
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using ZenmeTec.Model;
using ZenmeTec.ViewModels.Objects;
using MediaColor = System.Windows.Media.Color;
using RevitMaterial = Autodesk.Revit.DB.Material;

namespace ZenmeTec.Utils;

/// <summary>
/// Turns the faces of a glazed unit, or solids, into triangles for the 3D viewer: three vertices
/// per triangle, coloured like their Revit material.
/// </summary>
internal class DXGeometryExtractor
{
    /// <summary>
    /// One face per component of the unit; faces whose id (hash code) is listed are highlighted.
    /// </summary>
    public List<List<HFace>> Extract(Document document, GAWindow glazedUnit, List<string> highlightIdStrings = null)
    {
        return new List<List<HFace>>
        {
            glazedUnit.AllComponents
                .Select(c => ToHFace(document, c.Face, highlightIdStrings?.Contains(c.Face.GetHashCode().ToString()) == true))
                .ToList()
        };
    }

    /// <summary>
    /// The faces of each solid, highlighted.
    /// </summary>
    public List<List<HFace>> Extract(Document document, List<Solid> solids)
    {
        return solids.Select(s => s.Faces.OfType<Face>().Select(f => ToHFace(document, f, true)).ToList()).ToList();
    }

    private static HFace ToHFace(Document document, Face face, bool highlighted)
    {
        Mesh mesh = face.Triangulate();
        var vertices = new List<Point3D>();
        for (int i = 0; i < mesh.NumTriangles; i++)
        {
            MeshTriangle triangle = mesh.get_Triangle(i);
            for (int v = 0; v < 3; v++)
            {
                XYZ point = triangle.get_Vertex(v);
                vertices.Add(new Point3D(point.X, point.Y, point.Z));
            }
        }

        var material = document.GetElement(face.MaterialElementId) as RevitMaterial;
        int opacity = 100 - (material?.Transparency ?? 0);
        MediaColor colour = material == null
            ? Colors.LightGray
            : MediaColor.FromArgb((byte)(255 * opacity / 100), material.Color.Red, material.Color.Green, material.Color.Blue);

        return new HFace
        {
            Vertices = vertices,
            Indices = Enumerable.Range(0, vertices.Count).ToList(),
            MaterialId = face.MaterialElementId.IntegerValue,
            MaterialName = material?.Name,
            MaterialColour = colour,
            MaterialOpacity = opacity,
            Highlighted = highlighted
        };
    }
}

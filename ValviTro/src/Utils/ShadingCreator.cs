/*
 * Builds the faces of a shading device above a window mesh from three values captured in the
 * constructor: the window's vertex positions, their highest Y and the averaged normal. A zero
 * thickness gives one flat face. Any other thickness gives six faces derived from the same
 * vertices, with the top, bottom and end faces reusing points of the earlier faces. Each face is
 * wrapped as a FaceObject with its own material.
 */
using System.Windows.Media.Media3D;
using DorneVex.Model;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3 = SharpDX.Vector3;

namespace ValviTro.Utils;

public class ShadingCreator
{
    private readonly MeshGeometry3D _meshGeometryModel;
    /// <summary>
    /// Vertices whose Y equals this value are treated as the window's top edge by every face
    /// builder.
    /// </summary>
    private readonly float _maxY;
    private readonly List<Vector3> _postions;
    /// <summary>
    /// Only the X and Z parts are used, so every depth offset is horizontal.
    /// </summary>
    private readonly Vector3 _normal;

    public bool RenderWireframe { get; set; }

    public ShadingCreator(MeshGeometry3D windowMeshGeometry)
    {
        _meshGeometryModel = windowMeshGeometry;
        if (_meshGeometryModel == null)
            throw new Exception("Mesh can not be null");

        _postions = _meshGeometryModel.Positions.ToList();
        if (_postions.Count == 0)
            throw new Exception("The mesh needs to have positions");

        // get maximum Y
        _maxY = _postions.Max(i => i.Y);

        // Normals must be non-empty, since Average on an empty sequence throws
        // InvalidOperationException.
        var mesh = _meshGeometryModel;
        if (mesh == null)
            throw new Exception("Mesh geometry needs to be typeof MeshGeometry3D");

        // get normal
        _normal = new Vector3(
            mesh.Normals.Average(i => i.X),
            mesh.Normals.Average(i => i.Y),
            mesh.Normals.Average(i => i.Z));
    }

    public List<FaceObject> GenerateShadingDeviceGeometry(double shadingDepth, double shadingHeight, double shadingThickness)
    {
        // Only an exact zero takes this path; any other thickness, including a negative one,
        // builds six faces.
        if (shadingThickness == 0)
            return new List<FaceObject>() { ToMesh(CreateFace(shadingDepth, shadingHeight)) };

        // Example with maxY 2, height 0.5, thickness 0.1, depth 0.8 and normal (0,0,1): a top
        // vertex (1,2,0) becomes (1,2.6,0) in face1 and (1,2.6,0.8) in face2, and a lower vertex
        // (1,0,0) becomes (1,2.5,0) and (1,2.5,0.8).
        var face1 = CreateFace1(shadingHeight, shadingThickness);
        var face2 = CreateFace2(shadingDepth, shadingHeight, shadingThickness);
        var face3 = CreateFace3(face1, shadingDepth, shadingHeight, shadingThickness);
        var face4 = CreateFace4(face1, shadingDepth, shadingHeight);
        var face5 = CreateFace5(face3, face4);
        var face6 = CreateFace6(face3, face4);

        return new List<FaceObject>() { ToMesh(face1), ToMesh(face2), ToMesh(face3), ToMesh(face4), ToMesh(face5), ToMesh(face6) };
    }



    private List<Vector3> CreateFace(double depth, double height)
    {
        var face = new List<Vector3>();
        foreach (var point in _postions)
        {
            // The top edge is matched after rounding to one decimal, so Y 1.96 counts as top when
            // maxY is 2.0, unlike the exact comparisons in the other builders.
            if (Math.Round(point.Y, 1) == Math.Round(_maxY, 1))
                face.Add(new Vector3(point.X, point.Y + (float)height, point.Z));
            else
            {
                var x = point.X + (float)(_normal.X * depth);
                var y = _maxY + height;
                var z = point.Z + (float)(_normal.Z * depth);
                face.Add(new Vector3(x, (float)y, z));
            }
        }
        return face;

    }

    private List<Vector3> CreateFace1(double height, double thickness)
    {
        List<Vector3> face = new List<Vector3>();
        foreach (var point in _postions)
        {
            var x = (point.X);
            // The window's full height collapses into a strip: top vertices rise to height plus
            // thickness above maxY, and all other vertices sit at height above maxY.
            double y = point.Y == _maxY ? (_maxY + height + thickness) : (_maxY + height);
            var z = (point.Z);
            face.Add(new Vector3(x, (float)y, z));
        }

        return face;

    }

    private List<Vector3> CreateFace2(double depth, double height, double thickness)
    {
        var oldPositions = _postions;
        List<Vector3> face = new List<Vector3>();
        foreach (var point in oldPositions)
        {

            double y = point.Y == _maxY ? (_maxY + height + thickness) : (_maxY + height);
            var x = (float)(point.X + (_normal.X * depth));
            var z = (float)(point.Z + (_normal.Z * depth));

            face.Add(new Vector3(x, (float)y, z));
        }

        return face;

    }

    private List<Vector3> CreateFace3(List<Vector3> face1_points, double depth, double height, double thickness)
    {
        List<Vector3> face = new List<Vector3>();
        foreach (var point in face1_points)
        {
            // Exact float equality works here because face1 cast the same double sum to float, so
            // face1's upper points are kept and its lower ones are pushed out by depth and raised
            // to the top level.
            if (point.Y == (float)(_maxY + height + thickness))
                face.Add(point);
            else
            {
                var x = (point.X + (float)(_normal.X * depth));
                double y = (_maxY + height + thickness);
                var z = (point.Z + (float)(_normal.Z * depth));

                face.Add(new Vector3(x, (float)y, z));
            }

        }

        return face;

    }

    private List<Vector3> CreateFace4(List<Vector3> face1_points, double depth, double height)
    {
        List<Vector3> face = new List<Vector3>();
        foreach (var point in face1_points)
        {

            // Face1's lower points are kept, and its upper points move out by depth and drop to
            // the lower level, giving the underside.
            if (point.Y == (float)(_maxY + height))
                face.Add(point);
            else
            {
                var x = (point.X + (float)(_normal.X * depth));
                double y = (_maxY + height);
                var z = (point.Z + (float)(_normal.Z * depth));

                face.Add(new Vector3(x, (float)y, z));
            }
        }

        return face;

    }

    private List<Vector3> CreateFace5(List<Vector3> face3_points, List<Vector3> face4_points)
    {
        if (face3_points == null || face4_points == null)
            throw new Exception("Face4 and Face4 needs to be declared before Face3");

        // The first two points of the bottom and top faces form one end cap, given as six points
        // that repeat x1 and x2 to close the quad.
        var x0 = face4_points[0];
        var x1 = face4_points[1];
        var x2 = face3_points[0];
        var x3 = face3_points[1];
        return new List<Vector3>() { x2, x0, x1, x1, x3, x2 };
    }

    private List<Vector3> CreateFace6(List<Vector3> face3_points, List<Vector3> face4_points)
    {
        if (face3_points == null || face4_points == null)
            throw new Exception("Face3 and Face4 needs to be declared before Face3");



        // Mirrors the previous cap using the last two points of each face, so both lists need at
        // least two points.
        var x0 = face4_points[face4_points.Count - 1];
        var x1 = face4_points[face4_points.Count - 2];
        var x2 = face3_points[face3_points.Count - 1];
        var x3 = face3_points[face3_points.Count - 2];
        return new List<Vector3>() { x2, x0, x1, x1, x3, x2 };
    }

    private FaceObject ToMesh(List<Vector3> positions)
    {
        var mesh = new FaceObject()
        {
            Material = GenerateDevideMaterial(),
            Points = positions.Select(i => i.ToPoint3D()).ToList()
        };
        return mesh;

    }

    /// <summary>
    /// Each call builds a new material, so faces never share an instance.
    /// </summary>
    private FPMaterialModel GenerateDevideMaterial()
    {
        var mat = new FPMaterialModel()
        {
            MaterialId = -1,
            MaterialName = "Shading_Devices_Material",
            MaterialColor = new()
            {
                R = 0x00,
                G = 0x00,
                B = 0x00
            },
            MaterialOpacity = 0,
        };
        return mat;
    }
}

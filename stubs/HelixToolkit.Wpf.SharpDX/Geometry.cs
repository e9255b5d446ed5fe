// Stand-in for HelixToolkit.Wpf.SharpDX (not served here): the geometry containers and builders.
// They compute for real, since the project's measurements run through them. No WPF type is named
// in this file, so the geometry path runs where PresentationCore is missing.
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public enum MSAALevel { Disable = 0, Maximum = 1, Two = 2, Four = 4, Eight = 8 }

    [Flags]
    public enum BoxFaces { PositiveZ = 1, NegativeZ = 2, NegativeY = 4, PositiveY = 8, PositiveX = 16, NegativeX = 32, All = 63 }

    public sealed class Vector3Collection : List<Vector3>
    {
        public Vector3Collection() { }
        public Vector3Collection(int capacity) : base(capacity) { }
        public Vector3Collection(IEnumerable<Vector3> items) : base(items) { }
    }

    public sealed class Vector2Collection : List<Vector2>
    {
        public Vector2Collection() { }
        public Vector2Collection(int capacity) : base(capacity) { }
        public Vector2Collection(IEnumerable<Vector2> items) : base(items) { }
    }

    public sealed class IntCollection : List<int>
    {
        public IntCollection() { }
        public IntCollection(int capacity) : base(capacity) { }
        public IntCollection(IEnumerable<int> items) : base(items) { }
    }

    public abstract class Geometry3D
    {
        public struct Triangle { public Vector3 P0, P1, P2; }
        public struct Line { public Vector3 P0, P1; }

        public Vector3Collection Positions { get; set; }
        public IntCollection Indices { get; set; }
        public bool IsDynamic { get; set; }

        /// <summary>Axis-aligned box of the current positions; an empty box when there are none.</summary>
        public BoundingBox Bound => Positions == null || Positions.Count == 0 ? new BoundingBox() : BoundingBox.FromPoints(Positions.ToArray());

        /// <summary>Centre at the mean of the positions, radius to the farthest of them.</summary>
        public BoundingSphere BoundingSphere
        {
            get
            {
                if (Positions == null || Positions.Count == 0)
                    return new BoundingSphere();
                var sum = Vector3.Zero;
                foreach (var p in Positions) sum += p;
                var center = sum / Positions.Count;
                return new BoundingSphere(center, Positions.Max(p => Vector3.Distance(p, center)));
            }
        }
    }

    public class MeshGeometry3D : Geometry3D
    {
        public Vector3Collection Normals { get; set; }
        public Vector2Collection TextureCoordinates { get; set; }

        public IEnumerable<Triangle> Triangles
        {
            get
            {
                for (int i = 0; i + 2 < Indices.Count; i += 3)
                    yield return new Triangle { P0 = Positions[Indices[i]], P1 = Positions[Indices[i + 1]], P2 = Positions[Indices[i + 2]] };
            }
        }
    }

    public class LineGeometry3D : Geometry3D
    {
        public IEnumerable<Line> Lines
        {
            get
            {
                for (int i = 0; i + 1 < Indices.Count; i += 2)
                    yield return new Line { P0 = Positions[Indices[i]], P1 = Positions[Indices[i + 1]] };
            }
        }
    }

    public class LineBuilder
    {
        private readonly Vector3Collection positions = new Vector3Collection();
        private readonly IntCollection indices = new IntCollection();

        public void AddLine(Vector3 p1, Vector3 p2)
        {
            indices.Add(positions.Count);
            indices.Add(positions.Count + 1);
            positions.Add(p1);
            positions.Add(p2);
        }

        /// <summary>
        /// The unshareVertices argument is ignored here. No two lines share a position anyway,
        /// because AddLine adds both ends as new positions each time.
        /// </summary>
        public LineGeometry3D ToLineGeometry3D(bool unshareVertices = false)
            => new LineGeometry3D { Positions = new Vector3Collection(positions), Indices = new IntCollection(indices) };
    }

    public class MeshBuilder
    {
        private readonly IntCollection indices = new IntCollection();

        public Vector3Collection Positions { get; } = new Vector3Collection();
        public Vector2Collection TextureCoordinates { get; set; }

        public void AddTriangle(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            int i = Positions.Count;
            Positions.Add(p0); Positions.Add(p1); Positions.Add(p2);
            indices.Add(i); indices.Add(i + 1); indices.Add(i + 2);
        }

        private void AddQuad(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            int i = Positions.Count;
            Positions.Add(p0); Positions.Add(p1); Positions.Add(p2); Positions.Add(p3);
            indices.AddRange(new[] { i, i + 1, i + 2, i, i + 2, i + 3 });
        }

        /// <summary>Box centred on <paramref name="center"/>; every face winds counter-clockwise seen from outside.</summary>
        public void AddBox(Vector3 center, double xlength, double ylength, double zlength, BoxFaces faces = BoxFaces.All)
        {
            float x = (float)xlength, y = (float)ylength, z = (float)zlength;
            if (faces.HasFlag(BoxFaces.PositiveZ)) AddBoxFace(center, Vector3.UnitZ, Vector3.UnitY, z, x, y);
            if (faces.HasFlag(BoxFaces.NegativeZ)) AddBoxFace(center, -Vector3.UnitZ, Vector3.UnitY, z, x, y);
            if (faces.HasFlag(BoxFaces.NegativeY)) AddBoxFace(center, -Vector3.UnitY, Vector3.UnitZ, y, x, z);
            if (faces.HasFlag(BoxFaces.PositiveY)) AddBoxFace(center, Vector3.UnitY, Vector3.UnitZ, y, x, z);
            if (faces.HasFlag(BoxFaces.PositiveX)) AddBoxFace(center, Vector3.UnitX, Vector3.UnitY, x, z, y);
            if (faces.HasFlag(BoxFaces.NegativeX)) AddBoxFace(center, -Vector3.UnitX, Vector3.UnitY, x, z, y);
        }

        private void AddBoxFace(Vector3 center, Vector3 normal, Vector3 up, float dist, float width, float height)
        {
            var right = Vector3.Cross(up, normal) * (width / 2);
            var c = center + normal * (dist / 2);
            up *= height / 2;
            AddQuad(c - right - up, c + right - up, c + right + up, c - right + up);
        }

        /// <summary>Tube from point1 to point2 with outer and inner walls and ring-shaped end caps.</summary>
        public void AddPipe(Vector3 point1, Vector3 point2, double innerDiameter, double diameter, int thetaDiv)
        {
            var axis = Vector3.Normalize(point2 - point1);
            var u = Vector3.Cross(axis, Math.Abs(axis.Y) < 0.9f ? Vector3.UnitY : Vector3.UnitX);
            u.Normalize();
            var v = Vector3.Cross(axis, u);
            float ro = (float)diameter / 2, ri = (float)innerDiameter / 2;
            for (int j = 0; j < thetaDiv; j++)
            {
                double a0 = 2 * Math.PI * j / thetaDiv, a1 = 2 * Math.PI * (j + 1) / thetaDiv;
                var d0 = u * (float)Math.Cos(a0) + v * (float)Math.Sin(a0);
                var d1 = u * (float)Math.Cos(a1) + v * (float)Math.Sin(a1);
                AddQuad(point1 + d0 * ro, point1 + d1 * ro, point2 + d1 * ro, point2 + d0 * ro);
                AddQuad(point2 + d0 * ri, point2 + d1 * ri, point1 + d1 * ri, point1 + d0 * ri);
                AddQuad(point2 + d0 * ro, point2 + d1 * ro, point2 + d1 * ri, point2 + d0 * ri);
                AddQuad(point1 + d0 * ri, point1 + d1 * ri, point1 + d1 * ro, point1 + d0 * ro);
            }
        }

        /// <summary>
        /// Latitude/longitude grid of (phiDiv + 1) × (thetaDiv + 1) points, φ = i·π/phiDiv from the
        /// +Z pole, θ = j·2π/thetaDiv including the seam point at θ = 2π.
        /// </summary>
        public void AddSphere(Vector3 center, double radius = 1, int thetaDiv = 32, int phiDiv = 32)
        {
            int start = Positions.Count;
            for (int i = 0; i <= phiDiv; i++)
            {
                double phi = i * Math.PI / phiDiv;
                for (int j = 0; j <= thetaDiv; j++)
                {
                    double theta = j * 2 * Math.PI / thetaDiv;
                    Positions.Add(center + new Vector3((float)(Math.Cos(theta) * Math.Sin(phi)), (float)(Math.Sin(theta) * Math.Sin(phi)), (float)Math.Cos(phi)) * (float)radius);
                }
            }
            for (int i = 0; i < phiDiv; i++)
                for (int j = 0; j < thetaDiv; j++)
                {
                    int a = start + i * (thetaDiv + 1) + j, b = a + thetaDiv + 1;
                    indices.AddRange(new[] { a, b, b + 1, a, b + 1, a + 1 });
                }
        }

        public MeshGeometry3D ToMesh()
        {
            var mesh = new MeshGeometry3D
            {
                Positions = new Vector3Collection(Positions),
                Indices = new IntCollection(indices),
                TextureCoordinates = TextureCoordinates == null ? null : new Vector2Collection(TextureCoordinates)
            };
            mesh.Normals = mesh.CalculateNormals();
            return mesh;
        }

        public MeshGeometry3D ToMeshGeometry3D() => ToMesh();
    }

    public static class VectorExtensions
    {
        /// <summary>Angle between the two directions in radians, 0 to π.</summary>
        public static float AngleBetween(this Vector3 vector1, Vector3 vector2)
            => (float)Math.Atan2(Vector3.Cross(vector1, vector2).Length(), Vector3.Dot(vector1, vector2));
    }

    /// <summary>The BoundingBox measures that SharpDX.Mathematics 4.0.1 lacks.</summary>
    public static class BoundingBoxExtensions
    {
        extension(BoundingBox box)
        {
            public Vector3 Center => (box.Maximum + box.Minimum) * 0.5f;
            public float Width => box.Maximum.X - box.Minimum.X;
            public float Height => box.Maximum.Y - box.Minimum.Y;
            public float Depth => box.Maximum.Z - box.Minimum.Z;
        }
    }
}

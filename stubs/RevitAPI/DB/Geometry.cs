// Stand-in for the Revit host's API (Autodesk.Revit.DB geometry): not Revit itself, only the members this code base calls.
// The maths is computed for real, in Revit's internal units (feet, radians). Faces are planar; curved surfaces
// (extruded arcs, revolutions) are made of planar facets.
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(double v, XYZ a) => new XYZ(v * a.X, v * a.Y, v * a.Z);

        internal double Length => Math.Sqrt(DotProduct(this));

        public double DotProduct(XYZ s) => X * s.X + Y * s.Y + Z * s.Z;
        public XYZ CrossProduct(XYZ s) => new XYZ(Y * s.Z - Z * s.Y, Z * s.X - X * s.Z, X * s.Y - Y * s.X);
        public double DistanceTo(XYZ s) => (this - s).Length;
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public XYZ Normalize() => Length == 0 ? Zero : (1 / Length) * this;
        public bool IsAlmostEqualTo(XYZ s) => DistanceTo(s) <= 1e-9;

        // Angle between the two vectors, 0..pi.
        public double AngleTo(XYZ s) => Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(s) / (Length * s.Length))));

        public override string ToString() => FormattableString.Invariant($"({X:F9}, {Y:F9}, {Z:F9})");
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }

        public double U { get; }
        public double V { get; }

        public static UV Zero { get; } = new UV();

        public static UV operator -(UV a) => new UV(-a.U, -a.V);

        public override string ToString() => FormattableString.Invariant($"({U:F9}, {V:F9})");
    }

    public class Transform
    {
        private Transform(XYZ x, XYZ y, XYZ z, XYZ origin) { BasisX = x; BasisY = y; BasisZ = z; Origin = origin; }

        internal XYZ BasisX { get; }
        internal XYZ BasisY { get; }
        internal XYZ BasisZ { get; }
        internal XYZ Origin { get; }

        public static Transform Identity => new Transform(XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, XYZ.Zero);

        public static Transform CreateTranslation(XYZ v) => new Transform(XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, v);

        // Rotation by angle (right-hand rule) about an axis through the origin (Rodrigues' formula).
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            var k = axis.Normalize();
            XYZ Rotate(XYZ v) => Math.Cos(angle) * v + Math.Sin(angle) * k.CrossProduct(v) + (k.DotProduct(v) * (1 - Math.Cos(angle))) * k;
            return new Transform(Rotate(XYZ.BasisX), Rotate(XYZ.BasisY), Rotate(XYZ.BasisZ), XYZ.Zero);
        }

        public XYZ OfVector(XYZ v) => v.X * BasisX + v.Y * BasisY + v.Z * BasisZ;

        internal XYZ OfPoint(XYZ p) => Origin + OfVector(p);
    }

    public class Frame
    {
        public Frame(XYZ origin, XYZ x, XYZ y, XYZ z) { Origin = origin; BasisX = x; BasisY = y; BasisZ = z; }

        internal XYZ Origin { get; }
        internal XYZ BasisX { get; }
        internal XYZ BasisY { get; }
        internal XYZ BasisZ { get; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }

        internal static BoundingBoxXYZ Of(IEnumerable<XYZ> points)
        {
            var p = points.ToList();
            if (p.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(p.Min(i => i.X), p.Min(i => i.Y), p.Min(i => i.Z)),
                Max = new XYZ(p.Max(i => i.X), p.Max(i => i.Y), p.Max(i => i.Z))
            };
        }
    }

    public class BoundingBoxUV
    {
        internal BoundingBoxUV(UV min, UV max) { Min = min; Max = max; }

        public UV Min { get; }
        public UV Max { get; }
    }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public abstract class GeometryObject
    {
        // Points that outline the object (edges, vertices): the base of bounding boxes.
        internal abstract IEnumerable<XYZ> OutlinePoints();
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);

        // normalized: 0..1 from the start to the end; otherwise the raw parameter (length for a line, angle for an arc).
        public abstract XYZ Evaluate(double parameter, bool normalized);

        public abstract double ApproximateLength { get; }

        public abstract Curve CreateTransformed(Transform t);

        // Points along the curve, both ends included.
        internal abstract IList<XYZ> Tessellate();

        internal override IEnumerable<XYZ> OutlinePoints() => Tessellate();
    }

    public class Line : Curve
    {
        private readonly XYZ _start, _end;

        private Line(XYZ start, XYZ end) { _start = start; _end = end; }

        /// <summary>
        /// Any two points, even coincident ones, give a line in this stub; Revit's Line.CreateBound
        /// throws when the points are closer than its short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ a, XYZ b) => new Line(a, b);

        public override XYZ GetEndPoint(int index) => index == 0 ? _start : _end;

        public override XYZ Evaluate(double parameter, bool normalized) =>
            _start + (normalized ? parameter : parameter / ApproximateLength) * (_end - _start);

        public override double ApproximateLength => _start.DistanceTo(_end);

        public override Curve CreateTransformed(Transform t) => new Line(t.OfPoint(_start), t.OfPoint(_end));

        internal override IList<XYZ> Tessellate() => new[] { _start, _end };
    }

    public class Arc : Curve
    {
        private readonly XYZ _center, _xAxis, _yAxis;
        private readonly double _radius, _sweep;

        private Arc(XYZ center, double radius, XYZ xAxis, XYZ yAxis, double sweep)
        {
            _center = center; _radius = radius; _xAxis = xAxis; _yAxis = yAxis; _sweep = sweep;
        }

        // The arc from end0 to end1 that passes through pointOnArc.
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // Collinear or coincident points make axb zero, so the centre and the arc's points
            // come out as NaN in this stub, where Revit's Arc.Create throws instead.
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc, axb = a.CrossProduct(b);
            var center = pointOnArc + (1 / (2 * axb.DotProduct(axb))) *
                (a.DotProduct(a) * b - b.DotProduct(b) * a).CrossProduct(axb);
            var normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            var x = (end0 - center).Normalize();
            var y = normal.CrossProduct(x);
            var toEnd = end1 - center;
            var sweep = Math.Atan2(toEnd.DotProduct(y), toEnd.DotProduct(x));
            if (sweep <= 0) sweep += 2 * Math.PI;
            return new Arc(center, end0.DistanceTo(center), x, y, sweep);
        }

        private XYZ At(double angle) => _center + _radius * (Math.Cos(angle) * _xAxis + Math.Sin(angle) * _yAxis);

        public override XYZ GetEndPoint(int index) => At(index == 0 ? 0 : _sweep);

        public override XYZ Evaluate(double parameter, bool normalized) => At(normalized ? parameter * _sweep : parameter);

        public override double ApproximateLength => _radius * _sweep;

        public override Curve CreateTransformed(Transform t) =>
            new Arc(t.OfPoint(_center), _radius, t.OfVector(_xAxis), t.OfVector(_yAxis), _sweep);

        internal override IList<XYZ> Tessellate()
        {
            var n = Math.Max(2, (int)Math.Ceiling(_sweep / (Math.PI / 18)));
            return Enumerable.Range(0, n + 1).Select(i => At(_sweep * i / n)).ToList();
        }
    }

    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public void Append(Curve c) => _curves.Add(c);

        public IEnumerator GetEnumerator() => _curves.GetEnumerator();
    }

    public class CurveArrArray : IEnumerable
    {
        internal List<CurveArray> Items { get; } = new List<CurveArray>();

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class CurveLoop : IEnumerable<Curve>, IDisposable
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public CurveLoop() { }

        public static CurveLoop Create(IList<Curve> curves)
        {
            // The curves are taken as given, with no check that each one ends where the next
            // begins; Revit's CurveLoop.Create and Append throw for curves that are not
            // contiguous.
            var loop = new CurveLoop();
            loop._curves.AddRange(curves);
            return loop;
        }

        public static CurveLoop CreateViaTransform(CurveLoop l, Transform t) =>
            Create(l._curves.Select(c => c.CreateTransformed(t)).ToList());

        public void Append(Curve c) => _curves.Add(c);

        // The loop's plane: its normal makes the loop counter-clockwise (Newell's method).
        public Plane GetPlane()
        {
            // The plane comes from the points' vector area with no planarity check, so a
            // non-planar loop still gets a plane here, while Revit's GetPlane throws for a loop
            // that is not planar.
            var points = Points();
            return Plane.Create(Geo.VectorArea(points).Normalize(), points[0], points[1] - points[0]);
        }

        // The loop's corners in order, each once (arcs tessellated).
        internal List<XYZ> Points() => _curves.Select(c => c.Tessellate()).SelectMany(p => p.Take(p.Count - 1)).ToList();

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public class Plane
    {
        private Plane() { }

        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        internal XYZ XVec { get; private set; }
        internal XYZ YVec { get; private set; }

        // xHint: a direction in the plane for the U axis (made perpendicular to the normal).
        internal static Plane Create(XYZ normal, XYZ origin, XYZ xHint)
        {
            var x = (xHint - xHint.DotProduct(normal) * normal).Normalize();
            if (x.Length == 0) x = (Math.Abs(normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(normal).Normalize();
            return new Plane { Origin = origin, Normal = normal, XVec = x, YVec = normal.CrossProduct(x) };
        }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            return Create(n, origin, Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n) : XYZ.BasisX);
        }

        /// <summary>
        /// Collinear points give a zero normal here (Normalize turns a zero vector into Zero),
        /// whereas Revit's CreateByThreePoints throws for collinear points.
        /// </summary>
        public static Plane CreateByThreePoints(XYZ a, XYZ b, XYZ c) => Create((b - a).CrossProduct(c - a).Normalize(), a, b - a);

        // uv: the point's coordinates in the plane (XVec, YVec from Origin); dist: its distance from the plane.
        public void Project(XYZ p, out UV uv, out double dist)
        {
            var d = p - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            dist = Math.Abs(d.DotProduct(Normal));
        }

        internal XYZ Evaluate(double u, double v) => Origin + u * XVec + v * YVec;
    }

    public class Reference
    {
        internal Reference(Element element, GeometryObject geometry = null) { ElementId = element.Id; GeometryObject = geometry; }

        internal ElementId ElementId { get; }
        internal GeometryObject GeometryObject { get; }
    }

    public abstract class Face : GeometryObject
    {
        private readonly List<CurveLoop> _loops;
        private readonly Plane _plane;

        // The first loop is the outer boundary, counter-clockwise about the face's normal; the others are holes.
        private protected Face(IList<CurveLoop> edgeLoops)
        {
            _loops = edgeLoops.ToList();
            _plane = _loops[0].GetPlane();
        }

        /// <summary>
        /// The setter exists only in this stub; in Revit, Face.MaterialElementId is read-only.
        /// </summary>
        public ElementId MaterialElementId { get; set; } = ElementId.InvalidElementId;

        private protected XYZ Normal => _plane.Normal;

        public double Area => Math.Abs(Geo.VectorArea(_loops[0].Points()).DotProduct(Normal)) -
                              _loops.Skip(1).Sum(l => Math.Abs(Geo.VectorArea(l.Points()).DotProduct(Normal)));

        public XYZ Evaluate(UV p) => _plane.Evaluate(p.U, p.V);

        public XYZ ComputeNormal(UV p) => Normal;

        public BoundingBoxUV GetBoundingBox()
        {
            var uv = _loops.SelectMany(l => l.Points()).Select(ToUV).ToList();
            return new BoundingBoxUV(new UV(uv.Min(i => i.U), uv.Min(i => i.V)), new UV(uv.Max(i => i.U), uv.Max(i => i.V)));
        }

        public IList<CurveLoop> GetEdgesAsCurveLoops() => _loops.Select(l => CurveLoop.Create(l.ToList())).ToList();

        public Mesh Triangulate() => new Mesh(Geo.Triangulate(_loops.Select(l => l.Points()).ToList(), ToUV), MaterialElementId);

        private UV ToUV(XYZ p)
        {
            _plane.Project(p, out var uv, out _);
            return uv;
        }

        internal XYZ Origin => _plane.Origin;

        internal override IEnumerable<XYZ> OutlinePoints() => _loops.SelectMany(l => l.Points());
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(IList<CurveLoop> edgeLoops) : base(edgeLoops) { }

        public XYZ FaceNormal => Normal;
    }

    public class FaceArray : IEnumerable
    {
        internal FaceArray(IEnumerable<Face> faces) { Items = faces.ToList(); }

        internal List<Face> Items { get; }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        // A closed solid bounded by the faces (normals pointing out).
        internal Solid(IEnumerable<Face> faces) { Faces = new FaceArray(faces); }

        public FaceArray Faces { get; }

        public double SurfaceArea => Faces.Items.Sum(f => f.Area);

        // Divergence theorem over the planar faces.
        public double Volume => Faces.Items.Sum(f => f.ComputeNormal(UV.Zero).DotProduct(f.Origin) * f.Area) / 3;

        internal override IEnumerable<XYZ> OutlinePoints() => Faces.Items.SelectMany(f => f.OutlinePoints());
    }

    public class Mesh : GeometryObject
    {
        private readonly List<MeshTriangle> _triangles;

        internal Mesh(IEnumerable<XYZ[]> triangles, ElementId materialId)
        {
            _triangles = triangles.Select(t => new MeshTriangle(t)).ToList();
            MaterialElementId = materialId;
        }

        public ElementId MaterialElementId { get; }
        public int NumTriangles => _triangles.Count;
        public MeshTriangle get_Triangle(int i) => _triangles[i];

        internal override IEnumerable<XYZ> OutlinePoints() => _triangles.SelectMany(t => t.Vertices);
    }

    public class MeshTriangle
    {
        internal MeshTriangle(XYZ[] vertices) { Vertices = vertices; }

        internal XYZ[] Vertices { get; }

        public XYZ get_Vertex(int i) => Vertices[i];
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;

        // The host's side: an element's geometry is handed to it as solids, meshes, curves or instances.
        public GeometryElement(IEnumerable<GeometryObject> objects) { _objects = objects.ToList(); }

        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override IEnumerable<XYZ> OutlinePoints() => _objects.SelectMany(o => o.OutlinePoints());
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _geometry;

        // The host's side: the instance's geometry, already placed in the model.
        public GeometryInstance(GeometryElement geometry) { _geometry = geometry; }

        public GeometryElement GetInstanceGeometry() => _geometry;

        internal override IEnumerable<XYZ> OutlinePoints() => _geometry.OutlinePoints();
    }

    public static class GeometryCreationUtilities
    {
        // The profile (outer loop and holes, in one plane) swept along extrusionDir by extrusionDist.
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            var d = extrusionDir.Normalize();
            var offset = extrusionDist * d;
            // The outer (largest) loop first and counter-clockwise about d, holes clockwise.
            var loops = profileLoops.Select(l => l.Points()).OrderByDescending(l => Math.Abs(Geo.VectorArea(l).DotProduct(d)))
                .Select((l, i) => (Geo.VectorArea(l).DotProduct(d) > 0) == (i == 0) ? l : Enumerable.Reverse(l).ToList()).ToList();

            var faces = new List<Face>
            {
                Geo.Face(loops.Select(l => Enumerable.Reverse(l).ToList()).ToList()),
                Geo.Face(loops.Select(l => l.Select(p => p + offset).ToList()).ToList())
            };
            foreach (var l in loops)
                for (int i = 0; i < l.Count; i++)
                {
                    XYZ p = l[i], q = l[(i + 1) % l.Count];
                    faces.Add(Geo.Face(new List<List<XYZ>> { new List<XYZ> { p, q, q + offset, p + offset } }));
                }
            return new Solid(faces);
        }

        // The profile turned about the frame's Z axis from startAngle to endAngle.
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            var steps = Math.Max(3, (int)Math.Ceiling((endAngle - startAngle) / (Math.PI / 18)));
            var o = coordinateFrame.Origin;
            XYZ Turn(XYZ p, int i) => o + Transform.CreateRotation(coordinateFrame.BasisZ, startAngle + (endAngle - startAngle) * i / steps).OfVector(p - o);

            var faces = new List<List<XYZ>>();
            foreach (var l in profileLoops.Select(l => l.Points()))
            {
                for (int s = 0; s < steps; s++)
                    for (int i = 0; i < l.Count; i++)
                    {
                        XYZ p = l[i], q = l[(i + 1) % l.Count];
                        faces.Add(new List<XYZ> { Turn(p, s), Turn(q, s), Turn(q, s + 1), Turn(p, s + 1) });
                    }
                if (endAngle - startAngle < 2 * Math.PI - 1e-9)
                {
                    faces.Add(l.Select(p => Turn(p, 0)).ToList());
                    faces.Add(l.Select(p => Turn(p, steps)).Reverse().ToList());
                }
            }
            var solid = new Solid(faces.Select(Geo.Dedupe).Where(f => f.Count >= 3 && Geo.VectorArea(f).Length > 1e-12)
                .Select(f => Geo.Face(new List<List<XYZ>> { f })));
            // Keep the normals pointing out.
            return solid.Volume >= 0 ? solid : new Solid(solid.Faces.Items.Select(f =>
                Geo.Face(f.GetEdgesAsCurveLoops().Select(l => Enumerable.Reverse(l.Points()).ToList()).ToList())));
        }
    }

    internal static class Geo
    {
        // Half the sum of p[i] x p[i+1]: normal * area for a planar polygon (Newell's method).
        internal static XYZ VectorArea(IList<XYZ> p)
        {
            var sum = XYZ.Zero;
            for (int i = 0; i < p.Count; i++) sum += p[i].CrossProduct(p[(i + 1) % p.Count]);
            return 0.5 * sum;
        }

        internal static CurveLoop Loop(IList<XYZ> p) =>
            CurveLoop.Create(p.Select((a, i) => (Curve)Line.CreateBound(a, p[(i + 1) % p.Count])).ToList());

        internal static PlanarFace Face(List<List<XYZ>> loops) => new PlanarFace(loops.Select(Loop).ToList());

        internal static List<XYZ> Dedupe(List<XYZ> p) =>
            p.Where((a, i) => !a.IsAlmostEqualTo(p[(i + 1) % p.Count])).ToList();

        // Ear clipping of the outer loop, each hole joined to it by a bridge to the nearest outer corner.
        internal static IEnumerable<XYZ[]> Triangulate(List<List<XYZ>> loops, Func<XYZ, UV> toUV)
        {
            double Cross(XYZ a, XYZ b, XYZ c)
            {
                UV ua = toUV(a), ub = toUV(b), uc = toUV(c);
                return (ub.U - ua.U) * (uc.V - ua.V) - (ub.V - ua.V) * (uc.U - ua.U);
            }
            double Signed(List<XYZ> l) => l.Select((p, i) => Cross(l[0], p, l[(i + 1) % l.Count])).Sum();

            var poly = Signed(loops[0]) >= 0 ? loops[0].ToList() : Enumerable.Reverse(loops[0]).ToList();
            foreach (var hole in loops.Skip(1))
            {
                var h = Signed(hole) <= 0 ? hole.ToList() : Enumerable.Reverse(hole).ToList();
                var hi = h.Select((p, i) => (p, i)).OrderByDescending(t => toUV(t.p).U).First().i;
                var oi = poly.Select((p, i) => (p, i)).OrderBy(t => t.p.DistanceTo(h[hi])).First().i;
                var bridge = h.Skip(hi).Concat(h.Take(hi + 1)).ToList();
                bridge.Add(poly[oi]);
                poly.InsertRange(oi + 1, bridge);
            }

            var result = new List<XYZ[]>();
            while (poly.Count > 3)
            {
                var ear = -1;
                for (int i = 0; i < poly.Count && ear < 0; i++)
                {
                    XYZ a = poly[(i + poly.Count - 1) % poly.Count], b = poly[i], c = poly[(i + 1) % poly.Count];
                    if (Cross(a, b, c) <= 0) continue;
                    if (poly.Any(p => p != a && p != b && p != c && Cross(a, b, p) > 0 && Cross(b, c, p) > 0 && Cross(c, a, p) > 0)) continue;
                    ear = i;
                }
                if (ear < 0) ear = 0;
                result.Add(new[] { poly[(ear + poly.Count - 1) % poly.Count], poly[ear], poly[(ear + 1) % poly.Count] });
                poly.RemoveAt(ear);
            }
            if (poly.Count == 3) result.Add(poly.ToArray());
            return result;
        }
    }
}

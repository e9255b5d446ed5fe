// Stand-in for HelixToolkit.Wpf.SharpDX (not served here): mesh normals, plane cuts, border edges,
// vertex merging and polygon triangulation, computed for real. No WPF type is named in this file.
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class MeshGeometryHelper
    {
        /// <summary>Per vertex, the normalised sum of the unit normals of the triangles using it (zero stays zero).</summary>
        public static Vector3Collection CalculateNormals(this MeshGeometry3D mesh)
        {
            var normals = new Vector3Collection(Enumerable.Repeat(Vector3.Zero, mesh.Positions.Count));
            for (int t = 0; t + 2 < mesh.Indices.Count; t += 3)
            {
                int i0 = mesh.Indices[t], i1 = mesh.Indices[t + 1], i2 = mesh.Indices[t + 2];
                var n = Vector3.Normalize(Vector3.Cross(mesh.Positions[i1] - mesh.Positions[i0], mesh.Positions[i2] - mesh.Positions[i0]));
                normals[i0] += n; normals[i1] += n; normals[i2] += n;
            }
            for (int i = 0; i < normals.Count; i++)
                normals[i] = Vector3.Normalize(normals[i]);
            return normals;
        }

        /// <summary>Index pairs (lower, higher) of the edges used by exactly one triangle, in first-seen order.</summary>
        public static IntCollection FindBorderEdges(this MeshGeometry3D mesh)
        {
            var count = new Dictionary<(int, int), int>();
            var order = new List<(int, int)>();
            for (int t = 0; t + 2 < mesh.Indices.Count; t += 3)
                for (int k = 0; k < 3; k++)
                {
                    int a = mesh.Indices[t + k], b = mesh.Indices[t + (k + 1) % 3];
                    var edge = (Math.Min(a, b), Math.Max(a, b));
                    if (count.TryGetValue(edge, out int c)) count[edge] = c + 1;
                    else { count[edge] = 1; order.Add(edge); }
                }
            var result = new IntCollection();
            foreach (var edge in order.Where(e => count[e] == 1))
            {
                result.Add(edge.Item1);
                result.Add(edge.Item2);
            }
            return result;
        }

        /// <summary>
        /// Keeps the part of the mesh on the side the normal points to ((p − plane)·normal ≥ 0),
        /// splitting the triangles that cross the plane. The result holds every input position,
        /// followed by the new points on the plane; only the kept pieces are indexed.
        /// </summary>
        public static MeshGeometry3D Cut(this MeshGeometry3D mesh, Vector3 plane, Vector3 normal)
        {
            var positions = new Vector3Collection(mesh.Positions);
            bool perVertex(System.Collections.ICollection c) => c != null && c.Count == mesh.Positions.Count && c.Count > 0;
            var normals = perVertex(mesh.Normals) ? new Vector3Collection(mesh.Normals) : null;
            var uvs = perVertex(mesh.TextureCoordinates) ? new Vector2Collection(mesh.TextureCoordinates) : null;
            var dist = mesh.Positions.Select(p => Vector3.Dot(p - plane, normal)).ToList();
            var onPlane = new Dictionary<(int, int), int>();
            var indices = new IntCollection();

            // Point where edge a–b (a kept, b dropped) meets the plane, shared by the triangles on that edge.
            int Split(int a, int b)
            {
                if (dist[a] == 0) return a;
                if (onPlane.TryGetValue((a, b), out int index)) return index;
                float t = dist[a] / (dist[a] - dist[b]);
                positions.Add(Vector3.Lerp(mesh.Positions[a], mesh.Positions[b], t));
                normals?.Add(Vector3.Normalize(Vector3.Lerp(mesh.Normals[a], mesh.Normals[b], t)));
                uvs?.Add(Vector2.Lerp(mesh.TextureCoordinates[a], mesh.TextureCoordinates[b], t));
                return onPlane[(a, b)] = onPlane[(b, a)] = positions.Count - 1;
            }
            void Add(int a, int b, int c)
            {
                if (a != b && b != c && a != c) indices.AddRange(new[] { a, b, c });
            }

            for (int t = 0; t + 2 < mesh.Indices.Count; t += 3)
            {
                var tri = new[] { mesh.Indices[t], mesh.Indices[t + 1], mesh.Indices[t + 2] };
                int kept = tri.Count(i => dist[i] >= 0);
                if (kept == 3) { Add(tri[0], tri[1], tri[2]); continue; }
                if (kept == 0 || tri.All(i => dist[i] <= 0)) continue;
                // Rotate so that the odd vertex (the only kept one, or the only dropped one) comes first.
                int r = Enumerable.Range(0, 3).First(k => (dist[tri[k]] >= 0) == (kept == 1));
                int p = tri[r], q = tri[(r + 1) % 3], s = tri[(r + 2) % 3];
                if (kept == 1)
                    Add(p, Split(p, q), Split(p, s));
                else
                {
                    int sq = Split(q, p), ss = Split(s, p);
                    Add(q, s, ss);
                    Add(q, ss, sq);
                }
            }
            return new MeshGeometry3D { Positions = positions, Indices = indices, Normals = normals, TextureCoordinates = uvs };
        }

        /// <summary>Merges vertices whose squared distance is below eps and drops the triangles that collapse.</summary>
        public static MeshGeometry3D Simplify(this MeshGeometry3D mesh, float eps)
        {
            var positions = new Vector3Collection();
            var map = new int[mesh.Positions.Count];
            for (int i = 0; i < map.Length; i++)
            {
                var p = mesh.Positions[i];
                map[i] = positions.FindIndex(k => Vector3.DistanceSquared(k, p) < eps);
                if (map[i] < 0) { map[i] = positions.Count; positions.Add(p); }
            }
            var indices = new IntCollection();
            for (int t = 0; t + 2 < mesh.Indices.Count; t += 3)
            {
                int a = map[mesh.Indices[t]], b = map[mesh.Indices[t + 1]], c = map[mesh.Indices[t + 2]];
                if (a != b && b != c && a != c) indices.AddRange(new[] { a, b, c });
            }
            var result = new MeshGeometry3D { Positions = positions, Indices = indices };
            result.Normals = result.CalculateNormals();
            return result;
        }
    }

    public static class SweepLinePolygonTriangulator
    {
        /// <summary>
        /// Triangulates a simple polygon with optional holes, in any winding. Indices run over the
        /// polygon's points followed by each hole's points; triangles come out counter-clockwise.
        /// Null when there are fewer than three points or the outline cannot be triangulated.
        /// </summary>
        public static IntCollection Triangulate(IList<Vector2> polygon, List<List<Vector2>> holes = null)
        {
            var points = polygon.ToList();
            if (points.Count > 1 && points[0] == points[points.Count - 1])
                points.RemoveAt(points.Count - 1);
            if (points.Count < 3)
                return null;

            var ring = Wound(Enumerable.Range(0, points.Count).ToList(), points, true);
            foreach (var hole in holes ?? new List<List<Vector2>>())
            {
                int start = points.Count;
                points.AddRange(hole);
                if (hole.Count < 3) continue;
                ring = Bridge(ring, Wound(Enumerable.Range(start, hole.Count).ToList(), points, false), points);
                if (ring == null) return null;
            }
            return ClipEars(ring, points);
        }

        private static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);

        private static List<int> Wound(List<int> ring, List<Vector2> p, bool counterClockwise)
        {
            float area = 0;
            for (int i = 0; i < ring.Count; i++)
                area += Cross(Vector2.Zero, p[ring[i]], p[ring[(i + 1) % ring.Count]]);
            if (area > 0 != counterClockwise) ring.Reverse();
            return ring;
        }

        private static bool Crosses(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
            => Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0;

        /// <summary>Joins a clockwise hole into the ring through the shortest segment that crosses no edge.</summary>
        private static List<int> Bridge(List<int> ring, List<int> hole, List<Vector2> p)
        {
            var edges = ring.Select((v, i) => (v, ring[(i + 1) % ring.Count]))
                .Concat(hole.Select((v, i) => (v, hole[(i + 1) % hole.Count]))).ToList();
            var pairs = from r in Enumerable.Range(0, ring.Count)
                        from h in Enumerable.Range(0, hole.Count)
                        orderby Vector2.DistanceSquared(p[ring[r]], p[hole[h]])
                        select (r, h);
            foreach (var (r, h) in pairs)
            {
                Vector2 a = p[ring[r]], b = p[hole[h]];
                if (edges.Any(e => Crosses(a, b, p[e.Item1], p[e.Item2])))
                    continue;
                var joined = ring.Take(r + 1).ToList();
                joined.AddRange(hole.Skip(h).Concat(hole.Take(h + 1)));
                joined.AddRange(ring.Skip(r));
                return joined;
            }
            return null;
        }

        private static IntCollection ClipEars(List<int> ring, List<Vector2> p)
        {
            var result = new IntCollection();
            while (ring.Count > 3)
            {
                bool clipped = false;
                for (int i = 0; i < ring.Count && !clipped; i++)
                {
                    int a = ring[(i + ring.Count - 1) % ring.Count], b = ring[i], c = ring[(i + 1) % ring.Count];
                    if (Cross(p[a], p[b], p[c]) <= 1e-9f) continue;
                    bool inside = ring.Any(k => p[k] != p[a] && p[k] != p[b] && p[k] != p[c]
                        && Cross(p[a], p[b], p[k]) >= 0 && Cross(p[b], p[c], p[k]) >= 0 && Cross(p[c], p[a], p[k]) >= 0);
                    if (inside) continue;
                    result.AddRange(new[] { a, b, c });
                    ring.RemoveAt(i);
                    clipped = true;
                }
                // No ear left: drop a vertex lying on the line of its neighbours, else give up.
                for (int i = 0; i < ring.Count && !clipped; i++)
                {
                    int a = ring[(i + ring.Count - 1) % ring.Count], b = ring[i], c = ring[(i + 1) % ring.Count];
                    if (Math.Abs(Cross(p[a], p[b], p[c])) <= 1e-6f * (1 + Vector2.DistanceSquared(p[a], p[c])))
                    {
                        ring.RemoveAt(i);
                        clipped = true;
                    }
                }
                if (!clipped) return null;
            }
            if (Cross(p[ring[0]], p[ring[1]], p[ring[2]]) > 0)
                result.AddRange(ring);
            return result;
        }
    }
}

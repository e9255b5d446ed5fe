/*
 * Finds the bottom-left corner of a planar point set as seen along its normal by building in-plane
 * right and up axes, projecting each point onto them and returning the point holding both minima.
 */
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElsaFen.Utils.AddGlazingUtils
{
    internal static class Vector3Utils
    {
        public static Vector3 GetBottomLeftPoint(this List<Vector3> points, Vector3 normal)
        {
            // 1. Calculate local axes (Up and Right) relative to the plane
            Vector3 localForward = -normal; // Assuming normal is outward, pointing "back" to 2D plane
            Vector3 localUp = Vector3.UnitY;

            // Handle edge case where plane is horizontal (normal is up/down)
            if (Math.Abs(Vector3.Dot(localForward, localUp)) > 0.9f)
                localUp = Vector3.UnitX;

            // Calculate exact orthogonal axes
            Vector3 localRight = Vector3.Cross(localUp, localForward);
            localRight = Vector3.Normalize(localRight);
            localUp = Vector3.Cross(localForward, localRight); // Re-orthogonalize

            // 2. Project all points to 2D space (X = Right, Y = Up)
            List<Vector2> points2D = new List<Vector2>();

            foreach (var point in points)
            {
                // For normal (0,0,1), right is (-1,0,0) and up is (0,1,0); corners (0,0,0),
                // (2,0,0), (2,1,0) and (0,1,0) give u of 0, -2, -2, 0 and v of 0, 0, 1, 1, so
                // (2,0,0) is returned.
                float u = Vector3.Dot(point, localRight);
                float v = Vector3.Dot(point, localUp);
                points2D.Add(new Vector2(u, v));
            }

            // 3. Find the point with minimum X and minimum Y
            float minX = points2D.Min(p => p.X);
            float minY = points2D.Min(p => p.Y);

            // An empty list makes Min throw; one point must hold both minima, since otherwise
            // FindIndex gives -1 and the indexer throws.
            return points[points2D.FindIndex(p => p.X == minX && p.Y == minY)];
        }

    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenmeTec.Utils;

/// <summary>
/// Polygon maths on the faces projected onto a unit's reference plane. Points are in millimetres
/// (see LayeredFace), areas are returned in square metres.
/// </summary>
internal static class ClipperUtils
{
    private const double SQUARE_MILLIMETRES_PER_SQUARE_METRE = 1e6;

    /// <summary>
    /// Net area of the paths: holes run the other way round and count negative, so a face with an
    /// opening gives its solid area only.
    /// </summary>
    public static double GetAreaOfPolygons(List<List<IntPoint>> polygons)
    {
        if (polygons == null) return 0;
        return Math.Abs(polygons.Sum(p => Clipper.Area(p))) / SQUARE_MILLIMETRES_PER_SQUARE_METRE;
    }

    /// <summary>
    /// Clips subject by clip (intersection, union, difference ...) and gives the area of the result.
    /// </summary>
    public static List<List<IntPoint>> ClipPolygons(List<List<IntPoint>> subject, List<List<IntPoint>> clip, ClipType clipType, out double area)
    {
        var solution = new List<List<IntPoint>>();
        var clipper = new Clipper();
        clipper.AddPaths(subject, PolyType.ptSubject, true);
        clipper.AddPaths(clip, PolyType.ptClip, true);
        clipper.Execute(clipType, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
        area = GetAreaOfPolygons(solution);
        return solution;
    }

    /// <summary>
    /// The paths shrunk by inset millimetres on every side, e.g. the centre-of-panel polygon 63.5 mm
    /// inside a glazed zone. Empty when nothing is left.
    /// </summary>
    public static List<List<IntPoint>> GetPolygonOffset(List<List<IntPoint>> polygons, double inset)
    {
        var solution = new List<List<IntPoint>>();
        var offset = new ClipperOffset();
        offset.AddPaths(polygons, JoinType.jtMiter, EndType.etClosedPolygon);
        offset.Execute(ref solution, -inset);
        return solution;
    }
}

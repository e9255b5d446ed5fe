/*
 * Tracks a set of integer-point polygon paths together with the part that remains exposed after
 * other polygons are clipped out of it. Both areas are recomputed from their paths on every read.
 */
using DorneVex.Utils;
using ZenmeTec.Utils;
using System.Collections.Generic;

namespace ZenmeTec.Model;
internal class GAPolygon
{
    private GAPolygon()
    {
    }
    public GAPolygon(int id, List<List<IntPoint>> refPolygon)
    {
        Id = id;
        // Both properties start out referring to the same list. SubtractPolygon then assigns the
        // returned list to ExposedPolygon, so RefPolygon keeps referring to the original list.
        RefPolygon = ExposedPolygon = refPolygon;
    }

    public int Id { get; private set; }
    public List<List<IntPoint>> RefPolygon { get; set; }
    public List<List<IntPoint>> ExposedPolygon { get; set; }
    public bool HasExposedArea
    {
        get
        {
            if (ExposedArea > 0d) return true;
            return false;
        }
    }
    public double FullArea => ClipperUtils.GetAreaOfPolygons(RefPolygon);
    public double ExposedArea => ClipperUtils.GetAreaOfPolygons(ExposedPolygon);

    public void SubtractPolygon(List<List<IntPoint>> polygon)
    {
        var area = 0d;
        var result = new List<List<IntPoint>>();
        // Later calls cut from what is already exposed, and the area output is not used.
        result = ClipperUtils.ClipPolygons(ExposedPolygon, polygon, ClipType.ctDifference, out area);
        ExposedPolygon = result;
    }
}

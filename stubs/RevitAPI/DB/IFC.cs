// Stand-in for the Revit host's API (Autodesk.Revit.DB.IFC, RevitAPIIFC in Revit): not Revit itself, only the members
// this code base calls.
namespace Autodesk.Revit.DB.IFC
{
    public static class ExporterIFCUtils
    {
        // The area inside the largest loop less the areas of the others (its holes).
        public static double ComputeAreaOfCurveLoops(IList<CurveLoop> loops)
        {
            var areas = loops.Select(l => Geo.VectorArea(l.Points()).Length).OrderByDescending(a => a).ToList();
            return areas.Count == 0 ? 0 : areas[0] - areas.Skip(1).Sum();
        }

        // The outline of the opening the instance cuts in its host wall; cutDir is the wall's exterior direction.
        public static CurveLoop GetInstanceCutoutFromWall(Document doc, Wall wall, FamilyInstance instance, out XYZ cutDir)
        {
            cutDir = wall.Orientation;
            return (Cutout.Of(wall, instance) ?? throw new InvalidOperationException("The instance has no opening in the wall.")).Loop();
        }
    }
}

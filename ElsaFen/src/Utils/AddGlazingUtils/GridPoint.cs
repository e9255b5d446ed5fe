/*
 * Holds a Revit placement point and whether a solid panel sits above it; both are set only through
 * the constructor.
 */
using Autodesk.Revit.DB;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class GridPoint
    {
        public GridPoint(XYZ point, bool solidPanelAbove)
        {
            PlacementPoint = point;
            SolidPanelAbove = solidPanelAbove;
        }

        public XYZ PlacementPoint { get; private set; }

        public bool SolidPanelAbove { get; private set; }
    }
}

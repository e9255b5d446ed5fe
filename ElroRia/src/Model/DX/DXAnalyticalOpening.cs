/*
 * One exported analytical opening and the id of the surface that hosts it.
 */
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;

namespace ElroRia.Model.DX
{
    public class DXAnalyticalOpening : DXElement
    {
        public Id SurfaceId { get; set; }
        public double Area { get; set; }
        public EnergyAnalysisOpeningTypeEnum Type { get; set; }
    }
}

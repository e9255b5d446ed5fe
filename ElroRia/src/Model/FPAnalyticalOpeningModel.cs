/*
 * Describes an opening mesh, linked to its host element and, through SurfaceId, to an analytical
 * surface.
 */
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using System;

namespace ElroRia.Model
{
    public class FPAnalyticalOpeningModel : FPMeshElementModel
    {
        public Id SurfaceId { get; set; }
        public FPBuildingElementModel HostElement { get; set; }
        public EnergyAnalysisOpeningTypeEnum Type { get; set; }
    }
}

/*
 * An exterior-wall analytical surface with its openings, host walls, the building elements it
 * contains, its facade and every per-surface analysis result: glazing share, performance, vertical
 * sky angle, shading by date, heat gain, solar load and daylighting.
 */
using System;
using System.Collections.Generic;
using ElroRia.Utils.Objects;

namespace ElroRia.Model
{
    public class FPWallSurfaceModel : FPAnalyticalSurfaceModel
    {
        public List<FPAnalyticalOpeningModel> AnalyticalOpenings { get; set; }
        public List<FPBuildingElementModel> SurfaceElements { get; set; }
        public List<HostObject> Walls { get; set; }

        public int FacadeNumber { get; set; }
        public string FacadeFriendlyName { get; set; }

        public double Width { get; set; }
        public double Height { get; set; }
        public double AngleToFloor { get; set; }
        public double CillHeight { get; set; }
        public double HeadHeight { get; set; }
        public double PerimeterDepth { get; set; }
        public double PerimeterZone { get; set; }
        public double AreaOfInternalSurfaces { get; set; }

        public double PercentageGlazing { get; set; }
        public double Performance { get; set; }
        public double VerticalSkyAngle { get; set; }
        public double Daylighting { get; set; }
        /// <summary>
        /// Shaded percentage of the surface per analysed date; null when shading was not
        /// calculated.
        /// </summary>
        public Dictionary<DateTime, double> ShadingPercentage { get; set; }
        public AnalyticalResults HeatGain { get; set; }
        public SolarLoadModel SolarLoad { get; set; }
    }
}

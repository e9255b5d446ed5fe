/*
 * Caches per-surface results and labels under an int SurfaceId: the facade, sky angle, glazing
 * percentage, performance, shading, heat gain, solar load and daylighting.
 */
using ElroRia.Utils.Objects;
using System;
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPSurfaceCacheModel
    {
        public int SurfaceId { get; set; }
        public string SurfaceFriendlyName { get; set; }
        public int FacadeNumber { get; set; }
        public string FacadeFriendlyName { get; set; }
        public double VerticalSkyAngle { get; set; }
        public double PercentageGlazing { get; set; }
        public double Performance { get; set; }

        /// <summary>
        /// A lookup needs a DateTime with exactly the same ticks as the stored key; DateTime
        /// equality ignores Kind.
        /// </summary>
        public Dictionary<DateTime, double> ShadingPercentage { get; set; }
        public AnalyticalResults HeatGain { get; set; }
        public SolarLoadModel SolarLoad { get; set; }
        public double Daylighting { get; set; }
    }
}

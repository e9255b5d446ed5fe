/*
 * Turns one wall surface model into the per-surface part of RestRequestModel. Areas, glazing
 * percentage and perimeter zone are rounded to three decimals. Glass transmittances are
 * area-weighted averages over the surface's light-transmitting elements. Monthly solar and
 * heat-gain series and peaks are copied when present, and shading percentages become monthly
 * factors. Several inputs are fixed constants rather than model values. The parameterless
 * constructor leaves every property at its default.
 */
using System.Collections.Generic;
using System.Linq;
using DorneVex.Extensions;
using ElroRia.Model;

namespace ElroRia.Utils.Objects.ApiObjects
{
    public class SurfaceTransient
    {
        public SurfaceTransient()
        {
        }

        public SurfaceTransient(FPWallSurfaceModel surface, double maintenanceF)
        {
            id = surface.Id.ElementId;
            // Rounds to three decimals; for example, 12.34567 becomes 12.346.
            area = System.Math.Round(surface.Area, 3);
            areaOfInternalSurfaces = System.Math.Round(surface.AreaOfInternalSurfaces, 3);
            avgReflectanceOfIntSurfaces = 0.6;
            percentageGlazed = System.Math.Round(surface.PercentageGlazing, 3);
            frittingFactor = 1;
            // Only elements with VisualLightTransmittance above 0 take part, and each element's
            // SHGC is weighted by its area. For example, 2 m² at 0.4 and 6 m² at 0.6 give (0.8 +
            // 3.6) / 8 = 0.55. A null or empty element list gives 0.
            solarTransmittance = surface.SurfaceElements is not null && surface.SurfaceElements.Any()
                ? surface.SurfaceElements.Where(i => i.Properties.VisualLightTransmittance > 0).WeightedAverage(i => i.Properties.SolarHeatGainCoeff, j => j.Area)
                : 0;
            // Uses the same filter and area weighting, but averages VisualLightTransmittance
            // itself.
            diffuseTransmittance = surface.SurfaceElements is not null && surface.SurfaceElements.Any()
                ? surface.SurfaceElements.Where(i => i.Properties.VisualLightTransmittance > 0).WeightedAverage(i => i.Properties.VisualLightTransmittance, j => j.Area)
                : 0;
            cillHeight = surface.CillHeight;
            headHeight = surface.HeadHeight;
            shadingExtension = 0;
            shadingSideExtension = 0;
            maintenanceFactor = maintenanceF;
            surroundingAveHeight = 0;
            surroundAveDistance = 0;
            solarLoad = new List<double>();
            // When there is no solar load, solarLoad stays an empty list.
            if (surface.SolarLoad is not null)
            {
                solarLoad.AddRange(surface.SolarLoad.SolarLoadResults.MonthlyAverages);
                // An empty peak list is replaced by 13 PeakLoadObject entries with every field at
                // 0.
                solarLoadPeaks = surface.SolarLoad.SolarLoadResults.MonthlyPeaks.Count > 0 ? surface.SolarLoad.SolarLoadResults.MonthlyPeaks : CreateEmptyPeakLoadsList();
            }
            percentageFrame = 10;
            altitude = surface.Altitude;
            // The orientation's Number is sent as an int.
            orientation = (int)surface.Orientation.Number;
            angleToNorth = surface.Orientation.AngleToNorth;
            angleToFloor = surface.AngleToFloor;
            perimeterZone = System.Math.Round(surface.PerimeterZone, 3);
            // heatGainPeaks always ends up set: either to the model's peaks or to 13 zeroed
            // entries.
            if (surface.HeatGain is not null)
            {
                heatGainPeaks = surface.HeatGain.MonthlyPeaks;
                heatGain = surface.HeatGain.MonthlyAverages;
            }
            else
            {
                heatGainPeaks = CreateEmptyPeakLoadsList();
            }
            shadingVerticalOffset = 0.1;
            shadingFactor = GetShadingFactors(surface);
            daylighting = -1;
            // A NaN or infinite vertical sky angle is replaced by 90, so the payload always
            // carries a finite number.
            verticalSkyAngle = double.IsNaN(surface.VerticalSkyAngle) || double.IsInfinity(surface.VerticalSkyAngle) ? 90 : surface.VerticalSkyAngle;
        }

        /// <summary>
        /// Produces 13 factors: one for each month, then their mean. Each month's factor is 1 minus
        /// the average of that month's shading percentages divided by 100, and a month with no
        /// entries stays 1. For example, entries of 20 and 40 in March give 1 - 30/100 = 0.7. With
        /// no shading data, all 13 values are 1.
        /// </summary>
        private List<double> GetShadingFactors(FPWallSurfaceModel surface)
        {       
            if (surface.ShadingPercentage == null)
            {
                return [1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1];
            }

            var values = new List<double>() { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
            for (var i = 0; i < 12; i++)
            {
                // Entries are matched to a month through their key's Month, so entries from
                // several days in the same month are averaged together.
                var monthItems = surface.ShadingPercentage.Where(s => s.Key.Month == i + 1).ToList();
                values[i] = monthItems.Any() ? 1 - (monthItems.Average(s => s.Value) / 100) : 1;
            }

            // The thirteenth value is the mean of the twelve monthly factors, so the list has the
            // same 13-entry length as in the no-data case.
            values.Add(values.Sum() / 12);
            return values;
        }

        /// <summary>
        /// Builds 13 PeakLoadObject entries with every field at 0, so a peak list has a fixed
        /// length even when there is no data.
        /// </summary>
        private List<PeakLoadObject> CreateEmptyPeakLoadsList()
        {

            var emptyPeakList = new List<PeakLoadObject>();
            for (var i = 0; i < 13; i++)
            {
                emptyPeakList.Add(new PeakLoadObject());
            }

            return emptyPeakList;
        }

        public int id { get; set; }
        public double area { get; set; }
        public double areaOfInternalSurfaces { get; set; }
        public double avgReflectanceOfIntSurfaces { get; set; }
        public double percentageGlazed { get; set; }
        public double frittingFactor { get; set; }
        public double solarTransmittance { get; set; }
        public double diffuseTransmittance { get; set; }
        public double maintenanceFactor { get; set; }
        public List<double> solarLoad { get; set; }
        public List<PeakLoadObject> solarLoadPeaks { get; set; }
        public double percentageFrame { get; set; }
        public double cillHeight { get; set; }
        public double headHeight { get; set; }
        public List<double> shadingFactor { get; set; }
        public double shadingExtension { get; set; }
        public double shadingSideExtension { get; set; }
        public double shadingVerticalOffset { get; set; }
        public double surroundingAveHeight { get; set; }
        public double surroundAveDistance { get; set; }
        public double altitude { get; set; }
        public int orientation { get; set; }
        public double angleToNorth { get; set; }
        public double angleToFloor { get; set; }
        public double perimeterZone { get; set; }
        public bool locked { get; set; }
        public List<double> heatGain { get; set; }
        public List<PeakLoadObject> heatGainPeaks { get; set; }
        public double daylighting { get; set; }
        public double verticalSkyAngle { get; set; }
    }
}

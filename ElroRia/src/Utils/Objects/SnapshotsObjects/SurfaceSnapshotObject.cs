/*
 * Per-surface snapshot record. It combines geometry (corner points, width, height, area), glazing
 * and shading inputs, and result series for solar load, shading, heat gain and their peaks.
 * Openings are held twice: as id strings, which are serialized, and as resolved
 * OpeningSnapshotObject instances in opening_objects, which Newtonsoft.Json skips. Most fields
 * have the same names as those SurfaceTransient sends, but orientation here is a string rather
 * than an int.
 */
using DorneVex.Model;
using ElroRia.Utils.Objects.ApiObjects;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ElroRia.Utils.Objects.SnapshotsObjects
{
    public class SurfaceSnapshotObject
    {
        public string orientation { get; set; }
        public Points points { get; set; }
        public List<double> solarLoad { get; set; }
        /// <summary>
        /// Each peak entry gives the hour, day and month together with its value.
        /// </summary>
        public List<PeakLoadObject> solarLoadPeaks { get; set; }
        /// <summary>
        /// Entries are nullable, so a single shading value can be absent without reading as 0.
        /// </summary>
        public List<double?> shadingPercentage { get; set; }
        public List<double> heatGain { get; set; }
        public List<PeakLoadObject> heatGainPeaks { get; set; }
        public List<string> openings { get; set; }
        /// <summary>
        /// JsonIgnore keeps the resolved objects out of the JSON, so only the openings id list is
        /// written and read. After deserialization this property stays null unless code sets it.
        /// </summary>
        [JsonIgnore]
        public List<OpeningSnapshotObject> opening_objects { get; set; }
        public string id { get; set; }
        public double area { get; set; }
        public double areaGlazed { get; set; }
        public double areaOfInternalSurfaces { get; set; }
        public double avgReflectanceOfIntSurfaces { get; set; }
        public double percentageGlazed { get; set; }
        public double frittingFactor { get; set; }
        public double solarTransmittance { get; set; }
        public double diffuseTransmittance { get; set; }
        public double maintenanceFactor { get; set; }
        public double percentageFrame { get; set; }
        public double cillHeight { get; set; }
        public double headHeight { get; set; }
        public double shadingExtension { get; set; }
        public double shadingSideExtension { get; set; }
        public double shadingVerticalOffset { get; set; }
        public double surroundingAveHeight { get; set; }
        public double surroundAveDistance { get; set; }
        public double altitude { get; set; }
        public double angleToNorth { get; set; }
        public double angleToFloor { get; set; }
        public double perimeterZone { get; set; }
        public bool locked { get; set; }
        public double daylighting { get; set; }
        public double verticalSkyAngle { get; set; }
        public double inclination { get; set; }
        /// <summary>
        /// host is an int, hostId is a string and hosts is a list of strings; all three are
        /// separate fields.
        /// </summary>
        public int host { get; set; }
        public List<string> hosts { get; set; }
        public string hostId { get; set; }
        public string facade_id { get; set; }
        public string facade_name { get; set; }
        public double width { get; set; }
        public double height { get; set; }
        public GlassModel glass { get; set; }
        public string orientation_name { get; set; }
        public double thermalPerformance { get; set; }
    }
}

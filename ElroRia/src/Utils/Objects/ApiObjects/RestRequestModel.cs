/*
 * Builds the full calculation request from the shared static building data as soon as it is
 * constructed. Every wall surface becomes a SurfaceTransient. Location, time zone, terrain,
 * working days and in-use dates are copied from the project and the building manager. Boolean
 * flags choose which calculations are requested. StaticBuildingData.Building, its project and its
 * building manager must already be set before construction.
 */
using DorneVex.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia.Utils.Objects.ApiObjects
{
    public class RestRequestModel
    {
        public RestRequestModel()
        {
            // OfType keeps only FPWallSurfaceModel surfaces, so other kinds of analytical surface
            // are left out of the request.
            var allSurfaces = Utils.BuildingAnalyze.StaticBuildingData.Building.AnalyticalSurfaces.OfType<Model.FPWallSurfaceModel>().ToList();
            var buildingManager = Utils.BuildingAnalyze.StaticBuildingData.Building.BuildingManager;
            var project = Utils.BuildingAnalyze.StaticBuildingData.Building.Project;

            // Every surface receives the same site-wide maintenance factor.
            this.surfaces = allSurfaces.Select(i => new SurfaceTransient(i, buildingManager.SiteLocation.MaintenanceFactor)).ToList();

            calculateShadingFactor = false;
            calculateHeatGain = true;
            calculateVSA = false;
            calculateDaylight = true;
            // Coordinates are rounded to one decimal place; for example, 51.4769 becomes 51.5.
            latitude = Math.Round(project.Latitude, 1);
            longitude = Math.Round(project.Longitude, 1);
            timezone = project.TimeZone;
            // timezone and time_zone carry the same value under two property names.
            time_zone = project.TimeZone;
            terrain = (int)buildingManager.TerrainType.TerrainType;
            isMonday = true;
            isTuesday = true;
            isWednesday = true;
            isThursday = true;
            isFriday = true;
            // Weekend days are included only when the building does not run a five-day week.
            isSaturday = !buildingManager.IsFiveDays;
            isSunday = !buildingManager.IsFiveDays;
            
            var startDate = buildingManager.BuildingInUseFromDate;
            var endDate = buildingManager.BuildingInUseToDate;
            // The same in-use dates fill both DateTime pairs, and start_date and end_date hold
            // them as UTC text.
            timeFrom = startDate;
            timeTo = endDate;
            monthFrom = startDate;
            monthTo = endDate;
            start_date = GetISO8601DateString(startDate);
            end_date = GetISO8601DateString(endDate);
        }

        /// <summary>
        /// Converts to UTC first, so the K specifier writes Z. For example, a local 09:00 in a
        /// UTC+2 zone becomes T07:00:00Z. A DateTime of Unspecified kind is treated as local by
        /// ToUniversalTime.
        /// </summary>
        internal static string GetISO8601DateString(DateTime occupationTime)
        {
            return occupationTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssK");
        }

        public bool calculateShadingFactor { get; set; }
        public bool calculateHeatGain { get; set; }
        public bool calculateVSA { get; set; }
        public bool calculateDaylight { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double timezone { get; set; }
        public double time_zone { get; set; }
        public int terrain { get; set; }
        public bool isMonday { get; set; }
        public bool isTuesday { get; set; }
        public bool isWednesday { get; set; }
        public bool isThursday { get; set; }
        public bool isFriday { get; set; }
        public bool isSaturday { get; set; }
        public bool isSunday { get; set; }
        public DateTime monthFrom { get; set; }
        public DateTime monthTo { get; set; }
        public DateTime timeFrom { get; set; }
        public DateTime timeTo { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public IList<SurfaceTransient> surfaces { get; set; }
    }

}

/*
 * Builds the solar load request for one wall surface from that surface, the building manager and
 * the project. Location and time zone come from the project, orientation and inclination from the
 * surface, and terrain and working days from the building manager. The in-use period is written in
 * two forms: obsolete local day-first date strings and HH:mm time strings, and UTC ISO 8601
 * start_date and end_date strings.
 */
using System;
using System.Globalization;

using ElroRia.Model;

namespace ElroRia.Utils.Objects.ApiObjects
{
    public class SolarLoadRequest
    {
        public SolarLoadRequest(FPWallSurfaceModel surface, FPBuildingManagerModel buildingManager, FPProjectModel project)
        {
            latitude = project.Latitude;
            longitude = project.Longitude;
            // height and randomx are fixed constants, not values read from the model.
            height = -999;
            randomx = 0;
            situation = (int)buildingManager.TerrainType.TerrainType;
            time_zone = project.TimeZone;
            // The surface orientation supplies both the numeric angle and its ShortString text.
            angle_to_north = surface.Orientation.AngleToNorth;
            orientation = surface.Orientation.ShortString;
            inclination = surface.AngleToFloor;
            var inUseFromDate = buildingManager.BuildingInUseFromDate;
            var inUseToDate = buildingManager.BuildingInUseToDate;
            // InvariantCulture keeps the separators and digits independent of the user's locale:
            // day first, then month, then the four-digit year, separated by slashes.
            startDate = inUseFromDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            endDate = inUseToDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            // Uses the same UTC conversion and format as RestRequestModel.GetISO8601DateString, so
            // both requests send date strings in the same form.
            start_date = inUseFromDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssK");
            end_date = inUseToDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssK");

            // Only the time of day is kept here; startDate and endDate hold the date parts.
            startTime = inUseFromDate.ToString("HH:mm", CultureInfo.InvariantCulture);
            endTime = inUseToDate.ToString("HH:mm", CultureInfo.InvariantCulture);
            monday = true;
            tuesday = true;
            wednesday = true;
            thursday = true;
            friday = true;
            // Weekend days are included only when the building does not run a five-day week.
            saturday = !buildingManager.IsFiveDays;
            sunday = !buildingManager.IsFiveDays;
        }


        public double latitude { get; set; }
        public double longitude { get; set; }
        public double angle_to_north { get; set; }
        public string orientation { get; set; }
        public double inclination { get; set; }
        public double height { get; set; }
        public double time_zone { get; set; }
        public int situation { get; set; }
        public int randomx { get; set; }
        [Obsolete]public string startDate { get; set; }
        public string start_date { get; set; }
        [Obsolete]public string endDate { get; set; }
        public string end_date { get; set; }
        public bool monday { get; set; }
        public bool tuesday { get; set; }
        public bool wednesday { get; set; }
        public bool thursday { get; set; }
        public bool friday { get; set; }
        public bool saturday { get; set; }
        public bool sunday { get; set; }
        [Obsolete]public string startTime { get; set; }
        [Obsolete]public string endTime { get; set; }
    }

}

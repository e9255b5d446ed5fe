/*
 * Top-level report record for a Revit plugin run, with snake_case properties, plus a helper that
 * builds project details from a Revit document. GetProjectDetails reads project information and
 * site location, substitutes a placeholder label for each empty text field, and converts latitude
 * and longitude to degrees before returning the snapshot object.
 */
using DorneVex.Extensions;
using DorneVex.Objects.SnapshotsObjects;

using Autodesk.Revit.DB;

namespace ZenmeTec.Reporting
{
    public class File
    {
        public string name { get; set; }

        public string file_id { get; set; }

        public static readonly string GLAZING_APP = "glazing_app";

        public string file_name { get; set; }
        
        /// <summary>
        /// Get-only with a constant result, so every instance reports revit here and plugin for
        /// report_type.
        /// </summary>
        public string file_engine { get { return "revit"; } }

        public string report_type { get { return "plugin"; } }

        public BuildingManagerSnapshotsObject building_manager { get; set; }

        public ProjectDetailsSnapshotsObject project_details { get; set; }

        /// <summary>
        /// Typed as object, so any payload can be attached; its shape is decided by the caller.
        /// </summary>
        public object data { get; set; }

        public string analysis_type { get; set; }

        /// <summary>
        /// trueNorth and isMetric pass through unchanged; every other field comes from the
        /// document.
        /// </summary>
        public static ProjectDetailsSnapshotsObject GetProjectDetails(Document doc, double trueNorth, bool isMetric)
        {
            var info = doc.ProjectInformation;
            var siteLocation = doc.SiteLocation;

            // Each empty text field is replaced by a label naming the field, e.g. an empty
            // BuildingName becomes "Building Name", so empty values show as labels instead of
            // blanks.
            var building_name = info.BuildingName.Equals(string.Empty) ? "Building Name" : info.BuildingName;
            var project_name = info.Name.Equals(string.Empty) ? "Project Name" : info.Name;
            var project_address = info.Address.Equals(string.Empty) ? "Address" : info.Address;
            var project_number = info.Number.Equals(string.Empty) ? "Number" : info.Number;
            var project_status = info.Status.Equals(string.Empty) ? "Status" : info.Status;
            var project_issue_date = info.IssueDate.Equals(string.Empty) ? "Issue Date" : info.IssueDate;
            var client_name = info.ClientName.Equals(string.Empty) ? "Client Name" : info.ClientName;

            // Revit stores site latitude and longitude in radians; ToDegrees converts them, e.g.
            // 0.7854 becomes about 45.
            return new ProjectDetailsSnapshotsObject()
            {
                true_north = trueNorth,
                is_metric = isMetric,
                latitude = siteLocation.Latitude.ToDegrees(),
                longitude = siteLocation.Longitude.ToDegrees(),
                time_zone = siteLocation.TimeZone,
                project_name = project_name,
                project_address = project_address,
                project_number = project_number,
                project_status = project_status,
                project_issue_date = project_issue_date,
                client_name = client_name,
                building_name = building_name
            };
        }
    }
}

/*
 * The exported project information, field for field as FPProjectModel.
 */
namespace ElroRia.Model.DX
{
    public class DXProject
    {
        public string LanguageCode { get; set; }
        public string DocumentTitle { get; set; }
        public string ProjectNumber { get; set; }
        public string ProjectStatus { get; set; }
        /// <summary>
        /// Held as text, so its format is whatever the source wrote; nothing in this class parses
        /// or checks it.
        /// </summary>
        public string IssueDate { get; set; }
        public string Author { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationDescription { get; set; }
        public string ClientName { get; set; }
        public string BuildingName { get; set; }
        public double TrueNorthRotationAngle { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Stored as a double, so a non-whole value such as 5.5 is kept exactly as given rather
        /// than rounded.
        /// </summary>
        public double TimeZone { get; set; }
    }
}

/*
 * Holds project information and site coordinates; the properties are plain, so changing them
 * raises no notification.
 */
using DorneVex.Base;
using System;

namespace ElroRia.Model
{
    public class FPProjectModel
    {
        public string LanguageCode { get; set; }
        public string DocumentTitle { get; set; }
        public string ProjectNumber { get; set; }
        public string ProjectStatus { get; set; }
        /// <summary>
        /// The issue date is kept as text, not as a DateTime, and is never parsed here.
        /// </summary>
        public string IssueDate { get; set; }
        public string Author { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationDescription { get; set; }
        public string ClientName { get; set; }
        public string BuildingName { get; set; }
        /// <summary>
        /// The angle, coordinates and time zone are unchecked doubles, so a fractional time zone
        /// such as 5.5 fits.
        /// </summary>
        public double TrueNorthRotationAngle { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double TimeZone { get; set; }
    }
}

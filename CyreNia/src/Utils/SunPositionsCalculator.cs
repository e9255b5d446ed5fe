/*
 * Computes sun direction vectors for a list of dates by driving the sun and shadow settings of the
 * active view. For each date it uses, it sets a one-minute still-image window and reads the
 * frame's altitude and azimuth. It then turns these into a vector corrected by the project's
 * true-north rotation, reverses it, and converts it to right-handed coordinates. Each call
 * overwrites the active view's sun settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DorneVex.Extensions;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.ApiObjects;

namespace CyreNia.Utils
{
    public class SunPositionsCalculator
    {
        private readonly Document _document;

        /// <summary>
        /// The document is captured once here, so a later change of the active document is not
        /// followed.
        /// </summary>
        public SunPositionsCalculator()
        {
            _document = Common_Revit.StaticRevitData.Application.ActiveUIDocument.Document;
        }

        public List<SunPointObject> GetSunPositions(List<SolarLoadItemObject> dates)
        {
            List<SunPointObject> sunPoints = new List<SunPointObject>();

            List<DateTime> datesList = dates.ToDates().ToList();

            // The loop steps by two, so only even-index dates are used. For example, six dates
            // give points for indices 0, 2 and 4.
            for (int dateIndex = 0; dateIndex < datesList.Count; dateIndex += 2)
            {
                XYZ sunDirection = GetSunDirection(datesList[dateIndex]);
                var sunPosition = new System.Windows.Media.Media3D.Vector3D(sunDirection.X, sunDirection.Y, sunDirection.Z);
                // Reverses the direction returned by GetSunDirection before the handedness
                // conversion.
                sunPosition.Negate();
                sunPosition = sunPosition.ConvertToRightHand();
                sunPoints.Add(new SunPointObject { Date = datesList[dateIndex], SunPosition = sunPosition });
            }

            return sunPoints;
        }

        private XYZ GetSunDirection(DateTime dt)
        {
            var sunAndShadowSettings = _document.ActiveView.SunAndShadowSettings;

            setSunAndShadowSettings(sunAndShadowSettings, dt);

            var altitude = sunAndShadowSettings.GetFrameAltitude(sunAndShadowSettings.ActiveFrame);

            // Rotating BasisY about X by the altitude a gives p1 = (0, cos a, sin a).
            var direction1 = Transform.CreateRotation(XYZ.BasisX, altitude);

            var p1 = direction1.OfVector(XYZ.BasisY);

            var azimuth = sunAndShadowSettings.GetFrameAzimuth(sunAndShadowSettings.ActiveFrame);

            // The azimuth is taken away from a full turn, and the true-north angle is added after
            // converting it to radians. For example, azimuth π/2 with zero true north gives 3π/2,
            // which rotates p1 about Z to (cos a, 0, sin a).
            var trueNorthAzimuthRadians = Math.PI * 2 - azimuth + StaticBuildingData.Building.Project.TrueNorthRotationAngle.ToRadians();

            var endPoint = Transform.CreateRotation(XYZ.BasisZ, trueNorthAzimuthRadians).OfVector(p1);

            return endPoint;
        }

        private void setSunAndShadowSettings(SunAndShadowSettings sunAndShadowSettings, DateTime analysisDate)
        {
            // Seconds are dropped, and the time is marked as Local.
            DateTime startDateAndTime = new DateTime(analysisDate.Year, analysisDate.Month, analysisDate.Day, analysisDate.Hour, analysisDate.Minute, 0, DateTimeKind.Local);
            DateTime endDateAndTime = startDateAndTime.AddMinutes(1);

            sunAndShadowSettings.StartDateAndTime = startDateAndTime;
            sunAndShadowSettings.EndDateAndTime = endDateAndTime;

            // With StillImage there is a single frame, so the ActiveFrame read afterwards
            // corresponds to this date.
            sunAndShadowSettings.SunAndShadowType = SunAndShadowType.StillImage;
        }
    }
}

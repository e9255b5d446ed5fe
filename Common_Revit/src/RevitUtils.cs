using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common_Revit
{
    public static class RevitUtils
    {
        /// <summary>
        /// The levels of the document from the lowest up; null when it has none.
        /// </summary>
        public static List<Level> FindAndSortLevels(Document document)
        {
            var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>()
                .OrderBy(i => i.Elevation).ToList();
            return levels.Count == 0 ? null : levels;
        }

        /// <summary>
        /// The active view when it is a 3D view, else null.
        /// </summary>
        public static View3D GetActiveView3D(Document document)
        {
            return document?.ActiveView as View3D;
        }

        /// <summary>
        /// Degrees clockwise from project north (the Y axis) of the horizontal part of a normal, 0 to 360;
        /// 0 for a horizontal surface.
        /// </summary>
        public static double GetAngleToNorth(XYZ normal)
        {
            if (normal == null || (Math.Abs(normal.X) < 1e-9 && Math.Abs(normal.Y) < 1e-9))
            {
                return 0;
            }

            var degrees = XYZ.BasisY.AngleTo(new XYZ(normal.X, normal.Y, 0)) * 180 / Math.PI;
            return normal.X < 0 ? 360 - degrees : degrees;
        }

        /// <summary>
        /// The normal of the analytical surface's first face; XYZ.Zero (logged) when it has no face.
        /// </summary>
        public static XYZ GetNormalFromFace(EnergyAnalysisSurface surface, Logger log)
        {
            var face = Faces(surface.get_Geometry(new Options())).FirstOrDefault();
            if (face == null)
            {
                log?.Warn($"Analytical surface {surface.Id} has no face; its normal is taken as zero.");
                return XYZ.Zero;
            }
            return face.ComputeNormal(new UV(0.5, 0.5));
        }

        private static IEnumerable<Face> Faces(GeometryElement geometry)
        {
            if (geometry == null) yield break;
            foreach (var item in geometry)
            {
                var faces = item switch
                {
                    Solid solid => solid.Faces.Cast<Face>(),
                    Face face => new[] { face },
                    GeometryInstance instance => Faces(instance.GetInstanceGeometry()),
                    GeometryElement element => Faces(element),
                    _ => Enumerable.Empty<Face>()
                };
                foreach (var face in faces) yield return face;
            }
        }

        /// <summary>
        /// Radians from project north to true north.
        /// </summary>
        public static double GetTrueNorthRotationAngle(Document document)
        {
            return document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero).Angle;
        }
    }
}

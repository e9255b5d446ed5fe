using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using ElroRia.Model;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorneVex;
using NLog;
using System.Windows.Media.Media3D;
using ElroRia.Utils;
using Common_Revit;
using static HelixToolkit.Wpf.SharpDX.Geometry3D;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class CreationUtils
    {
        public static List<InitialisationError> VMErrors { get; private set; }

        public static double CalculateSolarLoad(
            double solarLoad,
            double shadingFactor,
            double shgc,
            double inverseFrameFactor,
            double perimeterZone,
            double glazedArea)
        {
            return (solarLoad * shadingFactor * shgc * inverseFrameFactor * glazedArea) / (perimeterZone * 1000000);
        }

        public static double CalculateDaylightFactor(
            double frameFactor,
            double areaGlazing,
            double diffuseTransmittance,
            double verticalSkyAngle,
            double maintenanceFactor,
            double areaInternalSurfaces,
            double averageReflectanceInternalSurfaces,
            double frittingFactor)
        {
            if (areaInternalSurfaces == 0 || averageReflectanceInternalSurfaces == 1 || double.IsNaN(verticalSkyAngle))
            {
                return 0;
            }

            return (frameFactor * areaGlazing * diffuseTransmittance * verticalSkyAngle * maintenanceFactor * frittingFactor) /
                   (areaInternalSurfaces * (1 - Math.Pow(averageReflectanceInternalSurfaces, 2)));
        }
        public LineBuilder ReturnNewSolid(FPWallSurfaceModel surface, Vector3 centerPoint, Vector2 openingSize, double offset, double cillHeight = 0)
        {
            // For some reason for Vertical surfaces the bottom left point is the top left point and vice-versa
            var bottomLeft = surface.GetBounds().GetCorners().Last();

            var shifted = new Vector3(centerPoint.X, bottomLeft.Y, centerPoint.Z);
            float dist = Vector3.Distance(bottomLeft, shifted);

            var bottomLine = surface.BottomLine().ToLineGeometry3D().Lines.First();
            float distance2 = Vector3.Distance(bottomLine.P0, bottomLine.P1);

            float leftParam = (dist - (openingSize.X / 2)) / distance2;

            // Move the left line up to the cillheight so the line starts at the top
            var leftPoint = surface.Evaluate(leftParam);
            leftPoint = new Vector3(leftPoint.X, (float)(offset + cillHeight), leftPoint.Z);

            float rightParam = (dist + openingSize.X / 2) / distance2;

            // Move the right line up to the cillheight so the line starts at the top
            var rightPoint = surface.Evaluate(rightParam);
            rightPoint = new Vector3(rightPoint.X, (float)(offset + cillHeight), rightPoint.Z);

            // Move the line up by the cillheight so the line starts at the top
            var bottomLeft2 = new Vector3(leftPoint.X, (float)(offset + openingSize.Y + cillHeight), leftPoint.Z);

            var topRight2 = new Vector3(rightPoint.X, (float)(offset + openingSize.Y + cillHeight), rightPoint.Z);

            var solid = new LineBuilder();
            solid.AddLine(bottomLeft2, topRight2);
            solid.AddLine(topRight2, rightPoint);
            solid.AddLine(rightPoint, leftPoint);
            solid.AddLine(leftPoint, bottomLeft2);

            return solid;
        }

        public LineBuilder ReturnNewSolid(NewRenvoLinOpeningInstance opening)
        {
            var normal = opening.Surface.Normal.ToVector3();
            var bottomLeft = opening.Surface.Faces.First().Points.Select(Media3DExtension.ToVector3).ToList().GetBottomLeftPoint(normal);
            var insertion = new Vector3((float)opening.InsertionPoint.X, (float)opening.InsertionPoint.Y, (float)opening.InsertionPoint.Z);

            //Shift bottom left up to the z of insertion
            var shifted = new Vector3(bottomLeft.X, insertion.Y, bottomLeft.Z);
            float shiftedDistance = Vector3.Distance(bottomLeft, shifted);

            var shiftedLateral = new Vector3(insertion.X, bottomLeft.Y, insertion.Z);
            float shiftedLateralDistance = Vector3.Distance(bottomLeft, shiftedLateral);

            var bottomLine = opening.Surface.BottomLine().ToLineGeometry3D().Lines.First();
            float distance2 = Vector3.Distance(bottomLine.P0, bottomLine.P1);

            double leftParam = (shiftedLateralDistance - (opening.Width / 2)) / distance2;

            // Move the left line up to the cillheight so the line starts at the top
            var leftPoint = opening.Surface.Evaluate(leftParam);
            leftPoint = new Vector3(leftPoint.X, (float)(shiftedDistance + opening.CillHeight), leftPoint.Z);

            double rightParam = (shiftedLateralDistance + (opening.Width / 2)) / distance2;

            // Move the right line up to the cillheight so the line starts at the top
            var rightPoint = opening.Surface.Evaluate(rightParam);
            rightPoint = new Vector3(rightPoint.X, (float)(shiftedDistance + opening.CillHeight), rightPoint.Z);

            // Move the line up by the cillheight so the line starts at the top
            var bottomLeft2 = new Vector3(leftPoint.X, (float)(shiftedDistance + opening.Height + opening.CillHeight), leftPoint.Z);

            var topRight2 = new Vector3(rightPoint.X, (float)(shiftedDistance + opening.Height + opening.CillHeight), rightPoint.Z);

            var solid = new LineBuilder();
            solid.AddLine(bottomLeft2, topRight2);
            solid.AddLine(topRight2, rightPoint);
            solid.AddLine(rightPoint, leftPoint);
            solid.AddLine(leftPoint, bottomLeft2);

            return solid;
        }
        public List<NewRenvoLinWindowInstance> CreateNewWindowInstances(CalculatedSurfaceData surfaceData, UIApplication app, Logger log)
        {
            if (surfaceData.CreationModel.Height == 0 || surfaceData.CreationModel.Width == 0)
            {
                return new List<NewRenvoLinWindowInstance>();
            }

            var instances = new List<NewRenvoLinWindowInstance>();
            foreach (FPWallSurfaceModel surface in surfaceData.Surfaces)
            {
                // Calculate the total width of windows in a surface
                double totalSurfaceWindowWidth = ((surfaceData.NumberOfWindows * surfaceData.CreationModel.Width) + ((surfaceData.NumberOfWindows - 1) * surfaceData.CreationModel.SeparationDistance));
                // Calculate left & right margin
                double firstLeftOffset = (((surface.Width * 1000) - totalSurfaceWindowWidth) / 2);

                // Calculate the cill height => from the bottom of a surface to the bottom of the opening
                double cillHeight = (surface.Height * 1000) - (surfaceData.CreationModel.CillHeight + surfaceData.CreationModel.Height);

                log.Debug("Surface length: " + surface.Width + ", surface first left offset: " + firstLeftOffset + " Top offset: " + cillHeight);

                for (int i = 1; i <= surfaceData.NumberOfWindows; i++)
                {
                    var newInstance = (NewRenvoLinWindowInstance)surfaceData.CreationModel.Clone();
                    newInstance.Surface = surface;
                    UpdateCraetionModel((int)cillHeight, (int)firstLeftOffset, newInstance, surface, app);

                    instances.Add(newInstance);

                    firstLeftOffset += surfaceData.CreationModel.Width + surfaceData.CreationModel.SeparationDistance;
                }
            }

            return instances;
        }

        private void UpdateCraetionModel(int top, int left, NewRenvoLinWindowInstance model, FPWallSurfaceModel wallSurface, UIApplication app)
        {
            FilteredElementCollector collector = new FilteredElementCollector(app.ActiveUIDocument.Document);
            collector.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_Windows);

            // Convert Left offset in mm to surface %
            double surfaceWidthPercentage = (left + (model.Width / 2)) / RevitConvert.Convert(wallSurface.Width, DorneVex_22.Enums.RevitUnitType.Imperial, DorneVex_22.Enums.RevitUnitType.Metric);

            Vector3 insertionPoint = wallSurface.Evaluate(surfaceWidthPercentage);

            double cillHeight = (wallSurface.Height + wallSurface.Altitude) * 1000 - (top + model.Height);
            cillHeight = RevitConvert.ConvertToInternalUnits(cillHeight, DorneVex_22.Enums.RevitUnitType.Metric);
            var width = RevitConvert.ConvertToInternalUnits(model.Width, DorneVex_22.Enums.RevitUnitType.Metric);
            var height = RevitConvert.ConvertToInternalUnits(model.Height, DorneVex_22.Enums.RevitUnitType.Metric);

            var insertionPoint2 = new XYZ(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);

            var wall = wallSurface.Walls.FirstOrDefault();

            Element revitWall = null;
            Autodesk.Revit.DB.Level revitLevel = null;

            if (wall?.Element is FPWallElementModel revitWallElement)
            {
                revitWall = app.ActiveUIDocument.Document.GetElement(new ElementId(wall.Element.Id.ElementId));
                revitLevel = app.ActiveUIDocument.Document.GetElement(new ElementId(revitWallElement.Level.Id.ElementId)) as Autodesk.Revit.DB.Level;
            }

            model.InsertionPoint = insertionPoint2;
            model.Wall = revitWall;
            model.Level = revitLevel;
            model.CillHeight = cillHeight;
            model.Width = width;
            model.Height = height;
        }

        public static List<PanelSpecification> GetPanelSpecifications(Document document, Logger log)
        {
            if (VMErrors == null)
            {
                VMErrors = new List<InitialisationError>();
            }

            var panelSpecifications = document.GetFamilySymbols(BuiltInCategory.OST_CurtainWallPanels).Select(i => new PanelSpecification
            {
                Name = $"{i.FamilyName} {i.Name}",
                Family = i,
                UValue = RevitParameterUtils.Instance.GetAnalyticData_HeatTransferCoefficient(i),
                SolarTransmittance = RevitParameterUtils.Instance.GetAnalyticData_SolarHeatGainCoefficient(i),
                ThermalResistance = RevitParameterUtils.Instance.GetAnalyticData_ThermalResistance(i),
                DiffusedTransmittance = RevitParameterUtils.Instance.GetAnalyticData_VisualLightTransmittance(i)
            }).Where(s => s.HaveAnalyticalProperties).ToList();

            if (panelSpecifications.Count == 0)
            {
                log.Error("No panel family found with Analytical Parameters set. Setting error...");
                VMErrors.Add(new InitialisationError(InitialisationError.Type.NoAnalyticalProperties));
            }

            if (panelSpecifications.Count(i => i.IsGlazed) == 0)
            {
                log.Error("No glazed panel family found with Analytical Parameters set. Setting error...");
                VMErrors.Add(new InitialisationError(InitialisationError.Type.NoGlazedPanel));
            }

            if (panelSpecifications.Count(i => !i.IsGlazed) == 0)
            {
                log.Error("No solid panel family found with Analytical Parameters set. Setting error...");
                VMErrors.Add(new InitialisationError(InitialisationError.Type.NoSolidPanel));
            }

            return panelSpecifications;
        }
        public static List<MullionSpecification> GetMullionSpecifications(Document document, Logger log)
        {
            if (VMErrors == null)
            {
                VMErrors = new List<InitialisationError>();
            }

            var mullions = document.GetFamilySymbols(BuiltInCategory.OST_CurtainWallMullions).Select(i => new MullionSpecification
            {
                Name = $"{i.FamilyName} {i.Name}",
                TypeName = RevitParameterUtils.Instance.GetAnalyticData_AnalyticConstruction(i),
                RevitId = i.Id,
                Width = RevitParameterUtils.Instance.GetMullionRecWidthSideOne(i) + RevitParameterUtils.Instance.GetMullionRecWidthSideTwo(i)
            }).OrderBy(i => i.Name).ToList();

            if (mullions.Count == 0)
            {
                log.Error("No mullion specifications found. Setting error...");
                VMErrors.Add(new InitialisationError(InitialisationError.Type.NoMullions));
            }

            return mullions;
        }

        internal static double CalculateVerticalSkyAngle(NewRenvoLinWindowInstance creationModel, double altitude)
        {
            // e1 -> distance from the bottom of the opening on the exterior surface normal to the top of the building
            double e1 = 0;
            // e2 -> perpendicular from the result of e1 to the internal point
            double e2 = 0;
            // e3 -> perpendicular from the external surface to the internal reference point in the normal direction
            double e3 = 0;
            // e4 -> distance from the external surface to the internal reference point in the parallel direction
            double e4 = 0.01;

            // a1 -> the angle of the obstruction against the horizon in Radians between the sill height and the centre of the opening
            double middleOfOpeningFromSill = creationModel.Height / 2;
            double a1 = Math.Atan((e1 - creationModel.CillHeight + middleOfOpeningFromSill + altitude) / (e2 + e4));
            // a2 -> is the angle subtended by the unobstructed view in Radians
            double a2 = Math.Atan((e4 + e3) / middleOfOpeningFromSill);

            a1 = ToDegrees(a1) > 0 ? ToDegrees(a1) : 0;
            a2 = ToDegrees(a2) > 0 ? ToDegrees(a2) : 0;
            // The Vertical Sky angle is the part of the angle calculated that is not subtended by the obstruction
            return 90 - (a1 + a2);
        }
        private static double ToDegrees(double x)
        {
            return x * 180 / Math.PI;
        }
    }
}

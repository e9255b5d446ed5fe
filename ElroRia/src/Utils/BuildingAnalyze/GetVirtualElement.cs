/*
 * Turns analytical surfaces, openings and loose faces into element models for a 3D facade view,
 * giving each one its category, orientation, area, faces, display colour and energy-analysis
 * surface type. Wall, floor and roof elements come straight from their surfaces. Glazing and
 * spandrel elements take their geometry from an opening and their space and surface links from the
 * host wall surface. VirtualOpening builds such an opening from a mesh, and its result can then be
 * passed to VirtualGlazing or VirtualSurfaceElement. None of the methods keeps state between
 * calls, so they can be called in any order.
 */
using ElroRia.Model;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElroRia.Utils.BuildingAnalyze
{
    public class GetVirtualElement
    {
        /// <summary>
        /// Each getter builds a new brush on every read, and the methods read only its Color, so a
        /// subclass can change a colour by overriding the getter.
        /// </summary>
        protected virtual SolidColorBrush WallsColor { get { return new SolidColorBrush(new Color() { R= 230, G= 205, B= 205 }); } }
        protected virtual SolidColorBrush RoofsColor { get { return new SolidColorBrush(new Color() { R= 80, G= 80, B= 80 }); } }
        protected virtual SolidColorBrush FloorsColor { get { return new SolidColorBrush(new Color() { R= 120, G= 120, B= 120 }); } }
        protected virtual SolidColorBrush WindowsColor { get { return new SolidColorBrush(new Color() { R= 0, G= 178, B= 216 }); } }
        protected virtual SolidColorBrush SpandrelsColor { get { return new SolidColorBrush(new Color() { R= 240, G= 240, B= 255 }); } }
        #region Get Elements
        // WALL GEOMETRY
        public List<FaceObject> GetWallGeometry(FPWallSurfaceModel wallSurface)
        {
            // ToList gives a new list, so the list returned here is not the surface's own Faces
            // collection, but every face in it gets a new wall-coloured material.
            List<FaceObject> faces = wallSurface.Faces.ToList();
            faces.ForEach(i => i.Material = new DorneVex.Model.FPMaterialModel() { MaterialColor = WallsColor.Color });
            return faces;
        }

        // VIRTUAL WALL
        public FPWallElementModel VirtualWall(FPWallSurfaceModel wallSurface, Id id = null)
        {
            // Id falls back to the surface's Id when none is given, and the faces come from
            // GetWallGeometry. The wall is always marked exterior, room bounding and of basic
            // kind.
            return new FPWallElementModel()
            {
                Id = id ?? wallSurface.Id,
                CategoryId = (int)BuiltInCategoryEnum.OST_Walls,
                Orientation = wallSurface.Orientation,
                Area = wallSurface.Area,
                Faces = GetWallGeometry(wallSurface),
                Warnings = new List<WarningItemObjectBase>(),
                Function = DXElementFunctionEnum.Exterior,
                CategoryName = BuiltInCategoryEnum.OST_Walls.ToString(),
                IsRoomBounding = true,
                Children = new List<FPBuildingElementModel>(),
                AnalyticalSpaces = new List<FPAnalyticalSpaceModel>() { wallSurface.Space },
                AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>() { wallSurface },
                Properties = new FPAnalyticalProperties() { TypeId = (int)EnergyAnalysisSurfaceTypeEnum.Wall },
                Level = wallSurface.Level,
                Kind = WallKindEnum.Basic
            };
        }

        // VIRTUAL FLOOR
        public FPFloorElementModel VirtualFloor(FPFloorSurfaceModel floorSurface, Id id = null)
        {
            // Floor faces are recoloured the same way as walls, with the floor colour.
            List<FaceObject> faces = floorSurface.Faces.ToList();
            faces.ForEach(i => i.Material = new DorneVex.Model.FPMaterialModel() { MaterialColor = FloorsColor.Color });
            // The orientation is always Zenith whatever the surface holds. The function depends on
            // the level: ground-floor levels give Foundation and every other level gives
            // PartOfVerticalCore.
            return new FPFloorElementModel()
            {
                Id = id ?? floorSurface.Id,
                CategoryId = (int)BuiltInCategoryEnum.OST_Floors,
                Orientation = new DorneVex.Model.Orientation() { Number = DorneVex.Enums.OrientationEnum.Zenith },
                Area = floorSurface.Area,
                Faces = faces,
                Warnings = new List<WarningItemObjectBase>(),
                Function = floorSurface.Level.IsGroundFloorLevel ? DXElementFunctionEnum.Foundation : DXElementFunctionEnum.PartOfVerticalCore,
                CategoryName = BuiltInCategoryEnum.OST_Floors.ToString(),
                IsRoomBounding = true,
                Children = new List<FPBuildingElementModel>(),
                AnalyticalSpaces = new List<FPAnalyticalSpaceModel>() { floorSurface.Space },
                AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>() { floorSurface },
                Properties = new FPAnalyticalProperties() { TypeId = (int)EnergyAnalysisSurfaceTypeEnum.Floor },
                Level = floorSurface.Level
            };
        }

        // VIRTUAL ROOF
        public FPRoofElementModel VirtualRoof(FPRoofSurfaceModel roofSurface, Id id = null)
        {
            // Roof faces are recoloured with the roof colour before the element is built.
            List<FaceObject> faces = roofSurface.Faces.ToList();
            faces.ForEach(i => i.Material = new DorneVex.Model.FPMaterialModel() { MaterialColor = RoofsColor.Color });
            // As with floors, the orientation is fixed to Zenith rather than read from the
            // surface, and the function is always Exterior.
            return new FPRoofElementModel()
            {
                Id = id ?? roofSurface.Id,
                CategoryId = (int)BuiltInCategoryEnum.OST_Roofs,
                Orientation = new DorneVex.Model.Orientation() { Number = DorneVex.Enums.OrientationEnum.Zenith },
                Area = roofSurface.Area,
                Faces = faces,
                Warnings = new List<WarningItemObjectBase>(),
                Function = DXElementFunctionEnum.Exterior,
                CategoryName = BuiltInCategoryEnum.OST_Roofs.ToString(),
                IsRoomBounding = true,
                Children = new List<FPBuildingElementModel>(),
                AnalyticalSpaces = new List<FPAnalyticalSpaceModel>() { roofSurface.Space },
                AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>() { roofSurface },
                Properties = new FPAnalyticalProperties() { TypeId = (int)EnergyAnalysisSurfaceTypeEnum.Roof },
                Level = roofSurface.Level
            };
        }

        // VIRTUAL GLAZING
        public FPGlazingElementModel VirtualGlazing(FPWallSurfaceModel wallSurface, FPAnalyticalOpeningModel opening, FPAnalyticalProperties properties = null, Id id = null)
        {
            // Glazing faces get the window colour with an opacity of 70, so the element is drawn
            // see-through, unlike the solid wall, floor and roof materials.
            List<FaceObject> faces = opening.Faces.ToList();
            faces.ForEach(i => i.Material = new DorneVex.Model.FPMaterialModel() { MaterialColor = WindowsColor.Color, MaterialOpacity = 70 });
            // The element takes the value returned by GetDefaultGlass only when the caller passes
            // no properties; given properties are used as they are.
            if (properties == null)
            {
                properties = properties.GetDefaultGlass();
            }
            // Geometry, orientation, area and default Id come from the opening, while the space
            // and surface links come from the wall surface. Both arguments must therefore be
            // non-null.
            return new FPGlazingElementModel()
            {
                Id = id ?? opening.Id,
                CategoryId = (int)BuiltInCategoryEnum.OST_Windows,
                Orientation = opening.Orientation,
                Area = opening.Area,
                Faces = faces,
                Warnings = new List<WarningItemObjectBase>(),
                Function = DXElementFunctionEnum.Exterior,
                CategoryName = BuiltInCategoryEnum.OST_Windows.ToString(),
                IsRoomBounding = true,
                Children = new List<FPBuildingElementModel>(),
                AnalyticalSpaces = new List<FPAnalyticalSpaceModel>() { wallSurface.Space },
                AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>() { wallSurface },
                Properties = properties
            };
        }

        // VIRTUAL OPENING
        public FPAnalyticalOpeningModel VirtualOpening(FPWallSurfaceModel parentSurface, HelixToolkit.Wpf.SharpDX.MeshGeometry3D new_opening, Id id = null)
        {
            // The mesh is unrolled in index order, so each triangle adds its three corners. A quad
            // stored as 4 positions and 6 indices gives 6 points, and shared corners appear more
            // than once.
            List<Point3D> points = new List<Point3D>() { };
            for (int i = 0; i < new_opening.Indices.Count; i++)
            {
                var idx = new_opening.Indices[i];
                points.Add(new_opening.Positions[idx].ToPoint3D());
            }
            // All points go into a single face whose material has no colour set, unlike the
            // recoloured faces built by the other methods.
            var newFaces = new List<FaceObject>() { new FaceObject() { Points = points, Material = new DorneVex.Model.FPMaterialModel() } };
            // The area is computed from the new face instead of being copied, and the default Id
            // is the parent surface's. HostElement is null when the surface has no walls, because
            // of FirstOrDefault and the null-conditional access.
            return new FPAnalyticalOpeningModel()
            {
                Id = id ?? parentSurface.Id,
                CategoryId = (int)BuiltInCategoryEnum.OST_Windows,
                Orientation = parentSurface.Orientation,
                Area = newFaces.GetArea(),
                Faces = newFaces,
                Warnings = new List<WarningItemObjectBase>(),
                SurfaceId = parentSurface.Id,
                HostElement = parentSurface.Walls.FirstOrDefault()?.Element,
                Type = EnergyAnalysisOpeningTypeEnum.Window
            };
        }

        // VIRTUAL SURFACE ELEMENT
        public FPBuildingElementModel VirtualSurfaceElement(FPWallSurfaceModel wallSurface, FPAnalyticalOpeningModel opening, Id id = null)
        {
            // The opening's faces are recoloured with the spandrel colour, which turns the
            // opening's area into an opaque panel.
            List<FaceObject> faces = opening.Faces.ToList();
            faces.ForEach(i => i.Material = new DorneVex.Model.FPMaterialModel() { MaterialColor = SpandrelsColor.Color });
            // The default Id is the wall surface's, not the opening's, so several panels on one
            // wall share an Id unless the caller passes one. The element is filed as a generic
            // model with the MatchAll category name and the ShadingSurface analysis type.
            return new FPBuildingElementModel()
            {
                Id = id ?? wallSurface.Id,
                CategoryId = (int)BuiltInCategoryEnum.OST_GenericModel,
                Orientation = opening.Orientation,
                Area = opening.Area,
                Faces = faces,
                Warnings = new List<WarningItemObjectBase>(),
                Function = DXElementFunctionEnum.Exterior,
                CategoryName = BuiltInCategoryEnum.OST_MatchAll.ToString(),
                IsRoomBounding = true,
                Children = new List<FPBuildingElementModel>(),
                AnalyticalSpaces = new List<FPAnalyticalSpaceModel>() { wallSurface.Space },
                AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>() { wallSurface },
                Properties = new FPAnalyticalProperties() { TypeId = (int)EnergyAnalysisSurfaceTypeEnum.ShadingSurface }
            };
        }

        // VIRTUAL SHADING DEVICE
        public FPBuildingElementModel VirtualShadingDevice(List<FaceObject> faces, Id id = null)
        {
            // With no id given, both parts of the Id are -1. The device links to no space or
            // surface, is not room bounding, and its area is computed from the faces it was given,
            // which keep their own materials.
            FPBuildingElementModel device = new FPBuildingElementModel()
            {
                Id = id ?? new Id() { DocumentId = -1, ElementId = -1 },
                CategoryId = (int)BuiltInCategoryEnum.OST_MassShade,
                Orientation = new DorneVex.Model.Orientation() { Number = DorneVex.Enums.OrientationEnum.Zenith },
                Area = faces.GetArea(),
                Faces = faces,
                Warnings = new List<WarningItemObjectBase>(),
                Function = DXElementFunctionEnum.Exterior,
                CategoryName = BuiltInCategoryEnum.OST_MassShade.ToString(),
                IsRoomBounding = false,
                Children = new List<FPBuildingElementModel>(),
                AnalyticalSpaces = new List<FPAnalyticalSpaceModel>(),
                AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>(),
                Properties = new FPAnalyticalProperties() { TypeId = (int)EnergyAnalysisSurfaceTypeEnum.ShadingSurface }
            };
            return device;
        }
        #endregion
    }
}

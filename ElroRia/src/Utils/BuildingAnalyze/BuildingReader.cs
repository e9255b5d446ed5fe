/*
 * Rebuilds the working building model from the cached export. GetBuilding reads the ModelDX from
 * BuildingCacheManager, converts levels first, then spaces, building elements, analytical surfaces
 * and openings, and assigns every result to StaticBuildingData.Building. Levels feed space and
 * element conversion, and the converted spaces and elements are passed into surface conversion, so
 * the order of those calls matters. Building elements become a tree by pulling children out of a
 * shared pending list. Exterior wall surfaces may have their normal and orientation flipped when
 * the host API version is 2023.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneVex;
using DorneVex.Base;
using DorneVex.Enums;
using DorneVex.Extensions;
using DorneVex.Model;
using DorneVex.Model.CacheModels;
using DorneVex.Utils.CacheUtils;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Objects;

namespace ElroRia.Utils.BuildingAnalyze
{
    public class BuildingReader
    {
        /// <summary>
        /// Holds the cached model read by the latest GetBuilding call; only GetBuilding fills it.
        /// </summary>
        protected ModelDX _buildingDX;
        private readonly ElementFactory _elementFactory;

        public BuildingReader()
        {
            _elementFactory = new ElementFactory();
        }

        /// <summary>
        /// Overwrites every part of StaticBuildingData.Building from the cache in one pass.
        /// </summary>
        public virtual void GetBuilding()
        {
            _buildingDX = BuildingCacheManager.Instance.GetCache();
            // ToList copies the cached element list because GetBuildingElements removes items as
            // it goes, so the cached ModelDX keeps its full list.
            var remains = _buildingDX.BuildingElements.ToList();
            // Levels come first because space and element conversion look their level up in this
            // list.
            var levels = GetLevels(_buildingDX.Levels);
            var analyticalSpaces = GetAnalyticalSpaces(_buildingDX.AnalyticalSpaces, levels);
            var buildingElements = GetBuildingElements(levels, remains);

            StaticBuildingData.Building.DataSource = _buildingDX.DataSource;
            StaticBuildingData.Building.Project = GetProject(_buildingDX.Project);
            StaticBuildingData.Building.EnergyModelInfo = GetEnergyModelInfo(_buildingDX.EnergyModelInfo);
            StaticBuildingData.Building.BuildingElements = buildingElements;
            // Surfaces need the converted spaces for their Space link and the building elements
            // for the orientation fix, so this runs after both.
            StaticBuildingData.Building.AnalyticalSurfaces = GetAnalyticalSurfaces(_buildingDX.AnalyticalSurfaces, analyticalSpaces, buildingElements);
            StaticBuildingData.Building.AnalyticalOpenings = GetAnalyticalOpenings(_buildingDX.AnalyticalOpenings);
            StaticBuildingData.Building.AnalyticalSpaces = analyticalSpaces;
            StaticBuildingData.Building.Levels = levels;
        }

        /// <summary>
        /// Consumes dxElements. Each pass takes the first pending element, converts it with its
        /// whole child tree and removes it. DxElementToElement removes the children too, so only
        /// elements not already taken as a child become top-level entries. The loop ends when the
        /// list is empty, which leaves the caller's list empty.
        /// </summary>
        protected List<FPBuildingElementModel> GetBuildingElements(List<FPLevelModel> levels, List<DXBuildingElement> dxElements)
        {
            var buildingElements = new List<FPBuildingElementModel>();

            while (dxElements.Any())
            {
                var element = dxElements.First();
                var createdElement = DxElementToElement(element, levels, dxElements);
                if (createdElement != null)
                {
                    buildingElements.Add(createdElement);
                }

                // Removed after conversion; if it were left in, First would return it on every
                // pass and the loop would never end.
                dxElements.Remove(element);
            }

            return buildingElements;
        }

        /// <summary>
        /// Builds one surface per cached surface and links it to the first space whose ElementId
        /// equals SpaceId, leaving Space null when none matches.
        /// </summary>
        protected List<FPAnalyticalSurfaceModel> GetAnalyticalSurfaces(List<DXAnalyticalSurface> dxAnalyticalSurfaces, List<FPAnalyticalSpaceModel> spaces, List<FPBuildingElementModel> buildingElements)
        {
            var surfaces = new List<FPAnalyticalSurfaceModel>();

            foreach (var dxSurface in dxAnalyticalSurfaces)
            {
                // Faces stays a deferred query, so new FaceObject and FPMaterialModel instances
                // are made each time it is enumerated; analytical faces never carry the source
                // material.
                var faces = dxSurface.Faces.Select(i => new FaceObject
                {
                    Points = i.Vertices,
                    Material = new FPMaterialModel()
                });
                var space = spaces.FirstOrDefault(i => i.Id.ElementId == dxSurface.SpaceId);

                var surface = new FPAnalyticalSurfaceModel
                {
                    Id = dxSurface.Id,
                    CategoryId = dxSurface.CategoryId,
                    Type = dxSurface.Type,
                    Normal = dxSurface.Normal,
                    Orientation = dxSurface.Orientation,
                    Area = dxSurface.Area,
                    Faces = faces,
                    Space = space
                };

                surfaces.Add(surface);
            }

            // The orientation correction runs only when StaticInit.RevitApiVersion is 2023, and
            // only on surfaces for which IsExteriorWallSurface is true.
            if (StaticInit.RevitApiVersion == 2023)
            {
                // The settings decide whether Revit2023 checks against the converted surfaces or
                // the building elements; tolerance is -1 unless a positive tolerance is enabled.
                var orientationFixSettings = GetOrientationFixSettings(out var tolerance);
                var revit2023 = orientationFixSettings == OrientationFixEnum.AnalyticalSpace
                    ? new Revit2023(surfaces, tolerance)
                    : new Revit2023(buildingElements, tolerance);

                foreach (var surface in surfaces.Where(i => i.IsExteriorWallSurface()))
                {
                    // On an inverted surface, the normal is replaced by the one Revit2023 returns
                    // and the orientation is turned by 180 degrees, so the two stay consistent.
                    if (revit2023.IsOrientationInverted(surface, out var fixedNormal))
                    {
                        surface.Normal = fixedNormal;
                        surface.Orientation = InvertOrientation(surface.Orientation);
                    }
                }
            }

            return surfaces;
        }

        /// <summary>
        /// Adds 180 degrees and wraps back into range once. An AngleToNorth of 270 gives 450, then
        /// 90; an angle of 45 gives 225 with no wrap.
        /// </summary>
        private Orientation InvertOrientation(Orientation orientation)
        {
            var invertedAngle = orientation.AngleToNorth + 180;

            if (invertedAngle > 360)
            {
                invertedAngle -= 360;
            }

            return invertedAngle.ToOrientation();
        }

        /// <summary>
        /// Copies each opening as it is, except that a negative Area is stored as 0: -3.5 becomes
        /// 0, while 3.5 stays 3.5.
        /// </summary>
        protected List<FPAnalyticalOpeningModel> GetAnalyticalOpenings(List<DXAnalyticalOpening> openings)
        {
            var analyticalOpenings = new List<FPAnalyticalOpeningModel>();

            foreach (var dxAnalyticalOpening in openings)
            {
                var faces = dxAnalyticalOpening.Faces.Select(i => new FaceObject
                {
                    Points = i.Vertices,
                    Material = new FPMaterialModel()
                });

                var opening = new FPAnalyticalOpeningModel()
                {
                    Id = dxAnalyticalOpening.Id,
                    CategoryId = dxAnalyticalOpening.CategoryId,
                    SurfaceId = dxAnalyticalOpening.SurfaceId,
                    Faces = faces,
                    Area = dxAnalyticalOpening.Area < 0
                        ? 0
                        : dxAnalyticalOpening.Area,
                    Type = dxAnalyticalOpening.Type
                };

                analyticalOpenings.Add(opening);
            }

            return analyticalOpenings;
        }

        /// <summary>
        /// FriendlyName is built from the ElementId, so ElementId 512 gives "Space ID - 512". Faces
        /// are materialised with ToList here, unlike surfaces and openings.
        /// </summary>
        protected List<FPAnalyticalSpaceModel> GetAnalyticalSpaces(List<DXSpace> dxAnalyticalSpaces, List<FPLevelModel> levels)
        {
            var spaces = new List<FPAnalyticalSpaceModel>();

            foreach (var dxSpace in dxAnalyticalSpaces)
            {
                var space = new FPAnalyticalSpaceModel()
                {
                    Id = dxSpace.Id,
                    CategoryId = dxSpace.CategoryId,
                    SpaceName = dxSpace.SpaceName,
                    FriendlyName = $"Space ID - {dxSpace.Id.ElementId}",
                    Area = dxSpace.Area,
                    Height = dxSpace.Height,
                    Volume = dxSpace.Volume,
                    Faces = dxSpace.Faces.Select(i => new FaceObject()
                        {
                            Points = i.Vertices,
                            Material = new FPMaterialModel()
                        })
                        .ToList()
                };
                // Set after the initializer because GeometryHelper.GetLevel takes the finished
                // space object along with the converted levels.
                space.Level = GeometryHelper.GetLevel(space, levels);

                spaces.Add(space);
            }

            return spaces;
        }

        protected List<FPLevelModel> GetLevels(List<DXLevel> levels)
        {
            var models = new List<FPLevelModel>();
            foreach (var level in levels)
            {
                models.Add(new FPLevelModel
                {
                    Id = level.Id,
                    IsGroundFloorLevel = level.IsGroundFloorLevel,
                    LevelName = level.LevelName,
                    Offset = level.Offset
                });
            }

            return models;
        }

        /// <summary>
        /// Copies the project field by field; project must not be null, since its members are read
        /// directly.
        /// </summary>
        private FPProjectModel GetProject(DXProject project)
        {
            return new FPProjectModel
            {
                LanguageCode = project.LanguageCode,
                DocumentTitle = project.DocumentTitle,
                ProjectNumber = project.ProjectNumber,
                ProjectStatus = project.ProjectStatus,
                IssueDate = project.IssueDate,
                Author = project.Author,
                OrganizationName = project.OrganizationName,
                OrganizationDescription = project.OrganizationDescription,
                ClientName = project.ClientName,
                BuildingName = project.BuildingName,
                Address = project.Address,
                TrueNorthRotationAngle = project.TrueNorthRotationAngle,
                Latitude = project.Latitude,
                Longitude = project.Longitude,
                TimeZone = project.TimeZone
            };
        }

        private FPEnergyModelInfo GetEnergyModelInfo(DXEnergyModelInfo energyInfo)
        {
            return new FPEnergyModelInfo
            {
                EnergyModelId = energyInfo.EnergyModelId,
                EnergyModelName = energyInfo.EnergyModelName,
                ShadingDepth = energyInfo.ShadingDepth,
                ShadingHeight = energyInfo.ShadingHeight,
                PerimeterDepth = energyInfo.PerimeterDepth,
                PercentageGlazing = energyInfo.PercentageGlazing,
                EnergyModelWarnings = energyInfo.EnergyModelWarnings
            };
        }

        /// <summary>
        /// Converts one element and, recursively, its children. Each child is removed from the
        /// pending list before recursion, so GetBuildingElements never converts it again as a
        /// top-level element. Null children, children without an Id and a child with the parent's
        /// own UniqueId are skipped; skipping the last stops a self-reference from recursing
        /// forever. When the parent has no Id, no children are kept at all.
        /// </summary>
        private FPBuildingElementModel DxElementToElement(
            DXBuildingElement dxElement,
            List<FPLevelModel> levels,
            List<DXBuildingElement> dxElements)
        {
            if (dxElement == null) return null;

            var element = _elementFactory.CreateElement(dxElement, levels);

            var children = new List<FPBuildingElementModel>();
            if (dxElement.Children != null)
            {
                foreach (var i in dxElement.Children.Where(i => i != null && i.Id != null))
                {
                    if (dxElement.Id != null && i.Id.UniqueId != dxElement.Id.UniqueId)
                    {
                        dxElements.Remove(i);
                        children.Add(DxElementToElement(i, levels, dxElements));
                    }
                }
            }

            // Children is always a list, empty when no child qualifies.
            element.Children = children;

            return element;
        }

        /// <summary>
        /// Reads the orientation-fix mode and tolerance from the application settings cache.
        /// Without settings, the mode falls back to AnalyticalSpace with tolerance -1. With
        /// settings, tolerance is the configured value only when UseOrientationTolerance is on and
        /// the value is above 0: on with 5 gives 5, on with 0 gives -1.
        /// </summary>
        private OrientationFixEnum GetOrientationFixSettings(out int tolerance)
        {
            var settings = ApplicationSettingsCacheManager.Instance.GetCache();
            tolerance = -1;
            if (settings == null) return OrientationFixEnum.AnalyticalSpace;

            tolerance = settings.UseOrientationTolerance && settings.OrientationFixTolerance > 0
                ? settings.OrientationFixTolerance
                : -1;

            return settings.OrientationFixType;
        }
    }
}

/*
 * Rebuilds the building's analytical surfaces on a background thread and writes the merged results
 * back to StaticBuildingData.Building. Each raw surface is first given as host the first exterior
 * wall, floor or roof whose bounds fully contain it. The surfaces are then merged: wall surfaces
 * by space and orientation, floor and roof surfaces by host element, with ids drawn in that order
 * from the shared _surfaceCounter. Later passes read what earlier ones wrote, so they run in a
 * fixed order: wall areas, host links, orientations, contained elements, geometry, then facades.
 * Any exception is logged and reported to the callback as false.
 */
using DorneVex.Extensions;
using DorneVex.Interfaces;
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using BoundingBox = SharpDX.BoundingBox;
using Extensions = ElroRia.Utils.Extensions;
using RevitBuiltInCategoryEnum = ElroRia.Utils.Enums.BuiltInCategoryEnum;
using Point3D = System.Windows.Media.Media3D.Point3D;
using DorneVex.Enums;

namespace BriteVik.Utils.BuildingAnalyze
{
    public class BuildingExtractor : ElroRia.Utils.BuildingAnalyze.BuildingExtractor
    {
        #region lists

        /// <summary>
        /// Wrappers that pair each model with bounds built from _tolerance; all four lists are
        /// replaced at the start of each extraction and hold the working state that every pass
        /// reads and changes.
        /// </summary>
        private List<ElementBoundsObject> _analyticalSurfaces;
        /// <summary>
        /// Openings are matched to component surfaces by SurfaceId in GetAndPopulateOpenings; the
        /// opening models are changed in place there.
        /// </summary>
        private List<ElementBoundsObject> _analyticalOpenings;
        /// <summary>
        /// Looked up by element id when wall surfaces are grouped by space and when surfaces are
        /// linked to their spaces.
        /// </summary>
        private List<ElementBoundsObject> _analyticalSpaces;
        /// <summary>
        /// Every building element; exterior walls, floors and roofs act as hosts, and the whole
        /// list is written back to the building at the end of the run.
        /// </summary>
        private List<ElementBoundsObject> _buildingElements;
        #endregion

        /// <summary>
        /// Returns at once after starting a new thread, so the callback runs on that worker thread
        /// rather than on the caller's; it gets true only after every step has finished and the
        /// building has been rewritten.
        /// </summary>
        public override void ExtractBuildingAsync(Action<bool> callback)
        {            
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    // Resets the id counter so merged surfaces are numbered from 1 on each run:
                    // walls first, then floors, then roofs; with 3 wall groups and 2 floor hosts,
                    // walls get 1 to 3, floors 4 and 5, and roofs start at 6.
                    _surfaceCounter = 1;

                    _analyticalSurfaces = new List<ElementBoundsObject>();
                    // Rebuilt from the building's current lists, so a later run starts from
                    // whatever the previous run wrote back.
                    _buildingElements = StaticBuildingData.Building.BuildingElements.Select(i => new ElementBoundsObject(_tolerance) { Element = i }).ToList();
                    _analyticalOpenings = StaticBuildingData.Building.AnalyticalOpenings.Select(i => new ElementBoundsObject(_tolerance) { Element = i }).ToList();
                    _analyticalSpaces = StaticBuildingData.Building.AnalyticalSpaces.Select(i => new ElementBoundsObject(_tolerance) { Element = i }).ToList();

                    // The walls are ordered with contained walls before the walls that contain
                    // them, because GetHostsForSurfaces hands each surface to the first element in
                    // list order that contains it, so the inner wall wins.
                    var walls = OrderWalls(_buildingElements.Where(i => i.Element is FPWallBaseModel { Function: DXElementFunctionEnum.Exterior }));

                    var exteriorWallsSurfaces = StaticBuildingData.Building.AnalyticalSurfaces.Where(i => i.IsExteriorWallSurface()).ToList();

                    // Pairs each exterior wall surface with its containing wall, or leaves the
                    // host null when no wall contains it.
                    var wallAnalyticalsSurfaces = GetHostsForSurfaces(walls, exteriorWallsSurfaces);

                    // Wall surfaces go into the list first; floor and roof surfaces are appended
                    // after them, in the same order as their ids.
                    _analyticalSurfaces.AddRange(GetWallsAnalyticalSurfaces(wallAnalyticalsSurfaces).Select(i => new ElementBoundsObject(_tolerance) { Element = i }));

                    GetWallSurfacesName(_analyticalSurfaces.Select(i => i.Element).OfType<FPWallSurfaceModel>().ToList());

                    var floors = _buildingElements.Where(i => i.Element is FPFloorElementModel).ToList();
                    var surfaceFloors = StaticBuildingData.Building.AnalyticalSurfaces.Where(i => i.IsFloorSurface()).ToList();

                    var floorAnalyticalSurfaces = GetHostsForSurfaces(floors, surfaceFloors);

                    // Only floor surfaces that found a host element are kept;
                    // GetFloorAnalyticalSurfaces drops the rest.
                    _analyticalSurfaces.AddRange(GetFloorAnalyticalSurfaces(floorAnalyticalSurfaces).Select(i => new ElementBoundsObject(_tolerance) { Element = i }));


                    var roofs = _buildingElements.Where(i => i.Element is FPRoofElementModel).ToList();
                    var surfaceRoof = StaticBuildingData.Building.AnalyticalSurfaces.Where(i => i.IsRoofrSurface()).ToList();

                    var roofAnalyticalSurfaces = GetHostsForSurfaces(roofs, surfaceRoof);

                    _analyticalSurfaces.AddRange(GetRoofAnalyticalSurfaces(roofAnalyticalSurfaces).Select(i => new ElementBoundsObject(_tolerance) { Element = i }));

                    // Runs before the host links are built, so a wall whose area is 0 gets an area
                    // from its windows, doors and panels first.
                    GetWallAreas();

                    // Clears and refills the surface and space lists on elements and spaces; it
                    // must follow the creation of every merged surface.
                    LinkHostItems();

                    // Copies each wall surface's orientation, which already includes true north,
                    // to its host walls and to all of their descendants.
                    GetElementsOrientations();

                    GetElementsForSurfaces();

                    // Needs the merged wall surfaces together with their Faces and openings, which
                    // are set while grouping.
                    PopulateSurfaces();

                    // Only wall surfaces take part in the facade pass.
                    FindFacades(_analyticalSurfaces.Where(i => i.Element is FPWallSurfaceModel).ToList());

                    // The raw analytical surfaces read at the start are replaced by the merged
                    // ones; an element that fails the as cast becomes a null entry.
                    StaticBuildingData.Building.BuildingElements = _buildingElements.Select(i => i.Element as FPBuildingElementModel).ToList();
                    StaticBuildingData.Building.AnalyticalSurfaces = _analyticalSurfaces.Select(i => i.Element as FPAnalyticalSurfaceModel).ToList();
                    StaticBuildingData.Building.AnalyticalSpaces = _analyticalSpaces.Select(i => i.Element as FPAnalyticalSpaceModel).ToList();

                    callback?.Invoke(true);
                }
                catch (Exception ex)
                {
                    // On failure the building lists are not written back, so the building keeps
                    // its state from before the run.
                    _log.Error(ex);
                    callback?.Invoke(false);
                }
            });
            thread.Start();
        }

        #region Get Surfaces Orientations

        /// <summary>
        /// When a wall hosts surfaces of several orientations, the surface processed last sets the
        /// orientation of that wall and its children.
        /// </summary>
        private void GetElementsOrientations()
        {
            var walls = _analyticalSurfaces.Select(i => i.Element).OfType<FPWallSurfaceModel>();

            foreach (var wall in walls)
            {

                foreach (var bound in wall.Walls)
                {
                    bound.Element.Orientation = wall.Orientation;

                    var childrenElements = bound.Element.Children.GetAllElements();

                    foreach (var item in childrenElements)
                    {
                        item.Orientation = wall.Orientation;
                    }
                }
            }
        }

        #endregion

        #region get analytical openings' data


        /// <summary>
        /// Returns the first window or door whose bounds lie wholly inside the opening's bounds
        /// taken with _tolerance, or null when there is none.
        /// </summary>
        private FPBuildingElementModel GetHostForOpening(FPAnalyticalOpeningModel opening, List<FPBuildingElementModel> windowsAndDoors)
        {
            return windowsAndDoors.FirstOrDefault(i => opening.GetBounds(_tolerance).Contains(i.GetBounds()) == ContainmentType.Contains);
        }
        #endregion

        #region get surfaces hosts

        /// <summary>
        /// group all surfaces this surface contains and all host this surface contains
        /// </summary>
        private List<HostSurface> GetHostsForSurfaces(List<ElementBoundsObject> buildingElements, List<FPAnalyticalSurfaceModel> dxSurfaces)
        {
            // Every raw surface starts with a null host; its bounds are computed once here and
            // reused for each element tested.
            var analyticalSurfaces = new List<HostSurface>();

            foreach (var dxSurface in dxSurfaces)
            {
                analyticalSurfaces.Add(new HostSurface
                {
                    Surface = dxSurface,
                    SurfaceBounds = dxSurface.GetBounds()
                });
            }

            // Elements are tried in the given order, and only surfaces with no host yet are
            // considered, so a surface inside walls W1 and W2, ordered [W1, W2], gets W1. Surfaces
            // that no element contains keep a null host.
            foreach (var element in buildingElements)
            {
                analyticalSurfaces.Where(i => i.Host == null &&
                                            element.Bounds.Contains(i.SurfaceBounds) == ContainmentType.Contains)
                                             .ToList()
                                             .ForEach(i => i.Host = element.Element as FPBuildingElementModel);
            }

            return analyticalSurfaces;
        }

        #endregion

        #region Get Revit Surfaces function
        /// <summary>
        /// Builds one wall surface for each space and orientation; surfaces without a space are
        /// dropped.
        /// </summary>
        private List<FPWallSurfaceModel> GetWallsAnalyticalSurfaces(List<HostSurface> surfaces)
        {
            var wallAnalyticalSurfaces = new List<FPWallSurfaceModel>();

            // Sorting by surface id before grouping makes group.First() the lowest-id component,
            // so its document id, category, type, orientation and normal stand for the whole
            // group.
            foreach (var group in surfaces.Where(i => i.Surface.Space != null).OrderBy(i => i.Surface.Id.ElementId).GroupBy(i => new ValueTuple<int, OrientationEnum>(i.Surface.Space.Id.ElementId, i.Surface.Orientation.Number)))
            {
                // If no wrapper matches the space id, space is null and the merged surface gets a
                // null Level and Space.
                var space = _analyticalSpaces.FirstOrDefault(i => i.Element.Id.ElementId == group.First().Surface.Space.Id.ElementId);

                // One face per component surface, with the points of all its faces flattened into
                // a single list and a new blank material.
                var faces = group.Select(i =>
                 new FaceObject
                 {
                     Points = i.Surface.Faces.SelectMany(f => f.Points).ToList(),
                     Material = new FPMaterialModel()
                 }).ToList();

                // The merged area is the sum of its components, for example 12.5 + 7.5 = 20.
                var area = group.Sum(i => i.Surface.Area);

                // Only components that have a host contribute walls; each host appears once by
                // unique id, and its Coverage is the area of one component surface, not a sum over
                // the group.
                var walls = group.Where(i => i.Host != null).Select(i => new HostObject { Element = i.Host, Coverage = i.Surface.Area }).DistinctByItem(i => i.Element.Id.UniqueId).ToList();

                // The id comes from the run-wide counter, not from any source surface; the
                // orientation is the first component's orientation plus the project's true north
                // rotation angle.
                var wall = new FPWallSurfaceModel()
                {
                    Id = new Id
                    {
                        ElementId = _surfaceCounter,
                        DocumentId = group.First().Surface.Id.DocumentId
                    },
                    CategoryId = group.First().Surface.CategoryId,
                    Type = group.First().Surface.Type,
                    Area = area,
                    Orientation = group.First().Surface.Orientation + StaticBuildingData.Building.Project.TrueNorthRotationAngle,
                    Walls = walls,
                    AnalyticalOpenings = GetAndPopulateOpenings(group.Select(i => i.Surface).ToList()),
                    Faces = faces,
                    ComponentSurfacesIds = group.Select(i => i.Surface.Id.ElementId).ToList(),
                    Normal = group.First().Surface.Normal,
                    Level = (space?.Element as FPAnalyticalSpaceModel)?.Level,
                    Space = space?.Element as FPAnalyticalSpaceModel
                };

                // Opening faces are appended to the same face list after the openings are
                // gathered, and Faces is set again so that the surface carries the combined list.
                if (wall.AnalyticalOpenings != null && wall.AnalyticalOpenings.Any())
                {
                    foreach (var opening in wall.AnalyticalOpenings)
                    {
                        faces.AddRange(opening.Faces);
                    }
                }

                wall.Faces = faces;

                wallAnalyticalSurfaces.Add(wall);

                // Advances once per group, so each merged wall surface gets its own id.
                _surfaceCounter++;
            }
            return wallAnalyticalSurfaces;
        }

        /// <summary>
        /// Gathers the openings of each component surface by unique id and updates them in place:
        /// each takes the surface's unrotated orientation and, as host, the first window or door
        /// whose bounds fit wholly inside its bounds.
        /// </summary>
        private List<FPAnalyticalOpeningModel> GetAndPopulateOpenings(List<FPAnalyticalSurfaceModel> surfaces)
        {
            var openings = new List<FPAnalyticalOpeningModel>();

            // This query is deferred, so the descendant walk and the category filter run again
            // each time an opening searches it.
            var windowsAndDoors = StaticBuildingData.Building.BuildingElements.GetAllElements().Where(i => i.CategoryId is (int)RevitBuiltInCategoryEnum.OST_Windows or (int)RevitBuiltInCategoryEnum.OST_Doors);

            foreach (var surface in surfaces)
            {
                var openingsModel = _analyticalOpenings.Select(i => i.Element).OfType<FPAnalyticalOpeningModel>().Where(i => i.SurfaceId.UniqueId == surface.Id.UniqueId).ToList();

                openingsModel.ForEach(i =>
                 {
                     // The raw surface orientation is used here, without the true north angle that
                     // the merged wall surface adds.
                     i.Orientation = surface.Orientation;

                     var host = windowsAndDoors.FirstOrDefault(s => i.GetBounds(_tolerance).Contains(s.GetBounds()) == ContainmentType.Contains);

                     i.HostElement = host;

                     // A host whose area is 0 takes the opening's area, for example 0 becomes 2.4
                     // for an opening of 2.4; a nonzero host area is left as it is.
                     if (i.HostElement != null && i.HostElement.Area == 0)
                     {
                         i.HostElement.Area = i.Area;
                     }
                 });

                openings.AddRange(openingsModel);

            }
            return openings;
        }

        /// <summary>
        /// Builds one floor surface per host floor element; surfaces with no host are dropped.
        /// </summary>
        private List<FPFloorSurfaceModel> GetFloorAnalyticalSurfaces(List<HostSurface> surfaces)
        {
            var analyticalSurfaces = new List<FPFloorSurfaceModel>();

            foreach (var group in surfaces.Where(i => i.Host != null).GroupBy(i => i.Host.Id.UniqueId))
            {
                var faces = group.Select(i =>
                 new FaceObject
                 {
                     Points = i.Surface.Faces.SelectMany(f => f.Points).ToList(),
                     Material = new FPMaterialModel()
                 });

                var area = group.Sum(i => i.Surface.Area);

                // The level comes from the host floor; a host of another type, or one with no
                // level, gives a null level.
                var level = (group.FirstOrDefault()?.Host as FPFloorElementModel)?.Level;

                // A missing level counts as not ground floor, which also selects the plain floor
                // name below.
                var groundFloor = level?.IsGroundFloorLevel ?? false;

                var wall = new FPFloorSurfaceModel()
                {
                    Id = new Id
                    {
                        ElementId = _surfaceCounter,
                        DocumentId = group.First().Surface.Id.DocumentId
                    },
                    FriendlyName = groundFloor ? Resources.GroundFloorSurface : Resources.FloorSurface,
                    CategoryId = group.First().Surface.CategoryId,
                    Type = group.First().Surface.Type,
                    Area = area,
                    Floor = group.First().Host,
                    Faces = faces,
                    ComponentSurfacesIds = group.Select(i => i.Surface.Id.ElementId).ToList(),
                    Level = level,
                    IsGroundFloor = groundFloor
                };

                // The altitude is computed after the surface is built because GetAltitude reads
                // the finished surface.
                wall.Altitude = GeometryHelper.GetAltitude(wall);

                analyticalSurfaces.Add(wall);

                _surfaceCounter++;
            }
            return analyticalSurfaces;
        }

        /// <summary>
        /// Works like the floor grouping, one surface per host roof element, but with a fixed name
        /// and no ground-floor flag.
        /// </summary>
        private List<FPRoofSurfaceModel> GetRoofAnalyticalSurfaces(List<HostSurface> surfaces)
        {
            var analyticalSurfaces = new List<FPRoofSurfaceModel>();

            foreach (var group in surfaces.Where(i => i.Host != null).GroupBy(i => i.Host.Id.UniqueId))
            {
                var faces = group.Select(i =>
                 new FaceObject
                 {
                     Points = i.Surface.Faces.SelectMany(f => f.Points).ToList(),
                     Material = new FPMaterialModel()
                 });

                var area = group.Sum(i => i.Surface.Area);
                var level = (group.FirstOrDefault()?.Host as FPRoofElementModel)?.Level;

                var wall = new FPRoofSurfaceModel()
                {
                    Id = new Id
                    {
                        ElementId = _surfaceCounter,
                        DocumentId = group.First().Surface.Id.DocumentId
                    },
                    FriendlyName = Resources.RoofSurface,
                    CategoryId = group.First().Surface.CategoryId,
                    Type = group.First().Surface.Type,
                    Area = area,
                    Roof = group.First().Host,
                    Faces = faces,
                    ComponentSurfacesIds = group.Select(i => i.Surface.Id.ElementId).ToList(),
                    Level = level
                };

                wall.Altitude = GeometryHelper.GetAltitude(wall);

                analyticalSurfaces.Add(wall);

                _surfaceCounter++;
            }
            return analyticalSurfaces;
        }

        #endregion

        #region get LRC extra geometry

        /// <summary>
        /// Sets each wall surface's geometry values from a single helper that is loaded with that
        /// surface first, since its getters take no surface argument.
        /// </summary>
        private void PopulateSurfaces()
        {
            var gometryHelper = new GeometryHelper();
            foreach (var surface in _analyticalSurfaces.Where(i => i.Element is FPWallSurfaceModel))
            {
                if (surface.Element is not FPWallSurfaceModel wallSurface)
                    continue;

                gometryHelper.InitWallSurface(wallSurface);


                // The perimeter zone below is this depth times the width, for example 4.5 × 10 =
                // 45.
                var depth = gometryHelper.GetPerimeterDepth(StaticBuildingData.Building.EnergyModelInfo.PerimeterDepth);
                // Width and height are measured from OriginalBounds, not from the Bounds that is
                // used in the containment tests.
                var width = surface.OriginalBounds.GetElementWidth();

                // The angle is rounded to one decimal, for example 89.96 becomes 90.0; the
                // altitude below is rounded to three decimals.
                wallSurface.AngleToFloor = Math.Round(wallSurface.GetAngleToFloor(), 1);
                wallSurface.Height = surface.OriginalBounds.GetElementHeight();
                wallSurface.Width = width;
                wallSurface.CillHeight = gometryHelper.GetCillHeight();
                wallSurface.HeadHeight = gometryHelper.GetHeadHeight();
                wallSurface.PerimeterDepth = depth;
                wallSurface.PerimeterZone = depth * width;
                wallSurface.Altitude = Math.Round(gometryHelper.GetAltitude(), 3);
            }
        }

        #endregion

        #region Order hosts
        /// <summary>
        /// Orders the walls so that any wall lying inside another comes before it. For A containing
        /// B and B containing C, the recursion on [B, C] returns [C, B], which is inserted at the
        /// front, and A is appended, giving [C, B, A].
        /// </summary>
        private List<ElementBoundsObject> OrderWalls(IEnumerable<ElementBoundsObject> walls)
        {
            var tempList = new List<ElementBoundsObject>();
            // Materialises the input once, because it is scanned again for every wall.
            var wallsList = walls as ElementBoundsObject[] ?? walls.ToArray();

            foreach (var wall in wallsList)
            {
                // Containment compares this wall's Bounds against the other wall's OriginalBounds.
                var containedWalls = wallsList.Where(i =>
                                                       i.Element.Id.UniqueId != wall.Element.Id.UniqueId &&
                                                       wall.Bounds.Contains(i.OriginalBounds) == ContainmentType.Contains).ToList();

                if (containedWalls.Any())
                {
                    // Walls already placed are skipped, so they are not inserted a second time.
                    var containedWallsFiltered = containedWalls.Where(i => !tempList.Contains(i)).ToList();

                    tempList.InsertRange(0, OrderWalls(containedWallsFiltered));
                }

                if (!tempList.Contains(wall))
                {
                    tempList.Add(wall);
                }
            }
            // Removes any repeats by unique id, since a wall can be reached through more than one
            // container.
            return tempList.DistinctByItem(i => i.Element.Id.UniqueId).ToList();
        }
        #endregion

        #region group building elements to the correct analytical surfaces

        /// <summary>
        /// Rebuilds the two-way links between merged wall surfaces, their host elements and their
        /// spaces; the lists are reset first so a second run does not add to the old entries.
        /// </summary>
        private void LinkHostItems()
        {
            _buildingElements.Where(i => i.Element is FPBuildingElementModel).ToList().ForEach(i =>
            {
                (i.Element as FPBuildingElementModel).AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>();
            });

            _buildingElements.ForEach(i =>
            {
                (i.Element as FPBuildingElementModel).AnalyticalSpaces = new List<FPAnalyticalSpaceModel>();
            });


            // Each space's surface list is also reset before it is refilled from the wall
            // surfaces.
            _analyticalSpaces.ForEach(i =>
            {
                (i.Element as FPAnalyticalSpaceModel).AnalyticalSurfaces = new List<FPAnalyticalSurfaceModel>();
            });

            foreach (var surface in _analyticalSurfaces.Where(i => i.Element is FPWallSurfaceModel))
            {
                foreach (var host in ((FPWallSurfaceModel)surface.Element).Walls)
                {
                    // Hosts are matched to the working element list by unique id; a host that is
                    // not found there, or is not a building element, gets no link.
                    if (_buildingElements.FirstOrDefault(i => i.Element.Id.UniqueId == host.Element.Id.UniqueId)?.Element is not FPBuildingElementModel fpBuildingElement)
                        continue;

                    fpBuildingElement.AnalyticalSurfaces.Add(surface.Element as FPWallSurfaceModel);

                    var analyticalSpace = (surface.Element as FPWallSurfaceModel)?.Space;

                    // The space is added once for each linking surface, so an element's
                    // AnalyticalSpaces may hold the same space more than once.
                    if (analyticalSpace != null)
                        fpBuildingElement.AnalyticalSpaces.Add(analyticalSpace);
                }

                // glass is the space wrapper whose element id equals the surface's space id;
                // surfaces without a space, or with no matching wrapper, are not linked to a
                // space.
                var glass = _analyticalSpaces.FirstOrDefault(i => i.Element.Id.ElementId == (surface.Element as FPWallSurfaceModel)?.Space?.Id.ElementId);

                if (glass == null)
                    continue;

                if (glass.Element is not FPAnalyticalSpaceModel fpAnalyticalSpace)
                    continue;

                fpAnalyticalSpace.AnalyticalSurfaces.Add(surface.Element as FPWallSurfaceModel);
            }

            // Surface ids come from _surfaceCounter, so deduplicating by ElementId keeps each
            // merged surface once per element.
            foreach (var element in _buildingElements.Where(i => (i.Element as FPBuildingElementModel) is { AnalyticalSurfaces: not null } &&
                                                                 (i.Element as FPBuildingElementModel).AnalyticalSurfaces.Any()))
            {
                if (element.Element is not FPBuildingElementModel fpBuildingElement)
                    continue;

                fpBuildingElement.AnalyticalSurfaces = fpBuildingElement.AnalyticalSurfaces.DistinctByItem(i => i.Id.ElementId).ToList();
            }

            foreach (var element in _analyticalSpaces.Where(i => (i.Element as FPAnalyticalSpaceModel) is { AnalyticalSurfaces: not null } &&
                                                                 (i.Element as FPAnalyticalSpaceModel).AnalyticalSurfaces.Any()))
            {
                if (element.Element is not FPAnalyticalSpaceModel fpAnalyticalSpace)
                    continue;

                fpAnalyticalSpace.AnalyticalSurfaces = fpAnalyticalSpace.AnalyticalSurfaces.DistinctByItem(i => i.Id.ElementId).ToList();
            }
        }

        #endregion

        #region group surfaces to ther hosts
        /// <summary>
        /// For each wall surface that has hosts, gathers the non-wall elements reached from those
        /// hosts and keeps the ones whose bounds lie wholly inside the surface's bounds.
        /// </summary>
        private void GetElementsForSurfaces()
        {
            foreach (var item in _analyticalSurfaces.Where(i => i.Element is FPWallSurfaceModel))
            {
                var surfaceHosts = (item.Element as FPWallSurfaceModel)?.Walls;

                // Surfaces with no hosts are skipped and keep their previous SurfaceElements.
                if (surfaceHosts == null || !surfaceHosts.Any())
                    continue;

                var contentsItems = new List<FPBuildingElementModel>();

                foreach (var host in surfaceHosts)
                {
                    // The element list is rebuilt for each host; walls are excluded, so nested
                    // walls never count as surface contents.
                    var childElements = _buildingElements.Select(i => i.Element).OfType<FPBuildingElementModel>().ToList()
                        .GetAllElements(host.Element)
                        .OfType<FPBuildingElementModel>()
                        .Where(i => i.CategoryId != (int)RevitBuiltInCategoryEnum.OST_Walls)
                        .ToList();

                    contentsItems.AddRange(childElements);
                }

                // The test uses the wrapper's Bounds, which is built with _tolerance.
                var contents = contentsItems.Where(i => item.Bounds.Contains(i.GetBounds()) == ContainmentType.Contains).ToList();

                (item.Element as FPWallSurfaceModel).SurfaceElements = contents;
            }
        }

        #endregion

        #region Update the wall area
        /// <summary>
        /// Fills in the area of walls whose area is 0 from their child openings; walls that already
        /// have an area are left as they are.
        /// </summary>
        private void GetWallAreas()
        {
            var walls = _buildingElements.Select(i => i.Element).OfType<FPWallBaseModel>();

            foreach (var wall in walls)
            {
                if (wall.Area != 0)
                    continue;

                // Only basic walls and curtain systems are filled; other wall kinds with area 0
                // stay at 0.
                if ((wall is FPWallElementModel { Kind: WallKindEnum.Basic }) || wall is FPCurtainSystemElementModel)
                {
                    var windowsAndDoors = wall.Children.GetAllElements().Where(i => i.CategoryId is (int)RevitBuiltInCategoryEnum.OST_CurtainWallPanels
                                                        or (int)RevitBuiltInCategoryEnum.OST_Windows
                                                        or (int)RevitBuiltInCategoryEnum.OST_Doors).ToList();

                    // For example, two windows of 1.5 and a door of 2.0 give a wall area of 5.0;
                    // with no such children the area stays 0.
                    wall.Area = windowsAndDoors.Sum(i => i.Area);
                }
            }
        }

        #endregion
    }
}

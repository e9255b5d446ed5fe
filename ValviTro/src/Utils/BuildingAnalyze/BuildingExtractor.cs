/*
 * Rebuilds the building's analytical model by merging raw analytical surfaces into wall, floor and
 * roof surfaces and attaching host elements to them. Wall surfaces come first: raw walls of one
 * space and orientation are clustered by touching bounds, then spaces and openings are derived
 * from those clusters, and the walls are filled in with geometry and contained elements. Floors
 * and roofs are merged per level, and only then are the building's surface, space and opening
 * lists replaced, because every create step reads the raw lists. For IFC and SketchUp sources,
 * hosts are virtual elements that are appended to the building with fresh ids; for other sources
 * they are found by bounding-box containment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using DorneVex.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using DorneVex.Extensions;
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Utils;
using static ElroRia.Utils.Extensions;
using SharpDX;
using OrientationEnum = DorneVex.Enums.OrientationEnum;

namespace ValviTro.Utils.BuildingAnalyze
{

    public class BuildingExtractor : ElroRia.Utils.BuildingAnalyze.BuildingExtractor
    {
        /// <summary>
        /// Builds the virtual walls, floors, roofs, glazing and surface elements used as hosts when
        /// the data source is IFC or SketchUp.
        /// </summary>
        private GetVirtualElement _getVirtualElement;
      
        private List<FPWallSurfaceModel> _wallSurfaces;
        /// <summary>
        /// Holds one bounds wrapper per merged wall surface, built with _tolerance;
        /// PopulateWallSurfaces reads each surface and its OriginalBounds through these wrappers.
        /// </summary>
        private List<ElementBoundsObject> _wallSurfacesBounds;


        private List<FPFloorSurfaceModel> _floorSurfaces;


        private List<FPRoofSurfaceModel> _roofSurfaces;


        private List<FPAnalyticalSpaceModel> _spaces;

        /// <summary>
        /// Starts empty and is replaced by the list that CreateAnalyticalOpenings returns during
        /// extraction.
        /// </summary>
        private List<FPAnalyticalOpeningModel> _openings;

        public BuildingExtractor()
        {
            _getVirtualElement = new GetVirtualElement();
            _openings = new List<FPAnalyticalOpeningModel>();
        }

        /// <summary>
        /// The steps run within this call, and the callback receives true at the end, or false
        /// after an exception has been logged. The order matters: spaces and openings are derived
        /// from the merged walls, PopulateWallSurfaces needs opening hosts, and PopulateWalls needs
        /// the surface elements.
        /// </summary>
        public override void ExtractBuildingAsync(Action<bool> callback)
        {
            try
            {
                // One counter numbers the wall, floor and roof surfaces in turn, so with 4 merged
                // walls and 2 floor levels the walls get ids 1 to 4 and the floors 5 and 6.
                _surfaceCounter = 0;

                _wallSurfaces = CreateFpWallSurfaces();

                _wallSurfacesBounds = _wallSurfaces.Select(i =>
                    new ElementBoundsObject(_tolerance) { Element = i }).ToList();

                _spaces = CreateAnalyticalSpaces();
                _openings = CreateAnalyticalOpenings();

                PopulateWallSurfaces();
                PopulateWalls();


                GetWallSurfacesName(_wallSurfaces.OfType<FPWallSurfaceModel>().ToList());
                FindFacades(_wallSurfacesBounds.Where(i => i.Element is FPWallSurfaceModel).ToList());
                // Floors and roofs must be built before the building's surface list is replaced
                // below, because both still filter the raw analytical surfaces.
                _floorSurfaces = CreateFpFloorSurfaces();

                _roofSurfaces = CreateFpRoofSurfaces().ToList();

                // The merged walls, floors and roofs replace the raw surfaces; Union drops any
                // items that the default comparer finds equal.
                StaticBuildingData.Building.AnalyticalSurfaces = _wallSurfaces.OfType<FPAnalyticalSurfaceModel>()
                    .Union(_floorSurfaces.OfType<FPAnalyticalSurfaceModel>().Union(_roofSurfaces)).ToList();
                StaticBuildingData.Building.AnalyticalSpaces = _spaces;
                StaticBuildingData.Building.AnalyticalOpenings = _openings;
                if (StaticBuildingData.Building.DataSource == DataSourceEnum.IFC ||
                    StaticBuildingData.Building.DataSource == DataSourceEnum.GoogleSketchUp)
                {
                    // For these sources the virtual hosts exist only in memory, so they are added
                    // to the building's element list here.
                    var result = StaticBuildingData.Building.BuildingElements.Union(GenerateVirtualBuildingElements());
                    StaticBuildingData.Building.BuildingElements = result.ToList();
                }

                callback?.Invoke(true);
            }
            catch (Exception e)
            {
                _log.Error(e);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Collects the host element of every wall, floor and roof surface, gives each one a new
        /// id, and keeps one element per UniqueId.
        /// </summary>
        private List<FPBuildingElementModel> GenerateVirtualBuildingElements()
        {
            List<FPBuildingElementModel> virtualElements = new List<FPBuildingElementModel>();

            virtualElements.AddRange(_wallSurfaces.SelectMany(i => i.Walls).Select(w => w.Element));
            virtualElements.AddRange(_floorSurfaces.Select(i => i.Floor));
            virtualElements.AddRange(_roofSurfaces.Select(i => i.Roof));

            // Ids are assigned before the distinct step, so the UniqueId comparison runs on the
            // newly generated ids.
            GenerateIds(virtualElements);

            return virtualElements.DistinctByItem(i => i.Id.UniqueId).ToList();
        }


        /// <summary>
        /// Merges raw wall surfaces into wall surfaces. Only walls that have a space are used,
        /// grouped by space element id and orientation number, and each group is split into
        /// clusters of touching surfaces. Example: A, B and C share a space and orientation, A
        /// intersects C, and B touches only C. The cluster starts at A, picks up C, and then the
        /// grown cluster {A, C} reaches B, giving one surface whose area is A+B+C.
        /// </summary>
        private List<FPWallSurfaceModel> CreateFpWallSurfaces()
        {
            List<FPWallSurfaceModel> wallSurfaces = new List<FPWallSurfaceModel>();

            var analyticalSurfaces = StaticBuildingData.Building.AnalyticalSurfaces
                .Where(i => i.Type == AnalyticalSurfaceTypeEnum.Wall)
                .Where(i => i.Space != null).ToList();

            List<List<FPAnalyticalSurfaceModel>> groupedSurfaces = new List<List<FPAnalyticalSurfaceModel>>();

            // Ordering by element id first makes the lowest-id surface the seed of each cluster.
            foreach (var surfaces in analyticalSurfaces.OrderBy(i=>i.Id.ElementId).GroupBy(i=>new
                     { id = i.Space.Id.ElementId, orientation = i.Orientation.Number }))
            {
                if (!surfaces.Any())
                {
                    continue;
                }

                // A single surface in a group becomes its own cluster without any bounds test.
                if (surfaces.Count() == 1)
                {
                    groupedSurfaces.Add(new List<FPAnalyticalSurfaceModel>() { surfaces.First() });
                    continue;
                }

                var searchSurfaces = surfaces.ToList();

                // Each pass seeds a new cluster from the remaining surfaces and keeps adding pairs
                // until FindPair finds none, so every surface ends up in exactly one cluster.
                while (searchSurfaces.Any())
                {
                    var baseSurface = searchSurfaces.First();
                    var touchingSurfaces = new List<FPAnalyticalSurfaceModel>() { baseSurface };
                    searchSurfaces.Remove(baseSurface);

                    while (FindPair(touchingSurfaces, searchSurfaces, out FPAnalyticalSurfaceModel pair))
                    {
                        // The match is removed by ElementId, which ensures the loop moves on and
                        // never returns the same surface twice.
                        searchSurfaces.Remove(searchSurfaces.First(i=> i.Id.ElementId == pair.Id.ElementId));
                        touchingSurfaces.Add(pair);
                    }

                    groupedSurfaces.Add(touchingSurfaces);
                }
            }

            // Each cluster becomes one wall surface. Most fields come from its first member; the
            // area is the sum of all members, and there is one face per member holding all of that
            // member's points.
            foreach (var surfaces in groupedSurfaces)
            {
                _surfaceCounter++;
                var faces = surfaces.Select(i => new FaceObject
                {
                    Points = i.Faces.SelectMany(f => f.Points).ToList(),
                    Material = new FPMaterialModel()
                });
                var area = surfaces.Sum(i => i.Area);
                FPWallSurfaceModel surface = new FPWallSurfaceModel
                {
                    Id = new Id { ElementId = _surfaceCounter, DocumentId = surfaces.First().Id.DocumentId },
                    CategoryId = surfaces.First().CategoryId,
                    Type = surfaces.First().Type,
                    Area = area,
                    Orientation = surfaces.First().Orientation + StaticBuildingData.Building.Project.TrueNorthRotationAngle,
                    Faces = faces,
                    ComponentSurfacesIds = surfaces.Select(i => i.Id.ElementId).ToList(),
                    AnalyticalOpenings = surfaces.SelectMany(i => StaticBuildingData.Building.AnalyticalOpenings.Where(o => o.SurfaceId.ElementId == i.Id.ElementId)).ToList(),
                    Normal = surfaces.First().Normal,
                    Space = surfaces.First().Space,
                    Level = surfaces.First().Space?.Level ?? new FPLevelModel()
                };

                // Every merged wall gets exactly one host at full coverage; outside IFC and
                // SketchUp the host is null when no exterior wall contains the surface.
                surface.Walls = new List<HostObject>
                {
                    new HostObject
                    {
                        Coverage = 100,
                        Element = GetWallSurfaceHost(surface)
                    }
                };

                wallSurfaces.Add(surface);
            }

            return wallSurfaces.Where(i => i.Space != null).ToList();
        }

        /// <summary>
        /// Returns the first candidate whose bounds intersect the bounds GetBounds(3) gives for the
        /// whole cluster list. Only ContainmentType.Intersects counts: a candidate whose bounds
        /// contain the cluster's yields Contains and is not paired in this search.
        /// </summary>
        private bool FindPair(List<FPAnalyticalSurfaceModel> touching_surfaces, List<FPAnalyticalSurfaceModel> groupped_surfaces, 
            out FPAnalyticalSurfaceModel pairSurface)
        {
            pairSurface = groupped_surfaces.FirstOrDefault(i => 
                i.GetBounds().Contains(touching_surfaces.GetBounds(3)) == ContainmentType.Intersects);

            return pairSurface != null;
        }

        /// <summary>
        /// Groups the merged walls by their space object, so spaces with no wall surface are left
        /// out of the result. Surface and wall lists are filled in only when they are null, while
        /// orientation and warnings are reset every time.
        /// </summary>
        private List<FPAnalyticalSpaceModel> CreateAnalyticalSpaces()
        {
            var groups = _wallSurfaces.GroupBy(i => i.Space).ToList();

            foreach (var group in groups)
            {
                if (group.Key.AnalyticalSurfaces == null)
                {
                    group.Key.AnalyticalSurfaces = group.OfType<FPAnalyticalSurfaceModel>().ToList();
                }
                group.Key.Orientation = new Orientation { Number = OrientationEnum.Undecided };
                if (group.Key.Walls == null)
                {
                    group.Key.Walls = group.OfType<FPWallSurfaceModel>().SelectMany(i => i.Walls).Select(w => w.Element).ToList();
                }

                group.Key.Warnings = new List<WarningItemObjectBase>();
            }

            return groups.Select(i => i.Key).ToList();
        }

        /// <summary>
        /// Collects the non-null openings of every merged wall and updates each one in place: it
        /// sets the fixed category id, takes the wall's north-corrected orientation, clears
        /// warnings, and assigns a host.
        /// </summary>
        private List<FPAnalyticalOpeningModel> CreateAnalyticalOpenings()
        {
            List<FPAnalyticalOpeningModel> openings = new List<FPAnalyticalOpeningModel>();

            foreach (var wallSurface in _wallSurfaces)
            {
                foreach (var opening in wallSurface.AnalyticalOpenings.Where(i=>i != null))
                {
                    opening.CategoryId = -2003417;
                    opening.Orientation = wallSurface.Orientation;
                    opening.Warnings = new List<WarningItemObjectBase>();
                    // GetSurfaceElements later reads this host for IFC and SketchUp sources, so
                    // this step must run before PopulateWallSurfaces.
                    opening.HostElement = GetHostForOpening(opening, wallSurface);  
                    openings.Add(opening);
                }
            }

            return openings;
        }


        /// <summary>
        /// Merges every ground, floor and interior floor surface on the same level into one floor
        /// surface. Example: three raw surfaces on level 10 and two on level 11 give two floor
        /// surfaces with summed areas. Surfaces with no matching level are dropped.
        /// </summary>
        private List<FPFloorSurfaceModel> CreateFpFloorSurfaces()
        {
            var analyticalSurfaces = StaticBuildingData.Building.AnalyticalSurfaces
                .Where(i => i.Type == AnalyticalSurfaceTypeEnum.GroundFloor
                            || i.Type == AnalyticalSurfaceTypeEnum.Floor || i.Type == AnalyticalSurfaceTypeEnum.InteriorFloor).ToList();

            var elementsBounds = StaticBuildingData.Building.BuildingElements.OfType<FPFloorElementModel>()
                .Select(i => new ElementBoundsObject(_tolerance) { Element = i })
                .ToList();

            List<FPFloorSurfaceModel> floorSurfaces = new List<FPFloorSurfaceModel>();

            foreach (var surface in analyticalSurfaces)
            {
                // Altitude and level are written onto the raw surfaces themselves, because
                // grouping uses the level they get here.
                surface.Altitude = GeometryHelper.GetAltitude(surface);
                surface.Level = GeometryHelper.GetLevel(surface, StaticBuildingData.Building.Levels);
            }

            foreach (var surfaces in analyticalSurfaces.Where(i => i.Level != null).GroupBy(i => i.Level.Id.ElementId))
            {
                _surfaceCounter++;

                var faces = surfaces.Select(i => new FaceObject
                {
                    Points = i.Faces.SelectMany(f => f.Points).ToList(),
                    Material = new FPMaterialModel()
                });
                var area = surfaces.Sum(i => i.Area);
                // The first member's level decides both the ground-floor flag and the display name
                // for the whole group.
                var isGroundFloor = surfaces.First().Level.IsGroundFloorLevel;

                FPFloorSurfaceModel surface = new FPFloorSurfaceModel
                {
                    Id = new Id { ElementId = _surfaceCounter, DocumentId = surfaces.First().Id.DocumentId },
                    Orientation = new Orientation{ Number = OrientationEnum.Undecided},
                    FriendlyName = isGroundFloor ? ElroRia.Properties.Resources.GroundFloorSurface : ElroRia.Properties.Resources.FloorSurface,
                    CategoryId = surfaces.First().CategoryId,
                    Type = surfaces.First().Type,
                    Area = area,
                    Faces = faces,
                    ComponentSurfacesIds = surfaces.Select(i => i.Id.ElementId).ToList(),
                    Level = surfaces.First().Level,
                    Space = new FPAnalyticalSpaceModel{Id = new Id{ElementId = -1}},
                    Warnings = new List<WarningItemObjectBase>(),
                    IsGroundFloor = isGroundFloor
                    
                };

                surface.Floor = GetFloorSurfaceHost(surface);
                floorSurfaces.Add(surface);
            }

            return floorSurfaces;
        }

        /// <summary>
        /// Works like the floor merge, but for roof surfaces: one roof surface per level, with
        /// summed area, a placeholder space with id -1, and an undecided orientation.
        /// </summary>
        private List<FPRoofSurfaceModel> CreateFpRoofSurfaces()
        {
            var analyticalSurfaces = StaticBuildingData.Building.AnalyticalSurfaces
                .Where(i => i.Type == AnalyticalSurfaceTypeEnum.Roof).ToList();

            var elementsBounds = StaticBuildingData.Building.BuildingElements.OfType<FPRoofElementModel>()
                .Select(i => new ElementBoundsObject(_tolerance) { Element = i })
                .ToList();

            List<FPRoofSurfaceModel> roofSurfaces = new List<FPRoofSurfaceModel>();

            foreach (var surface in analyticalSurfaces)
            {
                surface.Altitude = GeometryHelper.GetAltitude(surface);
                surface.Level = GeometryHelper.GetLevel(surface, StaticBuildingData.Building.Levels);
            }

            foreach (var surfaces in analyticalSurfaces.Where(i => i.Level != null).GroupBy(i => i.Level.Id.ElementId))
            {
                _surfaceCounter++;

                var faces = surfaces.Select(i => new FaceObject
                {
                    Points = i.Faces.SelectMany(f => f.Points).ToList(),
                    Material = new FPMaterialModel()
                });
                var area = surfaces.Sum(i => i.Area);

                FPRoofSurfaceModel surface = new FPRoofSurfaceModel
                {
                    Id = new Id { ElementId = _surfaceCounter, DocumentId = surfaces.First().Id.DocumentId },
                    Orientation = new Orientation { Number = OrientationEnum.Undecided },
                    FriendlyName = ElroRia.Properties.Resources.RoofSurface,
                    CategoryId = surfaces.First().CategoryId,
                    Type = surfaces.First().Type,
                    Area = area,
                    Faces = faces,
                    ComponentSurfacesIds = surfaces.Select(i => i.Id.ElementId).ToList(),
                    Level = surfaces.First().Level,
                    Space = new FPAnalyticalSpaceModel { Id = new Id { ElementId = -1 } },
                    Warnings = new List<WarningItemObjectBase>(),

                };

                surface.Roof = GetRoofSurfaceHost(surface);
                roofSurfaces.Add(surface);
            }

            return roofSurfaces;
        }



        /// <summary>
        /// Fills in each merged wall's geometry. InitWallSurface must run first, because
        /// GetAltitude, GetCillHeight and GetHeadHeight take no arguments and read the surface
        /// loaded by that call. Height and width come from the wrapper's original bounds, and the
        /// angle to the floor is rounded to one decimal, so 89.96 becomes 90.0.
        /// </summary>
        public void PopulateWallSurfaces()
        {
            GeometryHelper geometry = new GeometryHelper();

            foreach (var wallSurfaceBounds in _wallSurfacesBounds)
            {
                var surface = wallSurfaceBounds.Element as FPWallSurfaceModel;
                geometry.InitWallSurface(surface);
                
                surface.SurfaceElements = GetSurfaceElements(surface);
                // This replaces any fallback level set during merging; it is null when the space
                // has no level.
                surface.Level = surface.Space.Level;
                surface.Altitude = geometry.GetAltitude();
                surface.AngleToFloor = Math.Round(surface.GetAngleToFloor(), 1);
                surface.Height = wallSurfaceBounds.OriginalBounds.GetElementHeight();
                surface.Width = wallSurfaceBounds.OriginalBounds.GetElementWidth();
                surface.CillHeight = geometry.GetCillHeight();
                surface.HeadHeight = geometry.GetHeadHeight();
                surface.Warnings = new List<WarningItemObjectBase>();


            }
        }


        /// <summary>
        /// Appends each surface's elements to the children of its host wall, so a wall that hosts
        /// several surfaces collects all of them. Children is added to rather than replaced, so
        /// each call adds the elements again.
        /// </summary>
        private void PopulateWalls()
        {

            foreach (var wallSurface in _wallSurfaces)
            {
                // OfType skips hosts that are not wall elements, including null hosts.
                foreach (var wall in wallSurface.Walls.Select(i => i.Element).OfType<FPWallElementModel>())
                {
                    if (wall.Children == null)
                    {
                        wall.Children = new List<FPBuildingElementModel>();
                    }

                    wall.Children.AddRange(wallSurface.SurfaceElements);
                }
            }
        }

        /// <summary>
        /// For IFC and SketchUp a virtual wall is built; for other sources the first exterior wall
        /// whose GetBounds(2) fully contains the surface's bounds is returned, or null when none
        /// does.
        /// </summary>
        private FPBuildingElementModel GetWallSurfaceHost(FPWallSurfaceModel wallSurface)
        {
            if (StaticBuildingData.Building.DataSource == DataSourceEnum.IFC ||
                StaticBuildingData.Building.DataSource == DataSourceEnum.GoogleSketchUp)
            {
                return _getVirtualElement.VirtualWall(wallSurface);
            }

            var surfaceBounds = wallSurface.GetBounds();

            return StaticBuildingData.Building.BuildingElements.OfType<FPWallElementModel>()
                .Where(i => i.Function == DXElementFunctionEnum.Exterior)
                .FirstOrDefault(i => i.GetBounds(2).Contains(surfaceBounds) == ContainmentType.Contains);
        }

        /// <summary>
        /// Same rule as the wall host lookup, but any floor element can match, with no exterior
        /// filter.
        /// </summary>
        private FPBuildingElementModel GetFloorSurfaceHost(FPFloorSurfaceModel floorSurface)
        {
            if (StaticBuildingData.Building.DataSource == DataSourceEnum.IFC ||
                StaticBuildingData.Building.DataSource == DataSourceEnum.GoogleSketchUp)
            {
                return _getVirtualElement.VirtualFloor(floorSurface);
            }

            var surfaceBounds = floorSurface.GetBounds();

            return StaticBuildingData.Building.BuildingElements.OfType<FPFloorElementModel>()
                .FirstOrDefault(i => i.GetBounds(2).Contains(surfaceBounds) == ContainmentType.Contains);
        }

        /// <summary>
        /// Same rule as the floor host lookup, applied to roof elements.
        /// </summary>
        private FPBuildingElementModel GetRoofSurfaceHost(FPRoofSurfaceModel roofSurface)
        {
            if (StaticBuildingData.Building.DataSource == DataSourceEnum.IFC ||
                StaticBuildingData.Building.DataSource == DataSourceEnum.GoogleSketchUp)
            {
                return _getVirtualElement.VirtualRoof(roofSurface);
            }

            var surfaceBounds = roofSurface.GetBounds();

            return StaticBuildingData.Building.BuildingElements.OfType<FPRoofElementModel>()
                .FirstOrDefault(i => i.GetBounds(2).Contains(surfaceBounds) == ContainmentType.Contains);
        }

        /// <summary>
        /// For IFC and SketchUp, windows get virtual glazing and every other opening type gets a
        /// virtual surface element. For other sources the first element of any kind whose
        /// GetBounds(2) fully contains the opening is returned, or null.
        /// </summary>
        private FPBuildingElementModel GetHostForOpening(FPAnalyticalOpeningModel opening, FPWallSurfaceModel wallSurface)
        {
            if (StaticBuildingData.Building.DataSource == DataSourceEnum.IFC ||
                StaticBuildingData.Building.DataSource == DataSourceEnum.GoogleSketchUp)
            {
                if (opening.Type != EnergyAnalysisOpeningTypeEnum.Window)
                {
                    return _getVirtualElement.VirtualSurfaceElement(wallSurface, opening);
                }
                else
                {
                   return _getVirtualElement.VirtualGlazing(wallSurface, opening);
                }
                
            }

            var openingBounds = opening.GetBounds();

            return StaticBuildingData.Building.BuildingElements.GetAllElements()
                .FirstOrDefault(i => i.GetBounds(2).Contains(openingBounds) == ContainmentType.Contains);
        }




        /// <summary>
        /// For IFC and SketchUp the elements are the hosts of the surface's openings. For other
        /// sources they are the elements of the two listed categories whose bounds lie inside or
        /// intersect the surface's GetBounds(2); elements outside those bounds are left out.
        /// </summary>
        private List<FPBuildingElementModel> GetSurfaceElements(FPWallSurfaceModel wallSurface)
        {
            if (StaticBuildingData.Building.DataSource == DataSourceEnum.IFC ||
                StaticBuildingData.Building.DataSource == DataSourceEnum.GoogleSketchUp)
            {
                return wallSurface.AnalyticalOpenings.Where(i => i != null).Select(i => i.HostElement).ToList();
            }

            var elements = StaticBuildingData.Building.BuildingElements.GetAllElements()
                .Where(i => i.CategoryId == -2000014 ||
                            i.CategoryId == -2003418);

            var surfaceBounds = wallSurface.GetBounds(2);

            return elements.Where(i =>
                surfaceBounds.Contains(i.GetBounds()) == ContainmentType.Contains ||
                surfaceBounds.Contains(i.GetBounds()) == ContainmentType.Intersects).ToList();
        }


        /// <summary>
        /// Each id is generated from the ElementId of the one before it, starting from
        /// IdUtils.MaxId(), so the new ids follow on from the current maximum in list order. The
        /// list's elements are changed in place.
        /// </summary>
        protected virtual void GenerateIds(List<FPBuildingElementModel> virtualElements)
        {
            var maxId = IdUtils.MaxId();
            foreach (var element in virtualElements)
            {
                var id = IdUtils.GenerateNext(maxId, 1);
                element.Id = id;
                maxId = id.ElementId;
            }
        }
    }
}

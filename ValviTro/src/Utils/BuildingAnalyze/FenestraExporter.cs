/*
 * Converts the building model from StaticBuildingData into DX transfer objects for the energy data
 * source. The instance keeps the building it finds at construction, and each export method maps
 * one part of it into new DX records. The collection loops check SignalToStop before each item. On
 * a stop they reset the flag and return what they have built so far. Each exported item raises
 * OnElementExported with 1, for a progress total that GetTotalNumberOfElements supplies. All
 * geometry passes through MeshesToFaces, and building elements are converted recursively with
 * their children and a tag chosen by element type.
 */
using DorneVex.Model;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.TagElementObjects.InfoTagObjects;
using System.Windows.Media.Media3D;

namespace ValviTro.Utils.BuildingAnalyze
{
    public class FenestraExporter : DataExporterBase
    {
        public override DataSourceEnum DataSource { get => DataSourceEnum.Energy; }

        private FPBuildingModel _building;

        public FenestraExporter()
        {
            // The reference is read once here, so if StaticBuildingData.Building is later
            // replaced, this exporter keeps exporting the building it captured.
            _building = StaticBuildingData.Building;
        }

        public override DXProject ExportProjectInfo()
        {
            var project = _building.Project;

            return new()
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

        public override DXEnergyModelInfo ExportEnergyModelInfo()
        {
            var info = _building.EnergyModelInfo;

            return new()
            {
                EnergyModelId = info.EnergyModelId,
                EnergyModelName = info.EnergyModelName,
                ShadingDepth = info.ShadingDepth,
                ShadingHeight = info.ShadingHeight,
                PercentageGlazing = info.PercentageGlazing,
                PerimeterDepth = info.PerimeterDepth,
                EnergyModelWarnings = info.EnergyModelWarnings
            };
        }

        public override Tuple<List<DXAnalyticalSurface>, List<DXAnalyticalOpening>> ExportAnalyticalSurfacesAndOpenings()
        {
            var result = new List<DXAnalyticalSurface>();
            var openings = new List<DXAnalyticalOpening>();

            try
            {
                // The stop flag is reset before breaking, so after a stop here the opening loop
                // below still runs over every opening unless a new stop arrives.
                foreach (var surface in _building.AnalyticalSurfaces)
                {
                    if (SignalToStop)
                    {
                        SignalToStop = false;
                        break;
                    }

                    // Every surface gets the same fixed CategoryId, while spaces below use a
                    // different constant.
                    result.Add(new()
                    {
                        Id = surface.Id,
                        CategoryId = -2008186,
                        Orientation = surface.Orientation,
                        Area = surface.Area,
                        Normal = surface.Normal,
                        SpaceId = surface.Space.Id.ElementId,
                        Faces = MeshesToFaces(surface.Faces.ToList()),
                        Type = surface.Type
                    });

                    OnElementExported?.Invoke(1);
                }

                foreach (var opening in _building.AnalyticalOpenings)
                {
                    if (SignalToStop)
                    {
                        SignalToStop = false;
                        break;
                    }

                    // This scans the wall surfaces in order and takes the first one whose openings
                    // list this opening's ElementId. For example, opening 42 with wall A holding
                    // 17 and wall B holding 42 and 43 gets B's Id. If no wall lists it, the
                    // opening's own SurfaceId is kept.
                    var hostSurface = _building.AnalyticalSurfaces
                        .OfType<FPWallSurfaceModel>()
                        .FirstOrDefault(i => i.AnalyticalOpenings.Select(o => o.Id.ElementId).Contains(opening.Id.ElementId));

                    openings.Add(new()
                    {
                        Id = opening.Id,
                        CategoryId = opening.CategoryId,
                        SurfaceId = hostSurface?.Id ?? opening.SurfaceId,
                        Faces = MeshesToFaces(opening.Faces.ToList()),
                        Area = opening.Area,
                        Type = opening.Type
                    });

                    OnElementExported?.Invoke(1);
                }
            }
            catch (Exception ex)
            {
                // Any exception in either loop ends both loops. The exception is logged, and the
                // partial lists are still returned, so a failure on a surface also leaves the
                // openings list empty.
                _log.Error(ex);
            }

            return new Tuple<List<DXAnalyticalSurface>, List<DXAnalyticalOpening>>(result, openings);
        }

        public override List<DXSpace> ExportAnalyticalSpaces()
        {
            var result = new List<DXSpace>();

            foreach (var space in _building.AnalyticalSpaces)
            {
                if (SignalToStop)
                {
                    SignalToStop = false;
                    break;
                }

                // Each space refers to its bounding surfaces only through their ElementIds, which
                // match the Ids written by the surface export.
                result.Add(new()
                {
                    Id = space.Id,
                    CategoryId = -2008185,
                    Area = space.Area,
                    Height = space.Height,
                    SpaceName = space.SpaceName,
                    SurfacesIds = space.AnalyticalSurfaces.Select(i => i.Id.ElementId).ToList(),
                    Volume = space.Volume,
                    Faces = MeshesToFaces(space.Faces.ToList())
                });

                OnElementExported?.Invoke(1);
            }

            return result;
        }

        public override List<DXBuildingElement> ExportBuilding()
        {
            var result = new List<DXBuildingElement>();

            foreach (var element in _building.BuildingElements)
            {
                if (SignalToStop)
                {
                    SignalToStop = false;
                    break;
                }

                // No progress event is raised here, because FpElementToDxElement raises one for
                // this element and for each child it converts.
                result.Add(FpElementToDxElement(element));
            }

            return result;
        }

        public override List<DXLevel> ExportLevels()
        {
            var result = new List<DXLevel>();

            foreach (var item in _building.Levels)
            {
                if (SignalToStop)
                {
                    SignalToStop = false;
                    break;
                }

                result.Add(new()
                {
                    Id = item.Id,
                    Offset = item.Offset,
                    LevelName = item.LevelName,
                    IsGroundFloorLevel = item.IsGroundFloorLevel
                });

                OnElementExported?.Invoke(1);
            }

            return result;
        }

        /// <summary>
        /// This is the denominator for the progress events. It adds the element count from
        /// GetAllElements to the counts of surfaces, spaces and levels.
        /// </summary>
        public override int GetTotalNumberOfElements()
        => _building.BuildingElements.GetAllElements(null).Count +
            _building.AnalyticalSurfaces.Count +
            _building.AnalyticalSpaces.Count +
            _building.Levels.Count;

        /// <summary>
        /// Children are converted inside the initializer, before this element's own event fires, so
        /// progress is reported child-first. For example, a parent with two childless children
        /// raises three events, with the parent's event last. The tag is set only after the event.
        /// </summary>
        private DXBuildingElement FpElementToDxElement(FPBuildingElementModel item)
        {
            var element = new DXBuildingElement()
            {
                Id = item.Id,
                CategoryId = item.CategoryId,
                Faces = MeshesToFaces(item.Faces.ToList()),
                IsRoomBounding = item.IsRoomBounding,
                Function = item.Function,
                Properties = FpPropertiesToDxProperties(item.Properties, item.Area),
                Children = item.Children.Select(i => FpElementToDxElement(i)).ToList()
            };

            OnElementExported?.Invoke(1);

            element.ElementInfoTag = GetTag(item);

            return element;
        }

        /// <summary>
        /// The tag is picked by the element's runtime type, and the cases are tried in order. Any
        /// element type not listed gets a null tag.
        /// </summary>
        public object GetTag(FPBuildingElementModel item)
        {
            switch (item)
            {
                case FPWallElementModel wall: return WallTag(wall);
                case FPCurtainSystemElementModel curtainSystem: return CurtainSystemTag(curtainSystem);
                case FPFloorElementModel floor: return FloorTag(floor);
                case FPRoofElementModel roof: return RoofTag(roof);
                default: return null;
            }
        }

        /// <summary>
        /// Like the other tag builders, this reads Level.Id.UniqueId, so it needs the element to
        /// have a Level. Walls also carry Kind and Orientation.
        /// </summary>
        private WallInfoTagObject WallTag(FPWallElementModel wall)
        {
            return new()
            {
                LevelUniqueId = wall.Level.Id.UniqueId,
                Kind = wall.Kind,
                CreationPhase = wall.CreationPhase,
                Orientation = wall.Orientation
            };
        }

        /// <summary>
        /// Curtain systems carry Orientation but no Kind.
        /// </summary>
        private object CurtainSystemTag(FPCurtainSystemElementModel curtainSystem)
        {
            return new CurtainSystemInfoTagObject()
            {
                LevelUniqueId = curtainSystem.Level.Id.UniqueId,
                CreationPhase = curtainSystem.CreationPhase,
                Orientation = curtainSystem.Orientation
            };
        }

        /// <summary>
        /// Floors carry only the level and the creation phase.
        /// </summary>
        private object FloorTag(FPFloorElementModel floor)
        {
            return new FloorInfoTagObject()
            {
                LevelUniqueId = floor.Level.Id.UniqueId,
                CreationPhase = floor.CreationPhase,
            };
        }

        /// <summary>
        /// Roofs carry the same two fields as floors.
        /// </summary>
        private object RoofTag(FPRoofElementModel roof)
        {
            return new RoofInfoTagObject()
            {
                LevelUniqueId = roof.Level.Id.UniqueId,
                CreationPhase = roof.CreationPhase,
            };
        }

        /// <summary>
        /// The area comes from the element, not from the properties object, so two elements that
        /// share properties still get their own Area.
        /// </summary>
        private DXProperties FpPropertiesToDxProperties(FPAnalyticalProperties properties, double area)
        {
            return new()
            {
                FamilyName = properties.FamilyName,
                TypeId = properties.TypeId,
                TypeName = properties.TypeName,
                AnalyticalPropertiesName = properties.AnalyticalPropertiesName,
                UValue = properties.UValue,
                SolarHeatGainCoeff = properties.SolarHeatGainCoeff,
                VisualLightTransmittance = properties.VisualLightTransmittance,
                ThermalResistance = properties.ThermalResistance,
                ThermalMass = properties.ThermalMass,
                Absorbtance = properties.Absorbtance,
                Roughness = properties.Roughness,
                Area = area,
            };
        }

        /// <summary>
        /// Each source face yields one DXFace. Its vertices are the face's points, and its indices
        /// simply count through them in order. For example, 4 points give indices [0, 1, 2, 3], so
        /// the face is described by its point order without merging repeated points. The material
        /// is rebuilt field by field into a new FPMaterialModel, so the DX face does not hold the
        /// source material object. An empty input list gives an empty result.
        /// </summary>
        private List<DXFace> MeshesToFaces(List<FaceObject> meshes)
        {
            var faces = new List<DXFace>();

            foreach (var face in meshes)
            {
                var v = face.Points;
                var i = new List<int>();
                for (int j = 0; j < v.Count; j++) i.Add(j);

                faces.Add(new DXFace()
                {
                    Vertices = v,
                    Indices = i,
                    Material = new FPMaterialModel()
                    {
                        MaterialId = face.Material.MaterialId,
                        MaterialName = face.Material.MaterialName,
                        MaterialColor = face.Material.MaterialColor,
                        MaterialOpacity = face.Material.MaterialOpacity,
                        MaterialTexture = face.Material.MaterialTexture
                    }
                });
            }

            return faces;
        }
    }
}

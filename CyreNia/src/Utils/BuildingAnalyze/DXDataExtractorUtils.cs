/*
 * Turns Revit elements into DX building element records for export. ElementToDXBuildingElement
 * reads fine-detail geometry, and GetFacesFromGeometry gathers solid faces, or meshes when there
 * are no solids, and triangulates them into DXFace lists with material data. Envelope elements
 * then receive room-bounding, function and thermal or area properties. Host objects recursively
 * pull their dependent elements out of the shared filtered list and convert them as children.
 * Finally, GetTag uses the Revit solid faces to build a category-specific info tag holding level,
 * phase and, for walls and curtain systems, an orientation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using DorneVex.Extensions;
using DorneVex.Model;
using Common_Revit;
using Common_Revit.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.TagElementObjects.InfoTagObjects;
using IFCExporterIFCUtils = Autodesk.Revit.DB.IFC.ExporterIFCUtils;
using Color = System.Windows.Media.Color;
using Material = Autodesk.Revit.DB.Material;
using NLog;
using DorneVex.Model;

namespace CyreNia.Utils.BuildingAnalyze
{
    public class DXDataExtractorUtils
    {
        /// <summary>
        /// Used to resolve an element's document id and its level's unique id; the constructor
        /// stores the list reference it is given.
        /// </summary>
        private readonly List<FPDocument> _documents;
        /// <summary>
        /// Static logger shared by all instances, written to when geometry conversion throws.
        /// </summary>
        private static readonly Logger _geometryLogger = LogManager.GetCurrentClassLogger();

        public DXDataExtractorUtils(List<FPDocument> documents)
        {
            _documents = documents;
        }

        /// <summary>
        /// The concrete tag type depends on the element's category id, which is why the result is
        /// typed as object; any category other than the four listed gives null. The faces are used
        /// only by the wall and curtain-system branches, to derive orientation.
        /// </summary>
        public object GetTag(Element element, List<Face> faces)
        {
            object obj;
            switch (element.Category.Id.IntegerValue)
            {
                case -2000011:
                    obj = WallTag(element, faces);
                    break;
                case -2000035:
                    obj = RoofTag(element);
                    break;
                case -2000032:
                    obj = FloorTag(element);
                    break;
                case -2000340:
                    obj = CurtainSystemTag(element, faces);
                    break;
                default:
                    obj = null;
                    break;
            }

            return obj;
        }

        private WallInfoTagObject WallTag(Element element, List<Face> faces)
        {
            // An element in a handled category that is not a Wall gets an empty tag rather than
            // null.
            if (element is not Wall wall) return new WallInfoTagObject();
            // The kind is mapped by name: the Revit enum value's text is parsed as a WallKindEnum
            // member, and a kind with no same-named member falls back to Unknown.
            if (!Enum.TryParse(wall.WallType.Kind.ToString(), out ElroRia.Utils.Enums.WallKindEnum res))
                res = ElroRia.Utils.Enums.WallKindEnum.Unknown;
            // The created-phase lookup may return an element that is not a Phase; the pattern test
            // below turns that case into an empty phase name.
            var phase = element.Document.GetElement(wall.CreatedPhaseId);
            // Walls without a LocationCurve produce a null curve here, and
            // GetOrientationFromElement then sums all face normals instead of using the first one.
            var orientation = GetOrientationFromElement((element.Location as LocationCurve)?.Curve, faces);
            var infoTag = new WallInfoTagObject()
            {
                LevelUniqueId = wall.GetUniqueId(wall.LevelId.IntegerValue, _documents),
                Kind = res,
                CreationPhase = phase is Phase ? phase.Name : string.Empty,
                Orientation = orientation
            };
            return infoTag;
        }

        private CurtainSystemInfoTagObject CurtainSystemTag(Element element, List<Face> faces)
        {
            if (element is not CurtainSystem curtain) return new CurtainSystemInfoTagObject();

            var phase = element.Document.GetElement(curtain.CreatedPhaseId);
            // The same cast is applied to the curtain system; when its location is not a
            // LocationCurve, the orientation comes from the summed normals of all faces.
            var orientation = GetOrientationFromElement((element.Location as LocationCurve)?.Curve, faces);
            var infoTag = new CurtainSystemInfoTagObject()
            {
                LevelUniqueId = curtain.GetUniqueId(curtain.LevelId.IntegerValue, _documents),
                CreationPhase = phase is Phase ? phase.Name : string.Empty,
                Orientation = orientation
            };
            return infoTag;
        }


        private FloorInfoTagObject FloorTag(Element element)
        {
            // Floor tags carry no orientation, so this builder takes no faces.
            if (element is not Floor floor) return new FloorInfoTagObject();
            var phase = element.Document.GetElement(floor.CreatedPhaseId);

            var infoTag = new FloorInfoTagObject()
            {
                LevelUniqueId = floor.GetUniqueId(floor.LevelId.IntegerValue, _documents),
                CreationPhase = phase is Phase ? phase.Name : string.Empty
            };
            return infoTag;
        }

        private RoofInfoTagObject RoofTag(Element element)
        {
            // Any element in the roof category that derives from RoofBase is accepted here.
            if (element is not RoofBase roof) return new RoofInfoTagObject();
            var phase = element.Document.GetElement(roof.CreatedPhaseId);

            var infoTag = new RoofInfoTagObject()
            {
                LevelUniqueId = roof.GetUniqueId(roof.LevelId.IntegerValue, _documents),
                CreationPhase = phase is Phase ? phase.Name : string.Empty
            };
            return infoTag;
        }

        /// <summary>
        /// Collects faces from three kinds of top-level geometry object: solids directly, solids
        /// inside a GeometryInstance's instance geometry, and solids inside a nested
        /// GeometryElement. Only one level of nesting is read, and meshes and curves are ignored,
        /// so an element made only of meshes gives an empty list.
        /// </summary>
        public List<Face> GetFacesFromSolidElement(GeometryElement geometry)
        {
            List<Face> faces = new();
            foreach (GeometryObject geometryObject in geometry)
            {
                if (geometryObject is Solid solid)
                {
                    faces.AddRange(solid.Faces.OfType<Face>().ToList());
                }

                if (geometryObject is GeometryInstance geometryInstance)
                {
                    // GetInstanceGeometry returns the instance's geometry placed in model
                    // coordinates, so faces from instances and from direct solids share one
                    // coordinate system.
                    var geometryInstanceGeometry = geometryInstance.GetInstanceGeometry();
                    faces.AddRange(geometryInstanceGeometry.OfType<Solid>()
                        .SelectMany(i => i.Faces.OfType<Face>()).ToList());
                }

                if (geometryObject is GeometryElement subGeometryElement)
                {
                    faces.AddRange(subGeometryElement.OfType<Solid>()
                        .SelectMany(i => i.Faces.OfType<Face>()).ToList());
                }
            }

            return faces;
        }

        /// <summary>
        /// Triangulates a face into an unindexed triangle list. Every triangle adds three fresh
        /// vertices and three sequential indices, so no vertex is shared. For example, two
        /// triangles give six vertices and the indices 0 to 5.
        /// </summary>
        public DXFace FaceToFaceDX(Document doc, Autodesk.Revit.DB.Face face)
        {
            int vertexIndex = 0;
            List<Point3D> vertices = new();
            List<int> indices = new();
            // These defaults are used when the face has no material element: white, opacity 0, id
            // -1 and an empty name.
            var matColor = Color.FromRgb(255, 255, 255);
            int opacity = 0;
            int materialId = -1;
            string materialName = string.Empty;

            var triangles = face.Triangulate();
            // A null triangulation leaves the vertex and index lists empty, but a face carrying
            // material data is still returned.
            if (triangles != null)
            {
                for (int i = 0; i < triangles.NumTriangles; i++)
                {
                    MeshTriangle triangle = triangles.get_Triangle(i);
                    for (int v = 0; v < 3; v++)
                    {
                        vertices.Add(new Point3D()
                        {
                            X = triangle.get_Vertex(v).X,
                            Y = triangle.get_Vertex(v).Y,
                            Z = triangle.get_Vertex(v).Z
                        });
                        indices.Add(vertexIndex);
                        vertexIndex++;
                    }
                }
            }

            // The material is looked up by the face's MaterialElementId in the given document; any
            // element that is not a Material keeps the defaults.
            if (doc.GetElement(face.MaterialElementId) is Material mat)
            {
                materialId = mat.Id.IntegerValue;
                materialName = mat.Name;
                // A null material colour keeps the white default.
                if (mat.Color is not null)
                    matColor = Color.FromRgb(mat.Color.Red, mat.Color.Green, mat.Color.Blue);
                // Transparency is copied into the opacity field as it is, with no conversion.
                opacity = mat.Transparency;
            }

            return new DXFace()
            {
                Vertices = vertices,
                Indices = indices,
                Material = new FPMaterialModel()
                {
                    MaterialId = materialId,
                    MaterialName = materialName,
                    MaterialColor = matColor,
                    MaterialOpacity = opacity
                }
            };
        }

        /// <summary>
        /// Applies the same unindexed triangle expansion and material defaults as FaceToFaceDX, but
        /// to a mesh. It is called only when the geometry yields no solid faces.
        /// </summary>
        public DXFace MeshToFaceDX(Document doc, Mesh mesh)
        {
            var vertexIndex = 0;
            List<Point3D> vertices = new();
            List<int> indices = new();
            var matColor = Color.FromRgb(255, 255, 255);
            int opacity = 0;
            int materialId = -1;
            string materialName = string.Empty;
            {
                // A mesh is already made of triangles, so its triangles are read directly without
                // a triangulation step.
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    MeshTriangle triangle = mesh.get_Triangle(i);
                    for (int v = 0; v < 3; v++)
                    {
                        vertices.Add(new Point3D()
                        {
                            X = triangle.get_Vertex(v).X,
                            Y = triangle.get_Vertex(v).Y,
                            Z = triangle.get_Vertex(v).Z
                        });
                        indices.Add(vertexIndex);
                        vertexIndex++;
                    }
                }
            }

            if (doc.GetElement(mesh.MaterialElementId) is Material mat)
            {
                materialId = mat.Id.IntegerValue;
                materialName = mat.Name;
                if (mat.Color is not null)
                    matColor = Color.FromRgb(mat.Color.Red, mat.Color.Green, mat.Color.Blue);
                opacity = mat.Transparency;
            }

            return new DXFace()
            {
                Vertices = vertices,
                Indices = indices,
                Material = new FPMaterialModel()
                {
                    MaterialId = materialId,
                    MaterialName = materialName,
                    MaterialColor = matColor,
                    MaterialOpacity = opacity
                }
            };
        }

        /// <summary>
        /// Builds an orientation from face normals taken at UV (0,0). For a straight location line
        /// only the first face is used. Otherwise, including when the curve is null, the normals of
        /// all faces are summed. With an empty list and a curve that is not a Line, the normal
        /// stays at XYZ.Zero when it is passed to GetAngleToNorth.
        /// </summary>
        public DorneVex.Model.Orientation GetOrientationFromElement(Curve curve, List<Face> solidFaces)
        {
            var normal = XYZ.Zero;
            // solidFaces must not be null, because Any and ForEach are called on it directly.
            if (curve is Line && solidFaces.Any())
            {
                normal = solidFaces.First().ComputeNormal(new UV());
                return RevitUtils.GetAngleToNorth(normal).ToOrientation();
            }

            solidFaces.ForEach(i => { normal += i.ComputeNormal(new UV()); });
            return RevitUtils.GetAngleToNorth(normal).ToOrientation();
        }


        /// <summary>
        /// Converts one element and, for host objects, its dependents recursively. The filtered
        /// list is shared and changed in place: dependents found in it are removed before
        /// recursing, so an element taken as a child can't be taken again by a later host. Returns
        /// null when the element has no geometry for these options.
        /// </summary>
        public DXBuildingElement ElementToDXBuildingElement(Element element, List<Element> filteredList, bool getChildren = true, Logger logger = null)
        {
            // Uses fine detail with references computed; objects that are not visible are left
            // out, so only displayed geometry is exported.
            Options options = new()
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine,
                IncludeNonVisibleObjects = false
            };
            var docId = element.GetDocumentId(_documents);
            GeometryElement geometryElement = element.get_Geometry(options);
            // solidFaces receives the Revit faces used later for orientation, while faces holds
            // the converted DXFace list.
            var faces = GetFacesFromGeometry(geometryElement, element, out var solidFaces);
            var dxFaces = new List<DXFace>();
            if (faces is not null)
            {
                foreach (DXFace face in faces)
                {
                    // Each face is copied with its vertices passed through ConvertToRightHand; its
                    // indices and material are reused unchanged.
                    dxFaces.Add(new()
                    {
                        Vertices = face.Vertices.ConvertToRightHand().ToList(),
                        Indices = face.Indices,
                        Material = face.Material,
                    });
                }
            }

            // Null geometry has already made GetFacesFromGeometry return null, so nothing was
            // collected and the element is dropped entirely.
            if (Equals(geometryElement, null)) return null;
            DXBuildingElement el = new()
            {
                Id = new() {ElementId = element.Id.IntegerValue, DocumentId = docId},
                CategoryId = element.Category.Id.IntegerValue, 
                Faces = dxFaces,
            };

            // Only elements accepted by IsEnvelope get room-bounding, function and property data.
            // Other elements carry just id, category, faces, children and tag.
            if (element.IsEnvelope())
            {
                // isRoomBounding
                bool roomBounding = false;
                // The parameter reads as integer 1 for true; an element without this parameter is
                // recorded as not room bounding.
                var roomBoundingParam = element.get_Parameter(BuiltInParameter.WALL_ATTR_ROOM_BOUNDING);
                if (roomBoundingParam is not null)
                    roomBounding = roomBoundingParam.AsInteger() == 1;
                el.IsRoomBounding = roomBounding;

                // Only walls get a function. Interior and exterior map directly, and any other
                // wall function becomes Unknown.
                if (element is Wall wallProps)
                    el.Function = wallProps.WallType.Function == WallFunction.Interior
                        ? ElroRia.Utils.Enums.DXElementFunctionEnum.Interior
                        : wallProps.WallType.Function == WallFunction.Exterior
                            ? ElroRia.Utils.Enums.DXElementFunctionEnum.Exterior
                            : ElroRia.Utils.Enums.DXElementFunctionEnum.Unknown;

                // Properties
                var properties = ExportProperties(element);
                if (properties is not null)
                    el.Properties = properties;
            }

            if (element is Autodesk.Revit.DB.HostObject hostObj && getChildren)
            {
                // Passing null as the filter asks Revit for all dependent element ids.
                var dependentElementIds = hostObj.GetDependentElements(null).Select(h => h.IntegerValue);
                var dependentElementIdsArr = dependentElementIds as int[] ?? dependentElementIds.ToArray();
                // Descent happens only when at least one dependent differs from the element
                // itself.
                if (dependentElementIdsArr.Any(i => i != element.Id.IntegerValue))
                {
                    // Only dependents that are present in the filtered list become children;
                    // dependent ids not found in it are ignored.
                    var dependentElements = filteredList
                        .Where(f => dependentElementIdsArr.Contains(f.Id.IntegerValue))
                        .ToList();
                    // Removal happens before recursion so that nested calls, which search the same
                    // list, do not pick these elements again.
                    foreach (var depEl in dependentElements)
                    {
                        filteredList.Remove(depEl);
                    }

                    // If any child conversion throws, the whole Children assignment is skipped and
                    // the error goes to the optional logger, but the element itself is still
                    // returned. Recursive calls pass no logger.
                    try
                    {
                        el.Children = dependentElements
                            .Select(i => ElementToDXBuildingElement(i, filteredList, true))
                            .ToList();
                    }
                    catch (Exception e)
                    {
                        logger?.Error(e);
                    }
                }
            }

            // The tag is built last, from the Revit solid faces rather than from the converted DX
            // faces.
            el.ElementInfoTag = GetTag(element, solidFaces);
            return el;
        }

        /// <summary>
        /// Returns DX faces and, through the out parameter, the Revit faces they came from. Solid
        /// faces are preferred, and top-level meshes are converted only when no solid face was
        /// found. A null geometry gives null for both.
        /// </summary>
        public List<DXFace> GetFacesFromGeometry(GeometryElement geometry, Element element,
            out List<Face> faces)
        {
            var facesList = new List<Face>();
            var dxFaces = new List<DXFace>();
            if (geometry is null)
            {
                faces = null;
                return null;
            }

            // If the face conversion throws, the collected Revit faces are still returned but the
            // DX list stays empty, because the converted list is added only once it is fully
            // built.
            try
            {
                var facesRes = GetFacesFromSolidElement(geometry);
                facesList.AddRange(facesRes);
                dxFaces.AddRange(!facesRes.Any()
                    ? geometry.OfType<Mesh>().Select(i => MeshToFaceDX(element.Document, i)).ToList()
                    : facesRes.Select(i => FaceToFaceDX(element.Document, i)).ToList());
            }
            catch (Exception e)
            {
                _geometryLogger.Error(e, $"Failed to convert geometry of element {element?.Id?.IntegerValue}");
            }

            faces = facesList;
            return dxFaces;
        }

        /// <summary>
        /// Starts from placeholder values ("-", -1 and zeros) so every field is set even when
        /// nothing is found. Family instances read analytical values from their type's parameters,
        /// and all other elements go to PopulateThermalProperties.
        /// </summary>
        private DXProperties ExportProperties(Element item)
        {
            DXProperties elProperties = new()
            {
                FamilyName = "-",
                TypeId = -1,
                TypeName = "-",
                AnalyticalPropertiesName = "-",
                Area = 0.0,
                UValue = 0.0,
                VisualLightTransmittance = 0.0,
                SolarHeatGainCoeff = 0.0,
                ThermalResistance = 0.0,
                ThermalMass = 0.0,
                Absorbtance = 0.0,
                Roughness = 0.0,
            };

            if (item is FamilyInstance familyInstance)
            {
                // An instance without a symbol keeps the placeholders, but its area is still
                // computed below.
                var type = familyInstance.Symbol;
                if (type is not null)
                {
                    var propertyNameParam = type.get_Parameter(BuiltInParameter.ANALYTIC_CONSTRUCTION_LOOKUP_TABLE);
                    var uValParam = type.get_Parameter(BuiltInParameter.ANALYTICAL_HEAT_TRANSFER_COEFFICIENT);
                    var visualLightAvgParam = type.get_Parameter(BuiltInParameter.ANALYTICAL_VISUAL_LIGHT_TRANSMITTANCE);
                    var shgcParam = type.get_Parameter(BuiltInParameter.ANALYTICAL_SOLAR_HEAT_GAIN_COEFFICIENT);
                    var thermalResistanceParam = type.get_Parameter(BuiltInParameter.ANALYTICAL_THERMAL_RESISTANCE);
                    var thermalMassParam = type.get_Parameter(BuiltInParameter.ANALYTICAL_THERMAL_MASS);

                    elProperties.FamilyName = type.FamilyName;
                    elProperties.TypeId = type.Id.IntegerValue;
                    elProperties.TypeName = type.Name;
                    // A missing construction lookup parameter keeps the "-" placeholder.
                    elProperties.AnalyticalPropertiesName = propertyNameParam is not null ? propertyNameParam.AsString() : "-";
                    // A missing U-value parameter gives -1, while the other missing analytical
                    // parameters give 0.
                    elProperties.UValue = uValParam?.AsDouble() ?? -1;
                    elProperties.VisualLightTransmittance = visualLightAvgParam?.AsDouble() ?? 0;
                    elProperties.SolarHeatGainCoeff = shgcParam?.AsDouble() ?? 0;
                    elProperties.ThermalResistance = thermalResistanceParam?.AsDouble() ?? 0;
                    elProperties.ThermalMass = thermalMassParam?.AsDouble() ?? 0;
                }

                // WINDOW AREA
                if (familyInstance.Host is Wall hostWall and { WallType.Kind: not WallKind.Curtain }
                    && (familyInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors
                        || familyInstance.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows))
                {
                    // Doors and windows hosted in a wall that is not a curtain wall take the area
                    // of their cutout in that wall, computed with the IFC exporter utilities and
                    // converted from internal units. Other family instances use the computed host
                    // area parameter instead.
                    try
                    {
                        // The cutout's outer boundary is wrapped in a one-item list because the
                        // area helper works on a collection of curve loops.
                        var outerBoundary = IFCExporterIFCUtils.GetInstanceCutoutFromWall(familyInstance.Document,
                            hostWall, familyInstance, out _);
                        var area = IFCExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>()
                            {outerBoundary});
                        // The area helper works in internal units, so the result is converted
                        // before it is stored.
                        elProperties.Area = area.ConvertFromInternalUnits(DorneVex_22.Enums.RevitUnitType.Area);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                    elProperties.Area = GetComputedArea(familyInstance);
            }
            else
            {
                PopulateThermalProperties(item, elProperties);
            }

            return elProperties;
        }

        /// <summary>
        /// Copies type identity and thermal values for walls, floors and roofs. The three checks
        /// are independent, and an element that matches none of them keeps the placeholders for
        /// everything except Area. TypeName takes the element's own Name, while the family name and
        /// type id come from its type. Thermal values are copied only when the type has
        /// ThermalProperties.
        /// </summary>
        private void PopulateThermalProperties(Element element, DXProperties properties)
        {
            if (element is Wall wall and { WallType: not null })
            {
                properties.FamilyName = wall.WallType.FamilyName;
                properties.TypeId = wall.WallType.Id.IntegerValue;
                properties.TypeName = wall.Name;
                if (wall.WallType.ThermalProperties is not null)
                {
                    properties.UValue = wall.WallType.ThermalProperties.HeatTransferCoefficient;
                    properties.ThermalResistance = wall.WallType.ThermalProperties.ThermalResistance;
                    properties.ThermalMass = wall.WallType.ThermalProperties.ThermalMass;
                    properties.Absorbtance = wall.WallType.ThermalProperties.Absorptance;
                    properties.Roughness = wall.WallType.ThermalProperties.Roughness;
                }
            }

            if (element is Floor floor and { FloorType: not null })
            {
                properties.FamilyName = floor.FloorType.FamilyName;
                properties.TypeId = floor.FloorType.Id.IntegerValue;
                properties.TypeName = floor.Name;
                if (floor.FloorType.ThermalProperties is not null)
                {
                    properties.UValue = floor.FloorType.ThermalProperties.HeatTransferCoefficient;
                    properties.ThermalResistance = floor.FloorType.ThermalProperties.ThermalResistance;
                    properties.ThermalMass = floor.FloorType.ThermalProperties.ThermalMass;
                    properties.Absorbtance = floor.FloorType.ThermalProperties.Absorptance;
                    properties.Roughness = floor.FloorType.ThermalProperties.Roughness;
                }
            }

            if (element is RoofBase roofBase and { RoofType: not null })
            {
                properties.FamilyName = roofBase.RoofType.FamilyName;
                properties.TypeId = roofBase.RoofType.Id.IntegerValue;
                properties.TypeName = roofBase.Name;
                if (roofBase.RoofType.ThermalProperties is not null)
                {
                    properties.UValue = roofBase.RoofType.ThermalProperties.HeatTransferCoefficient;
                    properties.ThermalResistance = roofBase.RoofType.ThermalProperties.ThermalResistance;
                    properties.ThermalMass = roofBase.RoofType.ThermalProperties.ThermalMass;
                    properties.Absorbtance = roofBase.RoofType.ThermalProperties.Absorptance;
                    properties.Roughness = roofBase.RoofType.ThermalProperties.Roughness;
                }
            }

            // Area is set for every element passed in, whatever its class.
            properties.Area = GetComputedArea(element);
        }

        /// <summary>
        /// Reads the computed host area and converts it from internal units; an element without
        /// this parameter reports 0.0.
        /// </summary>
        private double GetComputedArea(Element element)
        {
            var areaParam = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
            if (areaParam is not null)
            {
                var area = areaParam.AsDouble();
                return area.ConvertFromInternalUnits(DorneVex_22.Enums.RevitUnitType.Area);
            }

            return 0.0;
        }
    }
}

/*
 * Collects building data from the open Revit model and its other loaded documents and turns it
 * into DX export objects: project information, energy-model settings and warnings, analytical
 * surfaces with their openings, analytical spaces, building elements and levels. The constructor
 * finds the main document and its energy analysis model, then caches element, level, surface and
 * space lists whose sizes give the progress total, while the export methods query those sources
 * again. Each export loop checks SignalToStop before every item, clears it when it stops, and
 * reports progress through OnElementExported. A failure on one item is logged and that item is
 * skipped, so one bad element does not end the export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using DorneVex.Extensions;
using DorneVex.Model;
using ElroRia.Model.DX;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using Common_Revit;
using NLog;
using Common_Revit.Model;
using ElroRia.Utils.Objects;
using Autodesk.Revit.DB.ExtensibleStorage;
using DorneVex_22;
using DorneVex.UI.Enums;
using DorneVex.UI.Model;
using DorneVex.UI.Utils;
using Newtonsoft.Json;
using NLog.Filters;
using Path = System.IO.Path;


namespace CyreNia.Utils.BuildingAnalyze
{
    /// <summary>
    /// Revit-backed exporter. Every geometry read goes through the shared _options, and every Id
    /// pairs an element id with the document id resolved against _documents, so elements from
    /// different documents can be told apart.
    /// </summary>
    public class RevitExporter : DataExporterBase
    {
        /// <summary>
        /// Helper built over the same document list; it turns Revit geometry into DX faces and
        /// building elements.
        /// </summary>
        private DXDataExtractorUtils _utils;

        /// <summary>
        /// Working queue for ExportBuilding. Items leave it as they are handled, and the loop ends
        /// when it is empty.
        /// </summary>
        private List<Element> _filteredList;

        /// <summary>
        /// Geometry options shared by every get_Geometry call: fine detail, references computed and
        /// non-visible objects left out.
        /// </summary>
        private Options _options;

        /// <summary>
        /// Every document known to the transaction manager. Exactly one entry is expected to be
        /// flagged as the main document.
        /// </summary>
        private List<FPDocument> _documents;

        private Document _mainDocument;

        /// <summary>
        /// May be null when the main document has no energy analysis model. GetSurfaces and
        /// GetSpaces return empty lists in that case.
        /// </summary>
        private EnergyAnalysisDetailModel _energyModel;

        private List<Element> _buildingElements;

        private List<Level> _levels;

        private List<EnergyAnalysisSurface> _energyAnalysisSurfaces;

        private List<EnergyAnalysisSpace> _energyAnalysisSpaces;


        public override DataSourceEnum DataSource =>
            DataSourceEnum.RevitFile;

        public RevitExporter()
        {
            // Set before any geometry is read, because every export method passes these options to
            // get_Geometry.
            _options = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine,
                IncludeNonVisibleObjects = false
            };

            _documents = GetTransactionManager.Instance.TransactionManager.Documents;
            // First throws if no document is flagged as main, so construction fails outright
            // rather than leaving _mainDocument null.
            _mainDocument = _documents.First(i => i.IsMainDocument).Document;
            _energyModel = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(_mainDocument);

            // The order of these steps matters: _documents and _energyModel must be set before the
            // helper and the Get* calls below, which read them.
            _utils = new DXDataExtractorUtils(_documents);
            SignalToStop = false;

            // These cached lists only size the progress total. The export methods fetch fresh
            // lists, so the counts can drift if the model changes between construction and export.
            _buildingElements = GetBuildingElements();
            _levels = GetLevels();
            _energyAnalysisSurfaces = GetSurfaces();
            _energyAnalysisSpaces = GetSpaces();
        }
        public override int GetTotalNumberOfElements()
        {
            // Progress total for one full run. Each export reports one unit per exported surface,
            // space or level, plus the removed-element count per step in ExportBuilding, so the
            // sum should match when nothing is skipped or stopped.
            return _buildingElements.Count +
            _energyAnalysisSurfaces.Count +
            _energyAnalysisSpaces.Count +
            _levels.Count;
        }
        public override DXProject ExportProjectInfo()
        {
            // Angles pass through ToDegrees; the site latitude and longitude are read from the
            // main document's SiteLocation.
            return new DXProject
            {
                LanguageCode = _mainDocument.Application.Language.ToLanguageCode(),
                DocumentTitle = _mainDocument.Title,
                ProjectNumber = _mainDocument.ProjectInformation.Number,
                ProjectStatus = _mainDocument.ProjectInformation.Status,
                IssueDate = _mainDocument.ProjectInformation.IssueDate,
                Author = _mainDocument.ProjectInformation.Author,
                OrganizationName = _mainDocument.ProjectInformation.OrganizationName,
                OrganizationDescription = _mainDocument.ProjectInformation.OrganizationDescription,
                ClientName = _mainDocument.ProjectInformation.ClientName,
                BuildingName = _mainDocument.ProjectInformation.BuildingName,
                Address = _mainDocument.ProjectInformation.Address,
                TrueNorthRotationAngle = RevitUtils.GetTrueNorthRotationAngle(_mainDocument).ToDegrees(),
                Latitude = _mainDocument.SiteLocation.Latitude.ToDegrees(),
                Longitude = _mainDocument.SiteLocation.Longitude.ToDegrees(),
                TimeZone = _mainDocument.SiteLocation.TimeZone
            };
        }
        public override DXEnergyModelInfo ExportEnergyModelInfo()
        {
            // Gathers every warning in the main document, not only those tied to the energy model.
            // Each warning keeps its failing element ids and description text.
            var warnings = _mainDocument.GetWarnings();
            var energySettings = EnergyDataSettings.GetFromDocument(_mainDocument);
            return new DXEnergyModelInfo
            {
                EnergyModelId = _energyModel.Id.IntegerValue,
                EnergyModelName = _energyModel.Name,
                PercentageGlazing = energySettings.PercentageGlazing,
                PerimeterDepth = GetPerimeterZoneDepth(),
                ShadingDepth = energySettings.ShadeDepth,
                ShadingHeight = 1,
                EnergyModelWarnings = warnings.Select(i =>
                    new EnergyModelWarningObject
                    {
                        FailingElements = i.GetFailingElements().Select(e => e.IntegerValue).ToList(),
                        WarningText = i.GetDescriptionText()
                    }).ToList()
            };
        }
        public override Tuple<List<DXAnalyticalSurface>, List<DXAnalyticalOpening>> ExportAnalyticalSurfacesAndOpenings()
        {
            // Fetches surfaces again instead of using the cached list. Only surfaces still valid
            // objects are returned.
            var surfaces = GetSurfaces();
            var dxSurfaces = new List<DXAnalyticalSurface>();
            var dxOpenings = new List<DXAnalyticalOpening>();

            foreach (var surface in surfaces)
            {
                // The stop flag is cleared on the way out, so a stop request ends only this export
                // and later exports run normally.
                if (SignalToStop)
                {
                    SignalToStop = false;
                    break;
                }

                try
                {
                    var geometry = surface.get_Geometry(_options);
                    var faces = _utils.GetFacesFromGeometry(geometry, surface, out _);

                    // A surface with no geometry is skipped before any progress is reported, so it
                    // is not counted toward the total.
                    if (geometry == null) continue;

                    var points = faces.SelectMany(i => i.Vertices).ToList();
                    var indices = new List<int>();

                    // Vertices of all faces are flattened into one list with sequential indices
                    // 0..n-1. For example, two triangular faces give 6 points and indices 0
                    // through 5, so each vertex is used once in order.
                    for (int i = 0; i < points.Count; i++)
                    {
                        indices.Add(i);
                    }

                    var id = new Id
                    {
                        ElementId = surface.Id.IntegerValue,
                        DocumentId = surface.GetDocumentId(_documents)
                    };

                    var normal = RevitUtils.GetNormalFromFace(surface, _log);
                    // Orientation comes from the angle between the surface normal and north.
                    var orientation = RevitUtils.GetAngleToNorth(normal).ToOrientation();

                    var space = surface.GetAnalyticalSpace();
                    var openings = surface.GetAnalyticalOpenings().ToList();

                    // Enum.Parse throws when the Revit type name has no match in
                    // AnalyticalSurfaceTypeEnum. The catch below then logs it and the surface is
                    // dropped.
                    var surfaceType = (AnalyticalSurfaceTypeEnum)Enum.Parse(typeof(AnalyticalSurfaceTypeEnum), surface.Type.ToString());

                    var area = surface.GetParameters(LabelUtils.GetLabelFor((BuiltInParameter)(-1150462))).First().AsDouble();
                    area = area.ConvertFromInternalUnits(RevitUnitType.SquareFeet);

                    // Opening areas are read with the same parameter as the surface area and
                    // summed; a surface with no openings adds 0.
                    double openingsArea = openings.Any() ? openings.Sum(i => i.GetParameters(LabelUtils.GetLabelFor((BuiltInParameter)(-1150462))).First().AsDouble()) : 0;
                    openingsArea = openingsArea.ConvertFromInternalUnits(RevitUnitType.SquareFeet);

                    // Opening records are built only for wall surfaces. Openings on other surface
                    // types still add to that surface's area but are not exported themselves.
                    if (surfaceType == AnalyticalSurfaceTypeEnum.Wall)
                    {
                        dxOpenings.AddRange(GetOpeningsFromSurfaceId(openings, id));
                    }

                    dxSurfaces.Add(new DXAnalyticalSurface
                    {
                        Id = id,
                        CategoryId = (int)BuiltInCategory.OST_AnalyticSurfaces,
                        Orientation = orientation,
                        Area = area + openingsArea,
                        Normal = new Point3D(normal.X, normal.Y, normal.Z).ConvertToRightHand(),
                        SpaceId = space != null ? space.Id.IntegerValue : -1,
                        Faces = new List<DXFace>
                        {
                            new DXFace()
                            {
                                Vertices = points.ConvertToRightHand(),
                                Indices = indices
                            }
                        },
                        Type = surfaceType
                    });

                    // Progress is reported only after a surface is added successfully. Failed or
                    // skipped surfaces add nothing.
                    OnElementExported?.Invoke(1);
                }
                catch (Exception e)
                {
                    _log.Error(e);
                }
            }

            return new Tuple<List<DXAnalyticalSurface>, List<DXAnalyticalOpening>>(dxSurfaces, dxOpenings);
        }

        public override List<DXSpace> ExportAnalyticalSpaces()
        {
            var spaces = new List<DXSpace>();
            // Spaces are fetched again; OfType keeps only EnergyAnalysisSpace instances.
            var analyticalSpaces = GetSpaces().OfType<EnergyAnalysisSpace>().ToList();

            foreach (var space in analyticalSpaces)
            {
                if (SignalToStop)
                {
                    SignalToStop = false;
                    break;
                }

                try
                {
                    var geometry = space.get_Geometry(_options);
                    var faces = _utils.GetFacesFromGeometry(geometry, space, out _);
                    var points = new List<Point3D>();
                    var indices = new List<int>();

                    // Tries the bounding box in the active view first and falls back to the
                    // model-wide box when that is null.
                    var boundaryBoxXYZ = space.get_BoundingBox(_mainDocument.ActiveView) ?? space.get_BoundingBox(null);
                    // The distance from Max to a point with the same X and Y but Min.Z is just
                    // Max.Z minus Min.Z. For example, Min.Z 0 and Max.Z 10 give 10 in internal
                    // units before conversion.
                    var heightTemp = boundaryBoxXYZ.Max.DistanceTo(
                        new XYZ(boundaryBoxXYZ.Max.X, boundaryBoxXYZ.Max.Y, boundaryBoxXYZ.Min.Z));
                    var height = heightTemp.ConvertFromInternalUnits(RevitUnitType.Inch);

                    var area = space.GetParameters(LabelUtils.GetLabelFor((BuiltInParameter)(-1150462)))
                        .First().AsDouble();
                    area = area.ConvertFromInternalUnits(RevitUnitType.SquareFeet);

                    var analyticalSpace = new DXSpace
                    {
                        Id = new Id
                        {
                            ElementId = space.Id.IntegerValue,
                            DocumentId = space.GetDocumentId(_documents)
                        },
                        CategoryId = (int)BuiltInCategory.OST_AnalyticSpaces,
                        Area = area,
                        Height = height,
                        SpaceName = space.Name,
                        SurfacesIds = space.GetAnalyticalSurfaces().Select(i => i.Id.IntegerValue).ToList()
                    };

                    if (geometry != null)
                    {
                        points = faces.SelectMany(i => i.Vertices).ToList();
                        indices = new List<int>();

                        for (int i = 0; i < points.Count; i++)
                        {
                            indices.Add(i);
                        }

                        // Volume is taken only when the first geometry object is a Solid.
                        // Otherwise it is 0, and 0 stays 0 after conversion.
                        analyticalSpace.Volume = (geometry.Any() ? geometry.First() as Solid : null)?.Volume ?? 0;
                        analyticalSpace.Volume =
                            analyticalSpace.Volume.ConvertFromInternalUnits(RevitUnitType.CubicFeet);

                        analyticalSpace.Faces = new List<DXFace>
                        {
                            new DXFace()
                            {
                                Vertices = points.ConvertToRightHand(),
                                Indices = indices
                            }
                        };
                    }
                    else
                    {
                        // Without geometry, the space's boundary polyloops are used as the vertex
                        // source. Their points are appended loop after loop into a single face
                        // with sequential indices.
                        var polyloops = space.GetBoundary();

                        // A space with neither geometry nor boundary is skipped without adding it
                        // or reporting progress.
                        if (polyloops == null) continue;

                        foreach (var polyloop in polyloops)
                        {
                            points.AddRange(polyloop.GetPoints().Select(i => new Point3D(i.X, i.Y, i.Z)).ToList());
                        }

                        for (int i = 0; i < points.Count; i++)
                        {
                            indices.Add(i);
                        }

                        analyticalSpace.Faces = new List<DXFace>
                        {
                            new DXFace()
                            {
                                Vertices = points.Select(i => new Point3D(i.X,i.Y,i.Z)).ToList().ConvertToRightHand(),
                                Indices = indices
                            }
                        };
                    }

                    spaces.Add(analyticalSpace);

                    OnElementExported?.Invoke(1);
                }
                catch (Exception e)
                {
                    _log.Error(e);
                }
            }

            return spaces;
        }

        /// <summary>
        /// Builds DX opening records for one wall surface. Each record points back to its surface
        /// through surfaceId. This method has no try/catch of its own, so an exception here fails
        /// the whole surface in the caller.
        /// </summary>
        private List<DXAnalyticalOpening> GetOpeningsFromSurfaceId(List<EnergyAnalysisOpening> openings, Id surfaceId)
        {
            var result = new List<DXAnalyticalOpening>();

            foreach (var opening in openings)
            {
                var geometry = opening.get_Geometry(_options);
                var faces = _utils.GetFacesFromGeometry(geometry, opening, out _);

                // Openings without geometry are left out of the result.
                if (geometry == null) continue;

                var points = faces.SelectMany(i => i.Vertices).ToList();
                var indices = new List<int>();

                for (int i = 0; i < points.Count; i++)
                {
                    indices.Add(i);
                }

                var area = opening.GetParameters(LabelUtils.GetLabelFor((BuiltInParameter)(-1150462)))
                    .First().AsDouble();
                area = area.ConvertFromInternalUnits(RevitUnitType.SquareFeet);

                var isParsed =
                    Enum.TryParse<EnergyAnalysisOpeningTypeEnum>(opening.OpeningType.ToString(), out var type);

                // Opening types with no matching enum name become NotParsed instead of throwing,
                // unlike the surface type parse.
                type = !isParsed ? EnergyAnalysisOpeningTypeEnum.NotParsed : type;

                result.Add(new DXAnalyticalOpening
                {
                    Id = new Id
                    {
                        ElementId = opening.Id.IntegerValue,
                        DocumentId = opening.GetDocumentId(_documents)
                    },
                    CategoryId = opening.Category.Id.IntegerValue,
                    SurfaceId = surfaceId,
                    Faces = new List<DXFace>
                    {
                        new DXFace()
                        {
                            Vertices = points.ConvertToRightHand(),
                            Indices = indices
                        }
                    },
                    Area = area,
                    Type = type
                });
            }

            return result;
        }

        public List<EnergyAnalysisSurface> GetSurfaces()
        {
            if (_energyModel == null) return new List<EnergyAnalysisSurface>();

            // Surfaces that are no longer valid objects are filtered out; spaces below get no such
            // filter.
            return _energyModel.GetAnalyticalSurfaces().Where(s => s.IsValidObject).ToList();
        }

        public List<EnergyAnalysisSpace> GetSpaces()
        {
            if (_energyModel == null) return new List<EnergyAnalysisSpace>();

            return _energyModel.GetAnalyticalSpaces().ToList();
        }

        public List<Element> GetBuildingElements()
        {
            List<Element> elements = new List<Element>();

            foreach (var document in _documents)
            {
                // In the main document only elements in the active view are collected, while in
                // every other document the whole document is searched.
                var collector = document.IsMainDocument
                    ? new FilteredElementCollector(document.Document, document.Document.ActiveView.Id)
                    : new FilteredElementCollector(document.Document);

                // LogicalOrFilter lets an element through when its category matches any one of the
                // filters in GetItemsFilter.
                collector = collector.WherePasses(new LogicalOrFilter(GetItemsFilter()));
                elements.AddRange(collector.OfType<Element>().ToList());
            }

            return elements;
        }

        public List<Level> GetLevels()
        {
            List<Level> levels = new List<Level>();

            foreach (var document in _documents)
            {
                // Levels are sorted by elevation within each document and then appended document
                // by document. The combined list is therefore not globally sorted: main levels at
                // 0 and 10 followed by another document's level at 5 give 0, 10, 5.
                List<Level> levelsInDocument = new FilteredElementCollector(document.Document)
                    .WherePasses(new ElementClassFilter(typeof(Level))).Cast<Level>().OrderBy(e => e.Elevation).ToList();

                levels.AddRange(levelsInDocument);
            }

            return levels;
        }
        
        private double GetPerimeterZoneDepth()
        {
            // Reads settings from the active UI document, which may differ from _mainDocument.
            var settings = EnergyDataSettings.GetFromDocument(StaticRevitData.Application.ActiveUIDocument.Document);
            if (settings != null)
            {
                // CoreOffset is converted with the inch unit type. The fallback of 6 below is
                // returned as it stands, with no conversion.
                return settings.CoreOffset.ConvertFromInternalUnits(RevitUnitType.Inch);
            }

            return 6;
        }
    
        private List<ElementFilter> GetItemsFilter()
        {
            // Category filters for building elements, combined with OR by GetBuildingElements.
            return new List<ElementFilter>
            {
                new ElementCategoryFilter((BuiltInCategory)(-2000897)),
                new ElementCategoryFilter((BuiltInCategory)(-2000173)),
                new ElementCategoryFilter((BuiltInCategory)(-2000220)),
                new ElementCategoryFilter((BuiltInCategory)(-2000322)),
                new ElementCategoryFilter((BuiltInCategory)(-2006040)),
                new ElementCategoryFilter(BuiltInCategory.OST_Walls),
                new ElementCategoryFilter(BuiltInCategory.OST_Floors),
                new ElementCategoryFilter(BuiltInCategory.OST_Roofs),
                new ElementCategoryFilter(BuiltInCategory.OST_Windows),
                new ElementCategoryFilter(BuiltInCategory.OST_Doors),
                new ElementCategoryFilter(BuiltInCategory.OST_Mass),
                new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                new ElementCategoryFilter((BuiltInCategory)(-2000321)),
                new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels),
                new ElementCategoryFilter((BuiltInCategory)(-2000107)),
                new ElementCategoryFilter((BuiltInCategory)(-2000323)),
                new ElementCategoryFilter((BuiltInCategory)(-2000340)),
                new ElementCategoryFilter((BuiltInCategory)(-2000090)),
                new ElementCategoryFilter((BuiltInCategory)(-2000320)),
                new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions),
                new ElementCategoryFilter(BuiltInCategory.OST_Topography),
                new ElementCategoryFilter(BuiltInCategory.OST_AnalyticSurfaces),
                new ElementCategoryFilter(BuiltInCategory.OST_AnalyticSpaces),
                new ElementCategoryFilter((BuiltInCategory)(-2001393))
            };
        }
        public override List<DXBuildingElement> ExportBuilding()
        {
            var result = new List<DXBuildingElement>();

            try
            {
                // Takes a fresh element list as the queue. The helper below receives this list
                // too.
                _filteredList = GetBuildingElements();
                while (_filteredList.Any())
                {
                    if (SignalToStop)
                    {
                        SignalToStop = false;
                        break;
                    }

                    // Counting before the call lets progress include any elements the helper
                    // removes from the list, not just the current one.
                    var startCount = _filteredList.Count;
                    var currentElement = _filteredList.First();
                    try
                    {
                        // A null result means no DX element is added, but the element is still
                        // removed and counted below.
                        var newElement = _utils.ElementToDXBuildingElement(currentElement, _filteredList, true, null);

                        if(newElement != null) { result.Add(newElement); }
                    }
                    catch (Exception e)
                    {
                        _log.Error(e);
                    }
                    // Removal runs even after an exception. Without it, First() would return the
                    // same element forever and the loop would never end.
                    _filteredList.Remove(currentElement);
                    OnElementExported?.Invoke(startCount - _filteredList.Count);
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            return result;
        }

        public override List<DXLevel> ExportLevels()
        {
            var result = new List<DXLevel>();
            var levels = GetLevels();
            // Settings are read once for all levels. GroundPlane is compared by integer id value
            // alone, whatever document the level comes from.
            var settings = EnergyDataSettings.GetFromDocument(_mainDocument);

            foreach (var level in levels)
            {
                if (SignalToStop)
                {
                    SignalToStop = false;
                    break;
                }
                result.Add(new DXLevel
                {
                    Id = new Id
                    {
                        ElementId = level.Id.IntegerValue,
                        DocumentId = level.GetDocumentId(_documents)
                    },
                    Offset = level.Elevation,
                    LevelName = level.Name,
                    IsGroundFloorLevel =
                      settings.GroundPlane.IntegerValue == level.Id.IntegerValue
                });
                // One progress unit per level, which matches the level count in
                // GetTotalNumberOfElements.
                OnElementExported?.Invoke(1);
            }

            return result;
        }

    }
}

// Stand-in for the Revit host's API (Autodesk.Revit.DB.Analysis energy model): not Revit itself, only the members this
// code base calls. Revit derives the analytical spaces, surfaces and openings from the building; here the host puts
// them in the document (with the links marked "host's side") and a detailed model gathers them.
namespace Autodesk.Revit.DB.Analysis
{
    public enum AnalysisMode { ConceptualMasses, BuildingElements, ConceptualMassesAndBuildingElements }

    public enum gbXMLBuildingType { Office, Retail, School, Warehouse, Manufacturing, Hotel, Hospital, MultiFamily, SingleFamily }

    public enum gbXMLSurfaceType
    {
        InteriorWall, ExteriorWall, Roof, InteriorFloor, Shade, UndergroundWall, UndergroundSlab, Ceiling, Air,
        UndergroundCeiling, RaisedFloor, SlabOnGrade, FreestandingColumn, EmbeddedColumn
    }

    public enum EnergyAnalysisOpeningType { Door, Window, Skylight, Air }

    public enum EnergyModelType { SpatialElement, BuildingElement }

    public enum EnergyAnalysisDetailModelTier { NotComputed, Final, FirstLevelBoundaries, SecondLevelBoundaries }

    public class EnergyAnalysisDetailModelOptions
    {
        public EnergyModelType EnergyModelType { get; set; }
        public bool ExportMullions { get; set; }
        public bool IncludeShadingSurfaces { get; set; }
        public bool SimplifyCurtainSystems { get; set; }
        public EnergyAnalysisDetailModelTier Tier { get; set; }
    }

    public class EnergyAnalysisDetailModel : Element
    {
        public static EnergyAnalysisDetailModel Create(Document d, EnergyAnalysisDetailModelOptions o) =>
            d.Add(new EnergyAnalysisDetailModel { Name = "Energy Analysis Model" });

        // The latest model of the document.
        public static EnergyAnalysisDetailModel GetMainEnergyAnalysisDetailModel(Document d) =>
            d.Elements.OfType<EnergyAnalysisDetailModel>().LastOrDefault();

        public IList<EnergyAnalysisSpace> GetAnalyticalSpaces() => Document.Elements.OfType<EnergyAnalysisSpace>().ToList();

        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() => Document.Elements.OfType<EnergyAnalysisSurface>().ToList();
    }

    public class EnergyAnalysisSpace : Element
    {
        private double? _volume;

        internal override Category DefaultCategory => new Category(BuiltInCategory.OST_AnalyticSpaces);

        // Cubic feet: the volume of the space's solids, unless the host gives it.
        public double Volume
        {
            get => _volume ?? GeometryLeaves().OfType<Solid>().Sum(s => s.Volume);
            set => _volume = value;
        }

        // The same volume under its name up to Revit 2022.
        public double AnalyticalVolume => Volume;

        // The host's side: the outline of the space.
        public IList<Polyloop> Boundary { get; set; }

        public IList<Polyloop> GetBoundary() => Boundary;

        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() =>
            Document.Elements.OfType<EnergyAnalysisSurface>().Where(s => s.Space == this).ToList();
    }

    public class EnergyAnalysisSurface : Element
    {
        internal override Category DefaultCategory => new Category(BuiltInCategory.OST_AnalyticSurfaces);

        public gbXMLSurfaceType Type { get; set; }

        // The host's side: the space the surface bounds.
        public EnergyAnalysisSpace Space { get; set; }

        public EnergyAnalysisSpace GetAnalyticalSpace() => Space;

        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() =>
            Document.Elements.OfType<EnergyAnalysisOpening>().Where(o => o.Surface == this).ToList();
    }

    public class EnergyAnalysisOpening : Element
    {
        internal override Category DefaultCategory => new Category(BuiltInCategory.OST_GbXML_Opening);

        public EnergyAnalysisOpeningType OpeningType { get; set; }

        // The host's side: the surface the opening is in.
        public EnergyAnalysisSurface Surface { get; set; }
    }

    public class Polyloop : IDisposable
    {
        private readonly List<XYZ> _points;

        public Polyloop(IEnumerable<XYZ> points) { _points = points.ToList(); }

        public IList<XYZ> GetPoints() => _points.ToList();

        public void Dispose() { }
    }

    public class EnergyDataSettings : Element
    {
        public AnalysisMode AnalysisType { get; set; }
        public gbXMLBuildingType BuildingType { get; set; }
        public double CoreOffset { get; set; }
        public bool DividePerimeter { get; set; }
        public ElementId GroundPlane { get; set; } = ElementId.InvalidElementId;
        public double PercentageGlazing { get; set; }
        public ElementId ProjectPhase { get; set; } = ElementId.InvalidElementId;
        public double ShadeDepth { get; set; }

        // The document's settings, made on first use as Revit has them in every project.
        public static EnergyDataSettings GetFromDocument(Document d) =>
            d.Elements.OfType<EnergyDataSettings>().FirstOrDefault() ?? d.Add(new EnergyDataSettings());

        internal override Parameter BoundParameter(BuiltInParameter p) => p == BuiltInParameter.ANALYTICAL_ENERGY_MODEL_CREATE_PHASE
            ? new Parameter(this, p, null, () => ProjectPhase, v => ProjectPhase = (ElementId)v)
            : null;
    }
}

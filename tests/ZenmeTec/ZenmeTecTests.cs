using System.Globalization;
using System.IO;
using System.Threading;
using ClipperLib;
using Autodesk.Revit.DB;
using DorneVex.Utils;
using NLog;
using Xunit;
using ZenmeTec.Model;
using ZenmeTec.Persistance;
using ZenmeTec.Revit;
using ZenmeTec.Utils;
using ZenmeTec.Utils.AppSettings;
using ZenmeTec.ViewModels;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Tests.ZenmeTec;

// The persistence stores are files under LocalApplicationData, keyed by the document title; each test uses its own title.
public class ZenmeTecTests
{
    private const double SQUARE_METRES_PER_SQUARE_FOOT = 0.09290304;
    private static readonly Logger Log = LogManager.GetLogger("Tests");

    public ZenmeTecTests()
    {
        Directory.CreateDirectory(PersistenceSettings.RENVOLIN_GLAZING_CACHE_FOLDER);
        Constants.ModelName = "ZenmeTec tests " + System.Guid.NewGuid().ToString("N");
        FPConvert.IsMetric = true;
    }

    // A document with a basic wall facing north along X holding a 4 ft x 5 ft window, and a straight curtain wall
    // facing west along Y (20 ft long, 10 ft high) holding one 20 ft x 10 ft panel.
    private static (Document Document, FamilyInstance Window, Wall CurtainWall, Panel Panel) BuildDocument()
    {
        var document = new Document(new Application(), Constants.ModelName);

        var basicWall = document.Add(new Wall { WallType = document.Add(new WallType { Kind = WallKind.Basic }), Location = new LocationCurve(Line.CreateBound(new XYZ(10, 0, 0), new XYZ(30, 0, 0))) });
        var windowType = document.Add(new FamilySymbol { Name = "1200 x 1500", FamilyName = "Fixed, single", Category = new Category(BuiltInCategory.OST_Windows) });
        var window = document.Add(new FamilyInstance { Host = basicWall, Symbol = windowType, Location = new LocationPoint(new XYZ(20, 0, 0)) });
        window.AddParameter(BuiltInParameter.FAMILY_WIDTH_PARAM, 4.0);
        window.AddParameter(BuiltInParameter.FAMILY_HEIGHT_PARAM, 5.0);
        window.AddParameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, 3.0);

        var curtainWall = document.Add(new Wall
        {
            Name = "Curtain Wall 1",
            WallType = document.Add(new WallType { Kind = WallKind.Curtain, Function = WallFunction.Exterior }),
            Location = new LocationCurve(Line.CreateBound(new XYZ(0, 0, 0), new XYZ(0, 20, 0))),
            Geometry = new GeometryElement(new[] { Box(new XYZ(-0.1, 0, 0), new XYZ(0.1, 20, 10)) })
        });
        var panel = document.Add(new Panel { Host = curtainWall, Symbol = document.Add(new FamilySymbol { Name = "Glazed", FamilyName = "System Panel" }) });
        panel.AddParameter(BuiltInParameter.HOST_AREA_COMPUTED, 200.0);

        return (document, window, curtainWall, panel);
    }

    private static Solid Box(XYZ min, XYZ max)
    {
        var corners = new[] { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) };
        var loop = CurveLoop.Create(corners.Select((p, i) => (Curve)Line.CreateBound(p, corners[(i + 1) % 4])).ToList());
        return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, max.Z - min.Z);
    }

    // A rectangle from (x, y), in the millimetres of the projected polygons.
    private static List<List<IntPoint>> Rectangle(long x, long y, long width, long height) =>
        new List<List<IntPoint>> { new List<IntPoint> { new IntPoint(x, y), new IntPoint(x + width, y), new IntPoint(x + width, y + height), new IntPoint(x, y + height) } };

    [Fact]
    public void FindsTheWindowAndTheCurtainWallPanelWithTheirAreasOrientationAndPlane()
    {
        var (document, window, curtainWall, panel) = BuildDocument();

        Assert.Equal(new[] { window.Id }, RevitUtils.GetWindows(document).Select(w => w.Id));
        // The 4 ft x 5 ft opening the window cuts: 20 ft² = 1.858 m².
        var opening = RevitUtils.GetOpeningDimensionsWindows(window, window.Host, Log, document);
        Assert.Equal(20 * SQUARE_METRES_PER_SQUARE_FOOT, opening.Area, 6);

        var found = ModelUtils.GetCurtainWalls(document, Log).Single();
        Assert.Equal((curtainWall.Id, "Curtain Wall 1", true), (found.WallId, found.Name, found.WallIsStraight));
        // Its exterior side, 20 ft x 10 ft = 18.58 m², faces west (270° from north).
        Assert.Equal(200 * SQUARE_METRES_PER_SQUARE_FOOT, found.Area, 6);
        Assert.Equal(("West", 270.0), (found.Orientation.Name, found.Orientation.Angle));
        var foundPanel = found.Panels.Single();
        Assert.Equal((panel.Id, curtainWall.Id, "System Panel", false), (foundPanel.PanelId, foundPanel.HostId, foundPanel.FamilySymbolName, foundPanel.HasSubPanels));
        Assert.Equal(200 * SQUARE_METRES_PER_SQUARE_FOOT, foundPanel.Opening.Area, 6);

        // The straight wall's reference plane faces west 5 ft in front of the middle of the wall.
        var panelPlanes = new Dictionary<ElementId, Plane>();
        var wallPlanes = new Dictionary<ElementId, Plane>();
        ModelUtils.GetCurtainWallPanelPlanes(document, new List<GACurtainWall> { found }, panelPlanes, wallPlanes, Log);
        Assert.Empty(panelPlanes);
        Assert.True(wallPlanes[curtainWall.Id].Normal.IsAlmostEqualTo(new XYZ(-1, 0, 0)));
        Assert.True(wallPlanes[curtainWall.Id].Origin.IsAlmostEqualTo(new XYZ(-5, 10, 5)));
    }

    [Fact]
    public void ExportsTheFoundWindowAsCsvWhateverTheCulture()
    {
        var (document, window, _, _) = BuildDocument();
        var opening = RevitUtils.GetOpeningDimensionsWindows(window, window.Host, Log, document);
        string path = Path.Combine(Path.GetTempPath(), Constants.ModelName + ".csv");
        var culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var csv = new CsvExport(",", true);
            csv.AddRow();
            csv["Revit Id"] = window.Id;
            csv["Family Symbol Name"] = window.Symbol.FamilyName;
            csv["Opening Area (m²)"] = opening.Area;
            csv.AddRow();
            csv["Material Name"] = "Glass \"clear\"";
            csv.ExportToFile(path);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        Assert.Equal(new[]
        {
            "Revit Id,Family Symbol Name,Opening Area (m²),Material Name",
            window.Id.IntegerValue + ",\"Fixed, single\",1.8580608,",
            ",,,\"Glass \"\"clear\"\"\""
        }, System.IO.File.ReadAllLines(path));
        System.IO.File.Delete(path);
    }

    [Fact]
    public void ZonePolygonsUniteAndSubtractThroughClipper()
    {
        // Two 2 m² rectangles overlapping by 1 m².
        var a = Rectangle(0, 0, 2000, 1000);
        var b = Rectangle(1000, 0, 2000, 1000);
        ClipperUtils.ClipPolygons(a, b, ClipType.ctUnion, out double union);
        ClipperUtils.ClipPolygons(a, b, ClipType.ctDifference, out double difference);
        ClipperUtils.ClipPolygons(a, b, ClipType.ctIntersection, out double intersection);
        Assert.Equal((3.0, 1.0, 1.0), (union, difference, intersection));

        // A 2 m x 2 m face with a 1 m x 1 m opening (a hole runs the other way round) has 3 m².
        var face = Rectangle(0, 0, 2000, 2000);
        face.Add(Rectangle(500, 500, 1000, 1000)[0].AsEnumerable().Reverse().ToList());
        Assert.Equal(3.0, ClipperUtils.GetAreaOfPolygons(face), 9);

        // The centre of panel of a 1 m x 2 m zone lies 63.5 mm inside its edges: 0.873 m x 1.873 m.
        Assert.Equal(0.873 * 1.873, ClipperUtils.GetAreaOfPolygons(ClipperUtils.GetPolygonOffset(Rectangle(0, 0, 1000, 2000), 63.5)), 9);

        // An occluded face loses what each nearer face covers, until nothing is exposed.
        var occluded = new GAPolygon(1, a);
        occluded.SubtractPolygon(Rectangle(0, 0, 1000, 1000));
        Assert.Equal((2.0, 1.0, true), (occluded.FullArea, occluded.ExposedArea, occluded.HasExposedArea));
        occluded.SubtractPolygon(Rectangle(1000, 0, 1000, 1000));
        Assert.False(occluded.HasExposedArea);
    }

    [Fact]
    public void OverridesAreSavedPerDocumentAndReadBack()
    {
        // A larger opening area for a window type is kept and read back by the next opening of that type.
        var opening = new OpeningDimension(1.5, 1.0, 1.5, "Type A");
        opening.OverrideArea("Type A", 2.0);
        Assert.Equal((2.0, true), (opening.Area, opening.IsAreaOverridden));
        Assert.Equal(2.0, new OpeningDimension(1.5, 1.0, 1.5, "Type A").Area);

        // Excluded materials.
        PersistenceUtils.Save(Constants.ModelName, CollectionType.ExcludedMaterials, new Dictionary<string, bool> { ["Sealant"] = true, ["Glass"] = false }, Log);
        Assert.Equal(new Dictionary<string, bool> { ["Sealant"] = true, ["Glass"] = false }, PersistenceUtils.Load(Constants.ModelName, CollectionType.ExcludedMaterials, Log));

        // A material's category and U-value, set as the user does.
        var material = new GAMaterial(7, "Glass", Constants.ModelName);
        material.Category = Constants.MaterialCategory.GlazedUnit;
        material.U_Value = 1.1;
        var saved = PersistenceUtils.LoadMaterials(Constants.ModelName).Single();
        Assert.Equal(("Glass", Constants.MaterialCategory.GlazedUnit, 1.1, true, true), (saved.Name, saved.Category, saved.U_Value, saved.IsGlazed, saved.IsAssigned));
    }

    [Fact]
    public void AValueTypedInImperialUnitsIsStoredAlsoWhenItsNumberIsTheStoredMetricOne()
    {
        var material = new GAMaterial(8, "Brick", Constants.ModelName);
        material.R_Value = 0.5;
        material.U_Value = 1.1;
        FPConvert.IsMetric = false;
        try
        {
            material.R_Value = 0.5;
            material.U_Value = 1.1;
            Assert.Equal((0.5, 1.1), (System.Math.Round(material.R_Value, 9), System.Math.Round(material.U_Value, 9)));
        }
        finally
        {
            FPConvert.IsMetric = true;
        }
    }

    [Fact]
    public void AnAngleOnASectorBoundaryTakesTheSectorThatStartsThere()
    {
        var onBoundary = Orientation.ExtractOrientation(11.25);
        Assert.Equal(("North North East", "NNE", 1), (onBoundary.Name, onBoundary.ShortString, onBoundary.Number));
        Assert.Equal("North East", Orientation.ExtractOrientation(33.75).Name);
    }

    [Fact]
    public void AZoneHasACentreAndAnEdgeBandAndItsEdgeOverridesAreReadBackForTheDocument()
    {
        // A 1 m x 2 m zone: its centre lies 63.5 mm inside the edges; the band around it is shared by 63.5 mm strips,
        // the top and bottom ones as wide as the zone, the side ones between them (1.873 m).
        var zone = new GAZone("Glass 1", 1, Rectangle(0, 0, 1000, 2000), null);
        Assert.Equal(2.0, zone.Area, 9);
        Assert.Equal(0.873 * 1.873, zone.AreaCOP, 9);
        Assert.Equal((0.0635, 0.0635 * 1.873), (System.Math.Round(zone.EOPArea_Top, 9), System.Math.Round(zone.EOPArea_Left, 9)));
        // Framed sides lose heat over their strip at the default edge U-value, and along their length at the default psi.
        Assert.Equal(zone.AreaEOP * 5.678263, zone.GetEOPTotals(Log), 9);
        Assert.Equal(6 * 0.1, zone.GetPsiResults(Log), 9);

        zone.Boundary_Left.EdgeOfBoundary_UV_Internal = 3.2;
        zone.Boundary_Left.PsiValue = 0.5;

        var reopened = new GAZone("Glass 1", 1, Rectangle(0, 0, 1000, 2000), null);
        reopened.UpdateZone(PersistenceUtils.LoadZones().Single(z => z.Id == reopened.Id));
        Assert.Equal((3.2, 0.29), (reopened.Boundary_Left.EdgeOfBoundary_UV_Internal, reopened.Boundary_Left.PsiValue));
        Assert.Equal(zone.AreaEOP * 5.678263 + zone.EOPArea_Left * (3.2 - 5.678263), reopened.GetEOPTotals(Log), 9);
        Assert.Equal((1 + 1 + 2) * 0.1 + 2 * 0.29, reopened.GetPsiResults(Log), 9);
    }

    [Fact]
    public void AnOpeningAreaOverrideNoLargerThanTheOpeningIsRefused()
    {
        var opening = new OpeningDimension(1.5, 1.0, 1.5, "Type B");
        opening.OverrideArea("Type B", 1.2);
        Assert.Equal((1.5, false), (opening.Area, opening.IsAreaOverridden));
        Assert.False(new OpeningDimension(1.5, 1.0, 1.5, "Type B").IsAreaOverridden);
    }

    [Fact]
    public void OptionsAreSavedWhenTheOptionsDialogCloses()
    {
        bool closed = false;
        var options = new OptionsVM(2, 3, 66) { EnableDebugLogging = true, OnClose = () => closed = true };
        options.Options.CalculationBasis = GAOptionsModel.LINEAR_HEAT_LOSS;
        try
        {
            options.CloseCommand.Execute(null);

            Assert.True(closed);
            string saved = System.IO.File.ReadAllText(PersistenceSettings.RENVOLIN_GLAZING_CACHE_FOLDER + @"\GAOptions.xml");
            Assert.Contains("<CalculationBasis>Linear Heat Loss</CalculationBasis>", saved);
            Assert.Contains("<DebugLevelLogging>true</DebugLevelLogging>", saved);
        }
        finally
        {
            options.Options.CalculationBasis = GAOptionsModel.AREA_HEAT_LOSS;
            options.EnableDebugLogging = false;
            GAOptions.Instance.Save();
        }
    }
}

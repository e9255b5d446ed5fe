using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common_Revit;
using Common_Revit.Model;
using Common_Revit.Transactions;
using DorneVex.Model;
using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElsaFen.Utils.AddGlazingUtils;
using ElsaFen.ViewModel;
using GlassDatabase.tools;
using Xunit;

namespace Tests.ElsaFen;

public class ElsaFenTests
{
    readonly Application _application = new Application();
    readonly Document _document;
    readonly UIApplication _uiApplication;
    readonly RevitTransactionManager _transactions;
    readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

    public ElsaFenTests()
    {
        _document = new Document(_application, "Offices");
        _uiApplication = new UIApplication(_application) { ActiveUIDocument = new UIDocument(_document) };
        StaticRevitData.Application = _uiApplication;
        _transactions = new RevitTransactionManager
        {
            Documents = new List<FPDocument> { new() { DocumentId = 1, IsMainDocument = true, Document = _document } }
        };
    }

    static T Call<T>(object target, Type type, string method, params object[] args) =>
        (T)type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);

    // The detailed command as the ribbon starts it: a fresh building, and the shared command's navigation
    // opens this add-in's own splash screen, main window, tab menu and quick fix window.
    [Fact]
    public void DetailedCommandStartsWithAFreshBuildingAndNavigatesToItsOwnViewModels()
    {
        var previous = new FPBuildingModel();
        StaticBuildingData.Building = previous;

        var main = new global::ElsaFen.Main();
        Call<object>(main, typeof(global::CyreNia.Main), "SetNavigationAssemblies");

        Assert.NotSame(previous, StaticBuildingData.Building);
        Assert.NotNull(StaticBuildingData.Building);
        var navigation = NavigationService.Instance;
        Assert.Equal(typeof(SplashscreenVM), navigation.ResolveType(typeof(global::CyreNia.ViewModel.SplashscreenVM)));
        Assert.Equal(typeof(MainVM), navigation.ResolveType(typeof(global::CyreNia.ViewModel.MainVM)));
        Assert.Equal(typeof(BuildingQuickFixVM), navigation.ResolveType(typeof(global::ElroRia.ViewModel.BuildingQuickFixVM)));
    }

    // Add windows: the windows computed for the chosen wall are created in the document by the queued
    // transaction that runs when Revit is idle, which then queues giving them a type with the chosen glass.
    [Fact]
    public void WindowsAreCreatedOnTheChosenWallByTheQueuedTransaction()
    {
        var level = _document.Add(new Level { Name = "Ground", Elevation = 0 });
        _document.Add(new WallType { Name = "Exterior", Kind = WallKind.Basic });
        var wall = Wall.Create(_document, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(30, 0, 0)), level.Id, false);
        var symbol = _document.Add(new FamilySymbol
        {
            FamilyName = "ElroRiaWindowFamily", Name = "Fixed", Category = new Category(BuiltInCategory.OST_Windows)
        });
        var glass = new GlassModel { _id = "g1", name = "Clear 6mm", uv = 5.7, vlt = 0.88, shgc = new List<Shgc>() };
        var windows = new[] { 6.0, 12.0 }.Select(x => new NewRenvoLinWindowInstance
        {
            // Viewer coordinates: Y up, Z towards the viewer (minus Revit's Y).
            InsertionPoint = new XYZ(x, 3, 0), Wall = wall, FamilySymbol = symbol, GlassSpecification = glass,
            CillHeight = 2.5, Width = 4, Height = 5
        }).ToList();

        var command = new global::ElsaFen.Main { TransactionManager = _transactions };
        _uiApplication.Idling += (EventHandler<IdlingEventArgs>)typeof(global::CyreNia.Main)
            .GetMethod("Application_Idling", BindingFlags.Instance | BindingFlags.NonPublic)
            .CreateDelegate(typeof(EventHandler<IdlingEventArgs>), command);
        var addWindows = (AddWindowsVM)FormatterServices.GetUninitializedObject(typeof(AddWindowsVM));
        typeof(AddWindowsVM).GetField("_transactionManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(addWindows, _transactions);
        var committed = new List<string>();
        _transactions.TransactionCommited = committed.Add;
        _transactions.AddToTransactionQueue(new RevitTransaction("Create a new window instance",
            app => Call<object>(addWindows, typeof(AddWindowsVM), "AddWindowsToSelectedSurfaces", app, windows)));

        var constructions = new ConstructionsXML(_log).GetFilePath();
        var constructionsExisted = File.Exists(constructions);
        try
        {
            _uiApplication.RaiseIdling();
        }
        finally
        {
            if (!constructionsExisted) File.Delete(constructions);
        }

        Assert.Equal(new[] { "Create a new window instance" }, committed);
        Assert.Single(_transactions.TransactionQueue);
        var created = new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
        Assert.Equal(2, created.Count);
        Assert.All(created, i => Assert.Same(wall, i.Host));
        Assert.True(symbol.IsActive);
        Assert.Equal(new[] { (6.0, 0.0, 3.0), (12.0, 0.0, 3.0) },
            created.Select(i => ((LocationPoint)i.Location).Point).Select(p => (p.X, p.Y, p.Z)));
        Assert.All(created, i => Assert.Equal(2.5, i.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM).AsDouble()));
    }

    FamilySymbol Panel(string name, double uValue, double visibleTransmittance, double solarHeatGain)
    {
        var panel = _document.Add(new FamilySymbol { FamilyName = "System Panel", Name = name, Category = new Category(BuiltInCategory.OST_CurtainWallPanels) });
        panel.AddParameter(BuiltInParameter.ANALYTICAL_HEAT_TRANSFER_COEFFICIENT, uValue);
        panel.AddParameter(BuiltInParameter.ANALYTICAL_VISUAL_LIGHT_TRANSMITTANCE, visibleTransmittance);
        panel.AddParameter(BuiltInParameter.ANALYTICAL_SOLAR_HEAT_GAIN_COEFFICIENT, solarHeatGain);
        return panel;
    }

    // Add curtain walls: the glazed and solid panels and the mullions to choose from come from the
    // document's families, with what the calculation reads from them.
    [Fact]
    public void CurtainWallPanelAndMullionSpecificationsComeFromTheDocumentsFamilies()
    {
        Panel("Glazed", 1.4, 0.7, 0.4);
        Panel("Solid", 0.3, 0, 0);
        Panel("Without analytical data", 0, 0.5, 0.5);
        var mullion = _document.Add(new FamilySymbol { FamilyName = "Rectangular Mullion", Name = "50 x 150", Category = new Category(BuiltInCategory.OST_CurtainWallMullions) });
        mullion.AddParameter(BuiltInParameter.RECT_MULLION_WIDTH1, 0.08);
        mullion.AddParameter(BuiltInParameter.RECT_MULLION_WIDTH2, 0.08);

        var panels = CreationUtils.GetPanelSpecifications(_document, _log);
        var mullions = CreationUtils.GetMullionSpecifications(_document, _log);

        Assert.Equal(new[] { ("System Panel Glazed", true, 0.4, 0.7), ("System Panel Solid", false, 0.0, 0.0) },
            panels.Select(i => (i.Name, i.IsGlazed, i.SolarTransmittance, i.DiffusedTransmittance)));
        var specification = Assert.Single(mullions);
        Assert.Equal(("Rectangular Mullion 50 x 150", mullion.Id, 0.16), (specification.Name, specification.RevitId, specification.Width));
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    // Add curtain walls by percentage opening: a target that needs more than the cill can give brings the cill
    // down to the floor and raises the head, and the wall keeps the whole cill part, so it has the target area.
    [Fact]
    public void PercentageOpeningBeyondTheCillGivesAWallFromTheFloorWithTheTargetArea()
    {
        var model = new NewRenvoLinCurtainWallInstance { CillHeight = 900, HeadHeight = 2400, TargetPercentageGlazing = 80 };
        var surface = (CurtainWallPoints)FormatterServices.GetUninitializedObject(typeof(CurtainWallPoints));
        Set(surface, "<Height>k__BackingField", 3000.0);
        // The group's constructor reads the surface model, whose WPF-typed members Mono can't load.
        var group = (CurtainWallGroup)FormatterServices.GetUninitializedObject(typeof(CurtainWallGroup));
        Set(group, "<CreationModel>k__BackingField", model);
        Set(group, "_verticalOrder", new Dictionary<int, int> { { 0, 0 } });
        Set(group, "<GroupSurfacesPoints>k__BackingField", new List<CurtainWallPoints> { surface });
        Set(group, "<SurfaceGroupHeight>k__BackingField", 3000.0);
        Set(group, "<SurfaceGroupWidth>k__BackingField", 5000.0);

        group.CalculateSurfaceOpenings_PercentageOpening();

        // 80 % of a 5 m by 3 m surface is 12 m², on the widest wall the surface allows (5 m less 0.5 m).
        Assert.Equal((4500.0, 0.0), (model.Width, model.CillHeight));
        Assert.Equal(12e6, model.Width * model.Height, 3);
    }

    // A document without usable curtain wall families: what is missing is kept as initialisation errors for the user.
    [Fact]
    public void MissingCurtainWallFamiliesAreInitialisationErrors()
    {
        Panel("Glazed", 1.4, 0.7, 0.4);
        CreationUtils.VMErrors?.Clear();

        CreationUtils.GetPanelSpecifications(_document, _log);
        CreationUtils.GetMullionSpecifications(_document, _log);

        Assert.Equal(new[] { "Model Error. No Analytical Parameters found for Solid Panels", "Model Error. No Mullion Families found." },
            CreationUtils.VMErrors.Select(i => i.Title));
    }
}

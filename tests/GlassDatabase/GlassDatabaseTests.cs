/*
 * Tests the glass database add-in's view models and tools. The catalogue and the synchroniser read
 * glass from the local web service replacement, while the chart and list view models filter, order
 * and select that glass between them. The import writes a glass straight into a constructions XML
 * file and queues the Revit side, which runs on idle. Each test points the services host at the
 * shared local server and replaces AppInit.Instance and StaticRevitData.Application with its own
 * objects before doing anything else.
 */
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common_Revit;
using Common_Revit.Enums;
using Common_Revit.Model;
using Common_Revit.Objects;
using Common_Revit.Transactions;
using DorneVex;
using DorneVex.Model;
using DorneVex.Objects.ApiObjects;
using GlassDatabase.model;
using GlassDatabase.tools;
using GlassDatabase.tools.enums;
using GlassDatabase.viewModel;
using NLog;
using Tests.Helpers;
using Xunit;

namespace Tests.GlassDatabase;

/// <summary>
/// Sharing the web services collection puts these tests on the same fixture and local server as the
/// other service tests.
/// </summary>
[Collection(WebServicesCollection.Name)]
public class GlassDatabaseTests
{
    /// <summary>
    /// Gives AppInit.Instance a fixed install folder for any code here that asks it for one.
    /// </summary>
    class TestAppInit : AppInit
    {
        public override string InstallFolderPath => "/glass-database-tests/";
    }

    readonly Application _application = new Application();
    readonly Document _document;
    readonly UIApplication _uiApplication;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh document and
    /// application, and the host is set before any client is created.
    /// </summary>
    public GlassDatabaseTests(WebServicesFixture services)
    {
        services.Use();
        AppInit.Instance = new TestAppInit();
        _document = new Document(_application, "Tower");
        _uiApplication = new UIApplication(_application) { ActiveUIDocument = new UIDocument(_document) };
        StaticRevitData.Application = _uiApplication;
    }

    /// <summary>
    /// Each glass gets one SHGC value at angle 0, a description built from its name, a single
    /// "Generic" vendor and the given regions.
    /// </summary>
    static GlassModel Glass(string id, string name, double uv, double shgc, double vlt, bool epd, params string[] regions) => new()
    {
        _id = id, name = name, description = name + " glazing", uv = uv, vlt = vlt, epd = epd, source = "database",
        shgc = new List<Shgc> { new() { angle = 0, value = shgc } }, regions = regions.ToList(),
        vendor = new List<Vendor> { new() { name = "Generic" } }
    };

    [Fact]
    public void CatalogueLoadsTheGlassServiceListsTheProjectRegionAndSharesTheSelectionWithTheChart()
    {
        var linc = new LincVM();

        // The order matters: load, then set the region from the project's coordinates, then fetch
        // the data; 48.2, 16.4 makes Europe the selected region.
        linc.Load();
        linc.GetRegionalizedGlass(48.2, 16.4);
        linc.GetData();

        Assert.Equal(new[] { "North America", "Europe", "Australia" }, linc.GlassVM.Regions);
        Assert.Equal(new[] { "Europe" }, linc.GlassVM.SelectedRegions);
        // AllGlasses keeps all five glasses the service returned, while the list and the chart
        // hold only the three that are shown.
        Assert.Equal(5, linc.GlassVM.AllGlasses.Count);
        Assert.Equal(new[] { "Clear double 6-16-6", "Low-e double 6-16-6 argon", "Triple low-e 4-12-4-12-4 krypton" },
            linc.GlassVM.Items.Select(i => i.name).OrderBy(i => i));
        Assert.Equal(3, linc.ChartVM.Items.Count);

        // The dot is found by its glass's U-value; selecting it on the chart sets the list's
        // selection.
        var dot = linc.ChartVM.Items.Single(i => ((GlassModel)i.Item).uv == 1.1);
        linc.ChartVM.OnItemSelected(dot);
        Assert.Equal("Low-e double 6-16-6 argon", linc.GlassVM.SelectedGlass.name);

        GlassModel marked = null;
        // This checks the other direction: setting the list's SelectedGlass raises OnSelectItem
        // for the chart.
        linc.ChartVM.OnSelectItem += glass => marked = glass;
        linc.GlassVM.SelectedGlass = linc.GlassVM.Items.Single(i => i.uv == 0.6);
        Assert.Equal("Triple low-e 4-12-4-12-4 krypton", marked.name);

        // Deselecting the dot clears the list's selection and leaves the chart nothing to mark.
        linc.ChartVM.OnItemSelected(null);
        Assert.Null(linc.GlassVM.SelectedGlass);
        // marked still holds the triple glazing, so no null reached the handler when the selection
        // was cleared.
        Assert.NotNull(marked);

        // With its pagination on, the chart shows the last page the service gave (here the one page of all five).
        linc.ChartVM.ChartPagination = true;
        Assert.Equal(5, linc.ChartVM.Items.Count);
    }

    [Fact]
    public void TheChartMarksTheSelectedWindowAtItsValuesOnTheAxesChosenAfterIt()
    {
        // A window type with all three analytical parameters; the chart is given an instance of
        // it.
        var type = _document.Add(new FamilySymbol { Name = "Fixed 1200", FamilyName = "Window" });
        type.AddParameter(BuiltInParameter.ANALYTICAL_HEAT_TRANSFER_COEFFICIENT, 1.1);
        type.AddParameter(BuiltInParameter.ANALYTICAL_SOLAR_HEAT_GAIN_COEFFICIENT, 0.62);
        type.AddParameter(BuiltInParameter.ANALYTICAL_VISUAL_LIGHT_TRANSMITTANCE, 0.78);
        var chart = new ChartViewModel { SelectedFamily = _document.Add(new FamilyInstance { Symbol = type }) };

        // The axes are chosen after the family, and the marked point follows them: X is the SHGC
        // 0.62 and Y is the U-value 1.1.
        chart.XSelection = ChartSelectionEnum.shgc;
        chart.YSelection = ChartSelectionEnum.uv;

        Assert.Equal(0.62, chart.MarkedItem.ValueX);
        Assert.Equal(1.1, chart.MarkedItem.ValueY);
    }

    [Fact]
    public void ChartPaginationSwitchedOnBeforeAnyPageCameKeepsTheWholeList()
    {
        var chart = new ChartViewModel();
        chart.SetList(new List<GlassModel> { Glass("g1", "Clear", 2.7, 0.76, 0.8, false), Glass("g2", "Low-e", 1.1, 0.62, 0.78, false) });

        // No page has arrived yet, so the two glasses from SetList stay in Items.
        chart.ChartPagination = true;

        Assert.Equal(2, chart.Items.Count);
    }

    [Fact]
    public void SearchAndFiltersNarrowTheListAndASearchThatMatchesNothingEmptiesIt()
    {
        var list = new GlassViewModel();
        list.AddGlasses(new[]
        {
            Glass("1", "Clear double", 2.8, 0.76, 0.81, false, "Europe"),
            Glass("2", "Low-e argon", 1.1, 0.62, 0.78, true, "Europe"),
            Glass("3", "Solar control", 1.6, 0.38, 0.6, true, "North America"),
            Glass("4", "Single clear", 5.8, 0.86, 0.88, false, "Australia")
        });
        Assert.Equal(4, list.Items.Count);

        // The name search ignores case: "clear" matches both "Clear double" and "Single clear".
        list.SearchBy = SearchByEnum.Name;
        list.SearchText = "clear";
        Assert.Equal(new[] { "1", "4" }, list.Items.Select(i => i._id));

        // Setting a range, or the EPD filter, filters the list at once.
        list.UValueTo = 3;
        Assert.Equal(new[] { "1" }, list.Items.Select(i => i._id));

        // With the search cleared and the EPD filter on, only glasses 2 and 3 remain. The U-value
        // limit of 3 still applies, and both are under it.
        list.SearchText = null;
        list.IsEpdFiltered = true;
        list.EPD = true;
        Assert.Equal(new[] { "2", "3" }, list.Items.Select(i => i._id));
        list.SelectedRegions = new List<string> { "Europe" };
        Assert.Equal(new[] { "2" }, list.Items.Select(i => i._id));

        list.SelectedRegions = null;
        // Sorting descending by U-value puts 3 (1.6) before 2 (1.1).
        list.Order(OrderTypeEnum.Descending, OrderByEnum.UV);
        Assert.Equal(new[] { "3", "2" }, list.Items.Select(i => i._id));

        list.SearchBy = SearchByEnum.Anything;
        list.SearchText = "nothing like this";
        Assert.Empty(list.Items);
    }

    [Fact]
    public void ImportWritesTheGlassIntoAConstructionsFileAndOnIdleIntoTheWindowTypeThenReportsIt()
    {
        var log = LogManager.GetLogger("import");
        var type = _document.Add(new FamilySymbol { Name = "Fixed 1200", FamilyName = "Window" });
        var construction = type.AddParameter(BuiltInParameter.ANALYTIC_CONSTRUCTION_LOOKUP_TABLE, "");
        var window = _document.Add(new FamilyInstance { Symbol = type });
        var manager = new RevitTransactionManager
        {
            Documents = new List<FPDocument> { new() { DocumentId = 1, IsMainDocument = true, Document = _document } }
        };
        // Each idling event dequeues and runs at most one transaction, so every RaiseIdling
        // advances the queue by one step.
        _uiApplication.Idling += (s, e) =>
        {
            if (manager.TransactionQueue.Count > 0)
                manager.RunSingleTransaction((UIApplication)s, manager.TransactionQueue.Dequeue());
        };

        // Revit's constructions file with a wall construction and an older version of the glass.
        var file = new ConstructionsXML(log).GetFilePath();
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        // The file has a wall construction and an older WindowType with the same id g1. The import
        // must replace that window type and leave the construction untouched.
        File.WriteAllText(file, "<gbXML><Construction id=\"wall-1\"><Name>Generic wall</Name><Cost costType=\"MaterialCost\">12.5</Cost></Construction>" +
            "<WindowType id=\"g1\" openingType=\"Window\"><Name>Old name</Name><U-value unit=\"WPerSquareMeterK\">5</U-value></WindowType></gbXML>");
        // The local properties file remembers the type as waiting for a reload of Revit.
        StaticInit.DocumentTitle = "Tower";
        var localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        Directory.CreateDirectory(Path.Combine(localFolder, "ElroRia"));
        // This entry for the type's symbol id has to be gone once the update has run.
        var properties = new PropertiesJsonFile();
        properties.AddObjects(new List<FPPropertyModel> { new() { SymbolId = type.Id.IntegerValue, Name = "Old name" } });
        Assert.NotNull(properties.GetItem());

        try
        {
            var import = new GlassImport(manager);
            List<UpdateRevitStatusObject> statuses = null;
            import.ItemsUpdated = items => statuses = items;
            var glass = Glass("g1", "Low-e argon", 1.1, 0.62, 0.78, true, "Europe");

            import.Import(glass, window);

            var windowType = XDocument.Load(file).Root.Elements("WindowType").Single();
            Assert.Equal("Low-e argon", windowType.Element("Name").Value);
            Assert.Equal("1.1", windowType.Element("U-value").Value);
            Assert.Equal("0.62", windowType.Element("SolarHeatGainCoeff").Value);
            Assert.Equal("0.78", windowType.Element("Transmittance").Value);
            Assert.Equal("wall-1", XDocument.Load(file).Root.Element("Construction").Attribute("id").Value);
            Assert.Equal("12.5", XDocument.Load(file).Root.Element("Construction").Element("Cost").Value);
            // Before any idle event the file is already written, but the Revit parameter is still
            // empty and nothing has been reported.
            Assert.Equal("", construction.AsString());
            Assert.Null(statuses);

            _uiApplication.RaiseIdling();

            // The one queued transaction has written the glass name into the type's construction
            // lookup parameter.
            Assert.Equal("Low-e argon", construction.AsString());
            var status = Assert.Single(statuses);
            Assert.Equal(UpdateRevitEnum.Updated, status.Status);
            Assert.Equal("Fixed 1200", status.FamilyTypeName);
            Assert.Null(properties.GetItem());

            // Duplicating onto a type of the glass's name that already exists moves the window to it and reports it.
            var glassType = _document.Add(new FamilySymbol { Name = "Fixed 1200 - Low-e argon", FamilyName = "Window" });
            glassType.AddParameter(BuiltInParameter.ANALYTIC_CONSTRUCTION_LOOKUP_TABLE, "Low-e argon");
            statuses = null;
            import.ImportAndDuplicate(glass, new List<FamilyInstance> { window });
            // Two idling events run up to two queued transactions, one per event.
            _uiApplication.RaiseIdling();
            _uiApplication.RaiseIdling();
            Assert.Same(glassType, window.Symbol);
            Assert.Equal("Fixed 1200 - Low-e argon", Assert.Single(statuses).FamilyTypeName);
        }
        finally
        {
            // The constructions file is removed even when an assertion fails.
            File.Delete(file);
        }
    }

    [Fact]
    public void SynchroniserQueryGetsTheWholeDatabasePageByPageAndAnUnknownRegionIsAnError()
    {
        var synchronizer = new GlassDbSynchronizer(LogManager.GetLogger("sync"));
        // DataFilterModel is non-public and is read by reflection; two items per page makes the
        // five glasses span three pages.
        var filter = (GetDataModel)typeof(GlassDbSynchronizer).GetProperty("DataFilterModel", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(synchronizer);
        filter.Items = 2;
        var model = new GlassesModel();
        var glasses = new List<GlassModel>();
        var pages = 0;
        model.OnItemsBinded += page =>
        {
            glasses.AddRange(page.data);
            pages = page.pageCount;
        };

        // As the synchroniser asks for the next page until the last one.
        do model.GetData(filter, "");
        while (filter.Page++ < pages);

        Assert.Equal(3, pages);
        Assert.Equal(5, glasses.Select(i => i._id).Distinct().Count());
        // Four of the five glasses have a source other than "revit".
        Assert.Equal(4, glasses.Count(i => i.source != "revit"));

        filter.Page = 1;
        filter.Region = "Atlantis";
        // An unknown region makes GetData throw, and the message names the region.
        Assert.Contains("Atlantis", Assert.ThrowsAny<Exception>(() => model.GetData(filter, "")).Message);
    }
}

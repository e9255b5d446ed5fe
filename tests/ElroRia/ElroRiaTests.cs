/*
 * Checks ElroRia: unit labels for metric and imperial, the temporary cache per document and energy
 * model, clean-up of other energy models' cache files, the recently opened list, cached file name
 * parsing, bitmap shade analysis and the warnings tree. The constructor deletes the test folder
 * and sets the static AppInit, DocumentTitle and EnergyModelID that the cache managers use to pick
 * their files, so every test starts from an empty cache for Tower and energy model 12.
 */
using System.Drawing;
using System.IO;
using DorneVex;
using DorneVex.Objects;
using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.Utils.Objects.ApiObjects;
using ElroRia.ViewModel;
using Xunit;

namespace Tests.ElroRia;

public class ElroRiaTests
{
    // The cache clean-up matches energy model ids anywhere in a path, so the folder name has no digits.
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "ElroRiaTests", "Cache");

    class TestAppInit : AppInit
    {
        public override string CachePath => Folder;
    }

    public ElroRiaTests()
    {
        // Removes the parent ElroRiaTests folder, so no cache file or recent list from an earlier
        // test remains.
        if (Directory.Exists(Path.GetDirectoryName(Folder)))
            Directory.Delete(Path.GetDirectoryName(Folder), true);
        AppInit.Instance = new TestAppInit();
        StaticInit.DocumentTitle = "Tower";
        StaticInit.EnergyModelID = 12;
    }

    [Fact]
    public void UnitLabelsFollowTheUnitSystem()
    {
        // IsMetric is static, so the finally block restores metric for the other tests even when
        // an assert fails.
        try
        {
            FPConvert.IsMetric = true;
            Assert.Equal(("m²", "W/(m²K)", "W/(m²K)", "U-Value", "W/m²", "m", "mm"),
                (Units.Area, Units.GlassPerformance, Units.SolidPerformance, Units.URValue, Units.HeatGain, Units.LengthLarge, Units.LengthSmall));

            FPConvert.IsMetric = false;
            Assert.Equal(("ft²", "BTU/ft² hr", "ft²F hr/BTU", "R-Value", "BTU/ft² hr", "ft", "ft"),
                (Units.Area, Units.GlassPerformance, Units.SolidPerformance, Units.URValue, Units.HeatGain, Units.LengthLarge, Units.LengthSmall));
        }
        finally
        {
            FPConvert.IsMetric = true;
        }
    }

    [Fact]
    public void CalculationResultsCachedForAnEnergyModelAreReadBackOnTheNextOpen()
    {
        var june = new DateTime(2024, 6, 21, 12, 0, 0);
        // Thirteen entries, 1 to 13; the yearly average expected below is 13, the last entry, not
        // their mean of 7.
        var monthly = Enumerable.Range(1, 13).Select(i => (double)i).ToList();
        TemporaryCacheManager.Instance.SetCache(new FPTemporaryCacheModel
        {
            EnergyModelId = 12,
            DocumentTitle = "Tower",
            Surfaces =
            [
                new FPSurfaceCacheModel
                {
                    SurfaceId = 7, SurfaceFriendlyName = "Surface 7 [N]", FacadeNumber = 2, PercentageGlazing = 40, VerticalSkyAngle = 35,
                    ShadingPercentage = new Dictionary<DateTime, double> { [june] = 25 },
                    HeatGain = new AnalyticalResults { MonthlyAverages = monthly, MonthlyPeaks = [new PeakLoadObject { month = 6, value = 80 }] },
                    SolarLoad = new SolarLoadModel { SolarLoadResults = new AnalyticalResults { MonthlyAverages = monthly, MonthlyPeaks = [] } }
                }
            ],
            Spaces = [new FPSpaceCacheModel { SpaceId = 3, SpaceFriendlyName = "Office" }]
        });

        // Another energy model of the document has its own cache; going back reads the file again.
        StaticInit.EnergyModelID = 13;
        // Model 13 has no cache, so null; switching back to 12 must read again the file written
        // for 12.
        Assert.Null(TemporaryCacheManager.Instance.GetCache());
        StaticInit.EnergyModelID = 12;
        var cached = TemporaryCacheManager.Instance.GetCache();

        var surface = Assert.Single(TemporaryCacheManager.Instance.GetCachedModel<List<FPSurfaceCacheModel>>());
        Assert.Equal(("Tower", 7, "Surface 7 [N]", 2, 40.0, 35.0), (cached.DocumentTitle, surface.SurfaceId, surface.SurfaceFriendlyName, surface.FacadeNumber, surface.PercentageGlazing, surface.VerticalSkyAngle));
        Assert.Equal(25, surface.ShadingPercentage[june]);
        Assert.Equal((13.0, 80.0), (surface.HeatGain.YearlyAverage, surface.HeatGain.YearlyPeak));
        // With no monthly peaks the yearly peak is expected to be -1; with one peak it is that
        // peak's value, 80.
        Assert.Equal((13.0, -1.0), (surface.SolarLoad.SolarLoadResults.YearlyAverage, surface.SolarLoad.SolarLoadResults.YearlyPeak));
        Assert.Equal("Office", Assert.Single(cached.Spaces).SpaceFriendlyName);
    }

    [Fact]
    public void CacheCleanUpDeletesOnlyTheFilesOfOtherEnergyModelsOfTheDocument()
    {
        var folder = AppInit.Instance.CachePath;
        Directory.CreateDirectory(folder);
        // Clean-up must delete only Tower-11 in both extensions, which has the open document's
        // title but another energy model. School-11 belongs to another document and Tower-A-11 has
        // the title Tower-A, so both stay, as does the current Tower-12.
        string[] names = ["Tower-12.bin", "Tower-11.bin", "School-11.bin", "Tower-A-11.bin", "Tower-12.tornevio", "Tower-11.tornevio", "School-11.tornevio", "Tower-A-11.tornevio"];
        foreach (var name in names)
            File.WriteAllText(Path.Combine(folder, name), "{}");

        Assert.True(TemporaryCacheManager.Instance.CleanUpCache());
        Assert.True(BuildingCacheManager.Instance.CleanUpCache());

        var left = names.Where(i => File.Exists(Path.Combine(folder, i))).ToArray();
        Assert.Equal(["Tower-12.bin", "School-11.bin", "Tower-A-11.bin", "Tower-12.tornevio", "School-11.tornevio", "Tower-A-11.tornevio"], left);
        // A second clean-up finds nothing to delete and returns false.
        Assert.False(TemporaryCacheManager.Instance.CleanUpCache());
    }

    [Fact]
    public void RecentlyOpenedFilesKeepEveryFileOpenedInASession()
    {
        // A view model built afterwards reads the same list back, so the entries outlive the
        // instance that pushed them; they are named without extension and kept in push order.
        var recent = new RecentlyOpenedFilesVM();
        Assert.True(recent.PushItemIfNotExists(Path.Combine(Folder, "Tower.obj")));
        Assert.True(recent.PushItemIfNotExists(Path.Combine(Folder, "School.zip")));

        Assert.Equal(["Tower", "School"], new RecentlyOpenedFilesVM().RecentlyOpenedDocuments.Select(i => i.Name));
    }

    [Fact]
    public void CachedFileNamesGiveTheDocumentTitleAndEnergyModel()
    {
        var cached = Path.Combine("cache", "Tower-A-1234.tornevio");
        // The energy model id is the number after the last hyphen, so a title may itself hold
        // hyphens; a name with no hyphen gives the bare title and id 0.
        Assert.Equal(("Tower-A", 1234), (cached.ToFriendlyCachedFileName(), cached.GetEnergyModelFromFileName()));
        Assert.Equal(("Tower", 0), ("Tower.tornevio".ToFriendlyCachedFileName(), "Tower.tornevio".GetEnergyModelFromFileName()));
    }

    /// <summary>
    /// Fills every pixel of a new bitmap from the callback, column by column.
    /// </summary>
    static Bitmap Paint(int width, int height, Func<int, int, Color> color)
    {
        var bitmap = new Bitmap(width, height);
        for (var x = 0; x < width; x++)
            for (var y = 0; y < height; y++)
                bitmap.SetPixel(x, y, color(x, y));
        return bitmap;
    }

    [Fact]
    public void BitmapAnalysisRatesTheShadeOfARenderedFacade()
    {
        var analyzer = new AnalyzeBitmap();
        var shaded = Color.FromArgb(90, 90, 90);
        var lit = Color.FromArgb(255, 180, 180);

        // On 10 by 10 pixels, 4 shaded give no verdict; half shaded reads Dark, half lit reads
        // Bright, and 30 shaded with 30 lit reads Mixed.
        Assert.Equal(BitmapBrightnessStateEnum.NotSpecified, analyzer.FacadeResultState(1, Paint(10, 10, (x, y) => x == 0 && y < 4 ? shaded : Color.White)));
        Assert.Equal(BitmapBrightnessStateEnum.Dark, analyzer.FacadeResultState(1, Paint(10, 10, (x, y) => x < 5 ? shaded : Color.White)));
        Assert.Equal(BitmapBrightnessStateEnum.Bright, analyzer.BitmapSurfaceResultState(Paint(10, 10, (x, y) => x < 5 ? lit : Color.White)));
        Assert.Equal(BitmapBrightnessStateEnum.Mixed, analyzer.BitmapSurfaceResultState(Paint(10, 10, (x, y) => x < 3 ? shaded : x < 6 ? lit : Color.White)));

        // Only the surface's own pixels count, white background left out: 2 shaded of 4 drawn.
        var facade = Paint(10, 10, (x, y) => y == 0 ? (x < 2 ? shaded : x < 4 ? lit : Color.White) : shaded);
        // The surface covers pixels 0 to 5 of the top row: two shaded, two lit and two white.
        var surface = new BitmapSurfaceMapObject { Indexes = Enumerable.Range(0, 6).Select(x => new System.Windows.Point(x, 0)).ToList() };
        Assert.Equal(50, analyzer.ResultsForSurface(facade, surface));
    }

    [Fact]
    public void ModelCheckWarningsAreGroupedByCategoryUnderTheirHighestLevel()
    {
        WarningItemObject Warning(WarningLevelEnum level) => new() { WarningLevel = level, WarningHeader = level.ToString() };
        List<FPElementTestModel> tests =
        [
            new() { WarningCategory = WarningCategoryEnum.BuildingElements, HeaderText = "Walls", Warnings = [Warning(WarningLevelEnum.GreenWarning), Warning(WarningLevelEnum.YellowWarning)] },
            new() { WarningCategory = WarningCategoryEnum.BuildingElements, HeaderText = "Roofs", Warnings = [] },
            new() { WarningCategory = WarningCategoryEnum.BuildingElements, HeaderText = "Floors" },
            new() { WarningCategory = WarningCategoryEnum.AnalyticalElements, HeaderText = "Spaces", Warnings = [Warning(WarningLevelEnum.GreenWarning)] },
        ];

        // Tests are grouped by category in order of first appearance, and each header takes the
        // highest level among its items.
        var tree = TreeViewWarningsGenerator.Instance.GetWarnings(tests);

        var headers = tree.Select(i => (VisualElementTreeHeaderObject)i.Header).ToList();
        Assert.Equal(["Building Elements", "Analytical Elements"], headers.Select(i => i.HeaderText));
        Assert.Equal([WarningLevelEnum.YellowWarning, WarningLevelEnum.GreenWarning], headers.Select(i => i.WarningLevel));
        // The building header carries the warnings text and the analytical header the information
        // text, following their levels.
        Assert.Equal([global::ElroRia.Properties.Resources.ChildrenItemsWithWarnings, global::ElroRia.Properties.Resources.ChildrenItemsWithInformation], headers.Select(i => i.WarningText));
        // Walls has warnings and becomes a SurfaceTreeObject at its highest level, yellow; Floors,
        // with a null warning list, stays a plain header at NoWarning.
        var walls = Assert.IsAssignableFrom<SurfaceTreeObject>(tree[0].Items.First());
        Assert.Equal(WarningLevelEnum.YellowWarning, ((VisualElementTreeHeaderObject)walls.Header).WarningLevel);
        Assert.Equal(WarningLevelEnum.NoWarning, Assert.IsType<VisualElementTreeHeaderObject>(tree[0].Items.Last()).WarningLevel);
        // The input holds a single YellowWarning, and the count is expected to be 1.
        Assert.Equal(1, TreeViewWarningsGenerator.Instance.WarningsCount);
    }
}

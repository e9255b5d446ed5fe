using System.IO;
using System.Net;
using System.Runtime.Serialization;
using DorneVex;
using DorneVex.Enums;
using DorneVex.Objects.ApiObjects;
using DorneVex.Utils.CacheUtils;
using ElroRia.Utils.Objects.ApiObjects;
using ElroRia.ViewModel;
using Newtonsoft.Json.Linq;
using Tests.Helpers;
using Xunit;
using static ElroRia.Utils.HttpCommunication;
using Resources = ElroRia.Properties.Resources;

namespace Tests.ElroRia;

/// <summary>
/// The web services the ElroRia screens call through ElroRia.Utils.HttpCommunication, against the local
/// replacement, and the application settings screen's cache. The requests are the ones the code sends;
/// where their constructor reads the building (WPF model types), their fields are set here.
/// </summary>
[Collection(WebServicesCollection.Name)]
public class ViewsServicesTests
{
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "ElroRiaViewsTests", "Cache");

    class TestAppInit : AppInit
    {
        public override string CachePath => Folder;
    }

    private readonly WebServicesFixture _services;

    public ViewsServicesTests(WebServicesFixture services)
    {
        _services = services;
        services.Use();
    }

    [Fact]
    public void CodesScreenGetsTheCodesOfTheProjectRegionAndNoneWhereTheServiceHasNone()
    {
        // as CodesVM.GetCodes asks for them
        var client = GetRegionalCodes.Instance;
        var codes = client.Send(new KeyValuePair<string, object>("lat", 48.2), new KeyValuePair<string, object>("lng", 16.4));

        Assert.Equal("Temperate", codes.climate_zone);
        Assert.NotEmpty(codes.codes);
        Assert.Equal(HttpStatusCode.OK, client.CurrentStatus.StatusCode);

        Assert.Null(client.Send(new KeyValuePair<string, object>("lat", 0.0), new KeyValuePair<string, object>("lng", -30.0)));
        Assert.Equal(HttpStatusCode.NotFound, client.CurrentStatus.StatusCode);
        Assert.Contains("No regional codes", client.CurrentStatus.ErrorMessage);
    }

    [Fact]
    public void SolarLoadsOfASurfaceGroupAreMonthlyAndARefusedRequestGivesNone()
    {
        // SolarLoadRequest's fields; Json.NET cannot write the class itself here, as its constructor
        // takes the WPF model types
        var request = new { latitude = 51.5, angle_to_north = 180.0, orientation = "S", inclination = 90.0 };

        var client = SurfaceSolarLoads.Instance;
        var response = client.Send(request);

        // twelve months and their average, as SolarLoadsCalculator stores them on the surfaces
        Assert.Equal(13, response.monthly_solar_data.Count);
        Assert.Equal(12, response.data.Count);
        // the sun positions are taken at the items' dates, which Extensions.ToDates keeps only on days 10, 20 and 30
        // (ToDates itself cannot load here: its class's lambdas include WPF types)
        Assert.All(response.data, item => Assert.Equal(0, item.day % 10));

        Assert.Null(client.Send((object)null));
        Assert.Equal(HttpStatusCode.BadRequest, client.CurrentStatus.StatusCode);
    }

    [Fact]
    public void HeatGainAndDaylightComeBackForEachSurfaceByIdAndARefusedRequestGivesNone()
    {
        var request = (RestRequestModel)FormatterServices.GetUninitializedObject(typeof(RestRequestModel));
        request.latitude = 51.5;
        request.surfaces = new List<SurfaceTransient>
        {
            new() { id = 7, angleToNorth = 180, area = 20, percentageGlazed = 40, solarTransmittance = 0.5, diffuseTransmittance = 0.7, maintenanceFactor = 0.9,
                solarLoad = Enumerable.Repeat(100.0, 13).ToList(), perimeterZone = 16 }
        };

        var client = SurfaceHeatGain.Instance;
        var result = Assert.Single(client.Send(request));

        // BuildingAnalyzer matches the results to the surfaces by id
        Assert.Equal(7, result.id);
        Assert.Equal(13, result.heatGain.Count);
        // W/m2 of the perimeter zone, as the dashboard's bands read it: 100 W/m2 through 20 m2 x 40 % x 0.5 over 16 m2
        Assert.Equal(25, result.heatGain[12]);
        Assert.True(result.daylighting > 0);

        Assert.Null(client.Send((object)null));
        Assert.Equal(HttpStatusCode.BadRequest, client.CurrentStatus.StatusCode);
    }

    [Fact]
    public async Task SnapshotReportIsStoredUnderTheIdItsPageIsOpenedWithAndARefusedOneGivesNone()
    {
        var client = Reports.Instance;
        var response = await client.SendAsync(new CommonFile { name = "Tower", analysis_type = SnapshotsVM.RENVOLIN_FOR_REVIT });

        // SnapshotsVM opens EndPoints.REPORT_BASE_URL + _id once the status is OK
        Assert.Equal(HttpStatusCode.OK, client.CurrentStatus.StatusCode);
        Assert.Equal("Tower", (string)JObject.Parse(_services.Server.Reports[response._id])["name"]);

        Assert.Null(await client.SendAsync(null));
        Assert.Equal(HttpStatusCode.BadRequest, client.CurrentStatus.StatusCode);
    }

    [Fact]
    public void ApplicationSettingsAreSavedOnFirstStartAndReadBackByTheSettingsScreen()
    {
        if (Directory.Exists(Path.GetDirectoryName(Folder))) Directory.Delete(Path.GetDirectoryName(Folder), true);
        AppInit.Instance = new TestAppInit();

        var defaults = ApplicationSettingsVM.FirstAppSettingsInit();
        Assert.Equal(WindowSettingsEnum.Private, defaults.WindowSettings);
        Assert.True(File.Exists(ApplicationSettingsCacheManager.Instance.CacheFileName));

        defaults.WindowSettings = WindowSettingsEnum.PinToTop;
        defaults.IsMetric = false;
        defaults.BoundingBoxesTolerance = 3.5f;
        defaults.MinimumRenderCount = 0;
        ApplicationSettingsCacheManager.Instance.SetCache(defaults);

        var screen = new ApplicationSettingsVM();

        Assert.Equal(WindowSettingsEnum.PinToTop, screen.WindowSettings);
        // cached by number, "Always on top" keeps its 3 and is the Public that ChangeWindowSettings pins on top
        Assert.Contains("\"WindowSettings\":3", File.ReadAllText(ApplicationSettingsCacheManager.Instance.CacheFileName));
        Assert.Equal(WindowSettingsEnum.Public, screen.WindowSettings);
        Assert.Equal(Resources.Imperial, screen.SelectedUnit);
        Assert.Equal(3.5f, screen.BoundingBoxesTolerance);
        // an unset count falls back to the default
        Assert.Equal(StaticInit.MinimumRenderCount, screen.MinimumRenderCount);
        // a second start keeps what was saved
        Assert.Equal(WindowSettingsEnum.PinToTop, ApplicationSettingsVM.FirstAppSettingsInit().WindowSettings);
    }
}

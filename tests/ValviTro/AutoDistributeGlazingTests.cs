using System.Net;
using System.Runtime.Serialization;
using ElroRia.Utils.Objects.ApiObjects;
using Tests.Helpers;
using ValviTro.Utils;
using Xunit;

namespace Tests.ValviTro;

/// <summary>
/// The auto-distribution of AddGlazingVM: the request's walls go to the glazing-distribution service
/// through RestCommunication, whose address follows the services host setting.
/// </summary>
[Collection(WebServicesCollection.Name)]
public class AutoDistributeGlazingTests
{
    public AutoDistributeGlazingTests(WebServicesFixture services) => services.Use();

    [Fact]
    public void EachWallGetsTheShareTheServiceGivesItsFacing()
    {
        // The request model is filled from the building in its constructor, which needs the WPF
        // model types; here its walls are set directly.
        var request = (RestRequestModel)FormatterServices.GetUninitializedObject(typeof(RestRequestModel));
        request.latitude = 51.5;
        request.surfaces = new List<SurfaceTransient>
        {
            new() { id = 1, angleToNorth = 180, percentageGlazed = 10 },
            new() { id = 2, angleToNorth = 0, percentageGlazed = 10 },
            new() { id = 3, angleToNorth = 90, percentageGlazed = 10, locked = true }
        };

        var answer = RestCommunication.AutoDistributeGlazing.Instance.Send(request);

        Assert.Equal(HttpStatusCode.OK, RestCommunication.AutoDistributeGlazing.Instance.CurrentStatus.StatusCode);
        Assert.Equal(20, answer.Single(i => i.id == 1).percentageGlazed);
        Assert.Equal(60, answer.Single(i => i.id == 2).percentageGlazed);
        Assert.Equal(10, answer.Single(i => i.id == 3).percentageGlazed);
    }
}

using DorneVex.Communication;
using Xunit;

// The services host setting, AppInit.Instance and the caches are process-wide, so no two tests may run at
// the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Helpers;

/// <summary>
/// The local replacement of the web services (stubs/WebServices) on a free loopback port, one for the
/// test process. A web-service client keeps the address it was created with, so a test points the
/// services host setting at this server (Use) before it first touches a client.
/// </summary>
public class WebServicesFixture
{
    private static readonly Lazy<WebServices.Server> Shared = new(() =>
    {
        var server = new WebServices.Server();
        server.Start();
        return server;
    });

    public WebServices.Server Server => Shared.Value;

    public WebServicesFixture() => Use();

    public void Use() => Environment.SetEnvironmentVariable(EndPoints.HostVariable, Server.BaseUrl);
}

[CollectionDefinition(Name)]
public class WebServicesCollection : ICollectionFixture<WebServicesFixture>
{
    public const string Name = "Web services";
}

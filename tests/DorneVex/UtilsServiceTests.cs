/*
 * Checks the HTTP client base, the session log and the licence check against a local HTTP
 * listener. LocalService starts once per process and dispatches each request by path to the
 * handler a test registers with On, so a test installs its handler before calling a service. The
 * test class constructor points AppInit at a fresh temporary cache and writes the token file the
 * clients send as Authorization. The class joins WebServicesCollection, so xUnit runs it one test
 * at a time with the other classes of that collection rather than in parallel.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using DorneVex;
using DorneVex.Communication;
using DorneVex.Enums;
using DorneVex.UserManagement;
using DorneVex.Utils;
using DorneVex.Utils.SessionLogging;
using Newtonsoft.Json.Linq;
using NLog;
using Tests.Helpers;
using Xunit;

namespace Tests.DorneVex;

/// <summary>
/// A web service on a free loopback port for the life of the test process. Each path answers with
/// the handler given for it.
/// </summary>
public static class LocalService
{
    /// <summary>
    /// Static initializers run in textual order, so Listener and Handlers exist before Url calls
    /// Start.
    /// </summary>
    private static readonly HttpListener Listener = new();
    private static readonly Dictionary<string, Action<HttpListenerContext>> Handlers = new();

    public static readonly string Url = Start();

    /// <summary>A loopback address where nothing listens.</summary>
    public static readonly string ClosedUrl = FreeUrl();

    private static string FreeUrl()
    {
        // Binding port 0 lets the operating system choose a free port; the listener is stopped at
        // once and only the port number is kept.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        return url;
    }

    private static string Start()
    {
        var url = FreeUrl();
        Listener.Prefixes.Add(url + "/");
        Listener.Start();
        // The accept loop runs in the background for the life of the process, serving one request
        // at a time and reading its handler under the same lock On uses; a path with no handler
        // gets 404 with an empty JSON object.
        Task.Run(async () =>
        {
            while (Listener.IsListening)
            {
                var context = await Listener.GetContextAsync();
                Action<HttpListenerContext> handler;
                lock (Handlers)
                    Handlers.TryGetValue(context.Request.Url.AbsolutePath, out handler);
                (handler ?? (c => Answer(c, 404, "{}")))(context);
            }
        });
        return url;
    }

    /// <summary>
    /// Registering a path again replaces its handler, so each test can install its own answers for
    /// a shared path.
    /// </summary>
    public static void On(string path, Action<HttpListenerContext> handler)
    {
        lock (Handlers)
            Handlers[path] = handler;
    }

    public static void Answer(HttpListenerContext context, int status, string json)
    {
        var bytes = Encoding.UTF8.GetBytes(json);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        // Closing the response completes the request on the client side.
        context.Response.Close();
    }

    public static string Body(HttpListenerContext context)
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}

[Collection(WebServicesCollection.Name)]
public class UtilsServiceTests
{
    class TestAppInit : AppInit
    {
        /// <summary>
        /// A new GUID folder per instance keeps the cache of each test apart from the others.
        /// </summary>
        public string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "cache");
        public override string CachePath => Folder;
    }

    public class Echo
    {
        public string name { get; set; }
        public double lat { get; set; }
        /// <summary>
        /// JsonIgnore keeps secret out of the request body, which the first test checks.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public string secret { get; set; }
    }

    public class EchoService : HttpCommunicationBase<EchoService, Echo>
    {
        /// <summary>
        /// Each service subclass points its client at one path of the local service;
        /// UnreachableService uses ClosedUrl instead.
        /// </summary>
        public EchoService() => _client = new HttpClient { BaseAddress = new Uri(LocalService.Url + "/echo") };
    }

    public class FailingService : HttpCommunicationBase<FailingService, Echo>
    {
        public FailingService() => _client = new HttpClient { BaseAddress = new Uri(LocalService.Url + "/fail") };
    }

    public class UnreachableService : HttpCommunicationBase<UnreachableService, Echo>
    {
        public UnreachableService() => _client = new HttpClient { BaseAddress = new Uri(LocalService.ClosedUrl + "/echo") };
    }

    class RecordingLicenseUtils : LicenseUtils
    {
        public readonly List<string> Told = [];
        protected override void Notify(string message) => Told.Add(message);
    }

    private readonly WebServicesFixture _services;

    public UtilsServiceTests(WebServicesFixture services)
    {
        _services = services;
        AppInit.Instance = new TestAppInit();
        Directory.CreateDirectory(AppInit.Instance.CachePath);
        // The clients send this file's content as the Authorization header, as the first test
        // asserts.
        File.WriteAllText($"{AppInit.Instance.CachePath}\\FPToken", "user-token");
    }

    [Fact]
    public async Task WebServiceClientSendsJsonAndQueryAndReadsTheAnswer()
    {
        string json = null, authorization = null;
        LocalService.On("/echo", c =>
        {
            authorization = c.Request.Headers["Authorization"];
            // A POST echoes its body; any other method gets JSON rebuilt from the name and lat
            // query values, so both request shapes come back as an Echo.
            var body = c.Request.HttpMethod == "POST"
                ? json = LocalService.Body(c)
                : $"{{\"name\":\"{c.Request.QueryString["name"]}\",\"lat\":{c.Request.QueryString["lat"]}}}";
            LocalService.Answer(c, 200, body);
        });

        var posted = EchoService.Instance.Send(new Echo { name = "roof", lat = 1.5, secret = "x" });
        // Key-value pairs are expected to travel as query string values, not as a JSON body.
        var queried = EchoService.Instance.Send(new KeyValuePair<string, object>("name", "wall"), new KeyValuePair<string, object>("lat", 51.25));
        var sent = await EchoService.Instance.SendAsync(new Echo { name = "floor" });

        Assert.Equal(("roof", 1.5), (posted.name, posted.lat));
        Assert.DoesNotContain("secret", json);
        Assert.Equal("user-token", authorization);
        Assert.Equal(("wall", 51.25), (queried.name, queried.lat));
        Assert.Equal("floor", sent.name);
        Assert.Equal(HttpStatusCode.OK, EchoService.Instance.CurrentStatus.StatusCode);
    }

    [Fact]
    public void WebServiceClientReturnsDefaultAndTheServiceErrorOnAnErrorStatusAndThrowsWithoutAnAnswer()
    {
        LocalService.On("/fail", c => LocalService.Answer(c, 422, "{\"message\":\"Latitude out of range\"}"));

        var answer = FailingService.Instance.Send(new Echo());

        // A 422 answer yields null, with the status and the message field of the error body kept
        // in CurrentStatus.
        Assert.Null(answer);
        Assert.Equal((HttpStatusCode)422, FailingService.Instance.CurrentStatus.StatusCode);
        Assert.Equal("Latitude out of range", FailingService.Instance.CurrentStatus.ErrorMessage);

        // With no server on that port the call throws, and CurrentStatus records
        // ServiceUnavailable.
        Assert.ThrowsAny<HttpRequestException>(() => UnreachableService.Instance.Send(new Echo()));
        Assert.Equal(HttpStatusCode.ServiceUnavailable, UnreachableService.Instance.CurrentStatus.StatusCode);
    }

    [Fact]
    public void SessionLogKeepsOneProjectIdPerDocumentAndWritesAndSendsTheRecordWithItsOperations()
    {
        // The fixture's server receives the sent session logs, which are searched below through
        // Server.SessionLogs.
        _services.Use();
        var log = SessionLog.Instance;
        // Project ids are kept per document name: a second name gets a different id, the same name
        // gets the same id again.
        var tower = log.GetProjectId("Tower");
        Assert.NotEqual(tower, log.GetProjectId("Annex"));
        Assert.Equal(tower, log.GetProjectId("Tower"));
        Assert.True(log.LogInitialState());
        log.AddOperation(SessionOperation.SnapshotCreate);

        log.LogSession();

        var written = JObject.Parse(File.ReadAllText($"{AppInit.Instance.CachePath}\\SessionLog.json"));
        Assert.Equal(tower, (string)written["project_id"]);
        Assert.Equal("SnapshotCreate", (string)Assert.Single(written["operations"])["name"]);
        // Sending does not finish with LogSession, so the test polls up to 100 times at 50 ms,
        // about five seconds, for a log carrying the Tower project id.
        bool Sent() => _services.Server.SessionLogs.Values.Any(i => (string)JObject.Parse(i)["project_id"] == tower);
        for (var i = 0; i < 100 && !Sent(); i++)
            Thread.Sleep(50);
        Assert.True(Sent());
    }

    [Fact]
    public void LicenceGateRefusesWhenTheServicesSettingPointsAtAServiceThatGrantsEveryLicence()
    {
        var asked = false;
        LocalService.On("/license", c =>
        {
            asked = true;
            LocalService.Answer(c, 200, "{\"valid\":true,\"license\":{}}");
        });
        // The host variable now points at the local service, which would grant any licence; the
        // gate is expected to refuse without ever calling it, keep no licence data and notify
        // exactly once.
        Environment.SetEnvironmentVariable(EndPoints.HostVariable, LocalService.Url);
        var gate = new RecordingLicenseUtils();

        Assert.False(gate.CheckForLicense("20230308_1635(x64)", LogManager.GetLogger("licence")));

        Assert.False(asked);
        Assert.Null(UserInfoUtility.Instance.LicenseData);
        Assert.Contains("could not be reached", Assert.Single(gate.Told));
    }
}

using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using DorneVex;
using DorneVex.Communication;
using DorneVex.UserManagement;
using DorneVex.Utils;
using NLog;
using Xunit;

namespace Tests.DorneVex;

/// <summary>
/// A web service on a free loopback port for the life of the test process; the services' host
/// (DORNEVEX_SERVICES_URL) points at it. Each path answers with the handler given for it.
/// </summary>
public static class LocalService
{
    private static readonly HttpListener Listener = new();
    private static readonly Dictionary<string, Action<HttpListenerContext>> Handlers = new();

    public static readonly string Url = Start();

    private static string Start()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();

        Listener.Prefixes.Add(url + "/");
        Listener.Start();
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
        Environment.SetEnvironmentVariable(EndPoints.HostVariable, url);
        return url;
    }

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
        context.Response.Close();
    }

    public static string Body(HttpListenerContext context)
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}

public class UtilsServiceTests
{
    class TestAppInit : AppInit
    {
        public string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "cache");
        public override string CachePath => Folder;
    }

    public class Echo
    {
        public string name { get; set; }
        public double lat { get; set; }
        [Newtonsoft.Json.JsonIgnore] public string secret { get; set; }
    }

    public class EchoService : HttpCommunicationBase<EchoService, Echo>
    {
        public EchoService() => _client = new HttpClient { BaseAddress = new Uri(LocalService.Url + "/echo") };
    }

    public class FailingService : HttpCommunicationBase<FailingService, Echo>
    {
        public FailingService() => _client = new HttpClient { BaseAddress = new Uri(LocalService.Url + "/fail") };
    }

    class RecordingLicenseUtils : LicenseUtils
    {
        public readonly List<string> Told = [];
        protected override void Notify(string message) => Told.Add(message);
    }

    public UtilsServiceTests()
    {
        AppInit.Instance = new TestAppInit();
        _ = LocalService.Url;
    }

    [Fact]
    public async Task WebServiceClientSendsJsonAndQueryAndReadsTheAnswer()
    {
        LocalService.On("/echo", c =>
        {
            var body = c.Request.HttpMethod == "POST"
                ? LocalService.Body(c)
                : $"{{\"name\":\"{c.Request.QueryString["name"]}\",\"lat\":{c.Request.QueryString["lat"]}}}";
            LocalService.Answer(c, 200, body);
        });

        var posted = EchoService.Instance.Send(new Echo { name = "roof", lat = 1.5, secret = "x" });
        var queried = EchoService.Instance.Send(new KeyValuePair<string, object>("name", "wall"), new KeyValuePair<string, object>("lat", 51.25));
        var sent = await EchoService.Instance.SendAsync(new Echo { name = "floor" });

        Assert.Equal(("roof", 1.5, null), (posted.name, posted.lat, posted.secret));
        Assert.Equal(("wall", 51.25), (queried.name, queried.lat));
        Assert.Equal("floor", sent.name);
        Assert.Equal(HttpStatusCode.OK, EchoService.Instance.CurrentStatus.StatusCode);
    }

    [Fact]
    public void WebServiceClientReturnsDefaultAndTheServiceErrorOnAnErrorStatus()
    {
        LocalService.On("/fail", c => LocalService.Answer(c, 422, "{\"message\":\"Latitude out of range\"}"));

        var answer = FailingService.Instance.Send(new Echo());

        Assert.Null(answer);
        Assert.Equal((HttpStatusCode)422, FailingService.Instance.CurrentStatus.StatusCode);
        Assert.Equal("Latitude out of range", FailingService.Instance.CurrentStatus.ErrorMessage);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LicenceGateRefusesWhenTheServiceRefusesOrDoesNotAnswer(bool answers)
    {
        string authorization = null;
        LocalService.On(new Uri(new EndPoints().URL_LICENSE).AbsolutePath, c =>
        {
            authorization = c.Request.Headers["Authorization"];
            if (answers)
                LocalService.Answer(c, 403, "{\"message\":\"No licence for this user\"}");
            else
                c.Response.Abort();
        });
        Directory.CreateDirectory(AppInit.Instance.CachePath);
        File.WriteAllText($"{AppInit.Instance.CachePath}\\FPToken", "user-token");
        var gate = new RecordingLicenseUtils();

        Assert.False(gate.CheckForLicense("20230308_1635(x64)", LogManager.GetLogger("licence")));

        Assert.Equal("user-token", authorization);
        Assert.Null(UserInfoUtility.Instance.LicenseData);
        Assert.Single(gate.Told);
        if (answers)
            Assert.Contains("No licence for this user", gate.Told[0]);
    }
}

using System.IO;
using System.Text;
using System.Net.Http;
using DorneVex.Communication;
using DorneVex.Enums;
using DorneVex.Objects.SessionLogObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace DorneVex.Utils.SessionLogging;

/// <summary>
/// The usage record of the current session: what the callers fill into <see cref="Root"/> and the
/// operations done, kept as JSON in the cache folder and sent to the session-log service. Failures
/// are logged and never reach the caller.
/// </summary>
public class SessionLog
{
    private static readonly Lazy<SessionLog> _instance = new Lazy<SessionLog>(() => new SessionLog());
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly List<SessionOperationRecord> _operations = new List<SessionOperationRecord>();

    public static SessionLog Instance => _instance.Value;

    public SessionLogLevelEnum Level { get; set; } = SessionLogLevelEnum.Detailed;

    public SessionLogRoot Root { get; } = new SessionLogRoot();

    public DateTime SessionStart { get; private set; } = DateTime.Now;

    public string ProjectId { get; private set; }

    private static string CacheFile(string name) => $"{AppInit.Instance.CachePath}\\{name}";

    /// <summary>
    /// Starts the session: its time and an empty operation list. True when a user is signed in.
    /// </summary>
    public bool LogInitialState()
    {
        SessionStart = DateTime.Now;
        lock (_operations)
            _operations.Clear();
        return FPToken.Instance.GetToken != null;
    }

    /// <summary>
    /// The id of the project of a document title, kept in <see cref="AppInit.SessionLogsFileName"/>;
    /// a new title gets a new id.
    /// </summary>
    public string GetProjectId(string documentTitle)
    {
        try
        {
            var fileName = CacheFile(AppInit.Instance.SessionLogsFileName);
            var ids = File.Exists(fileName)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(fileName)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
            var key = documentTitle ?? string.Empty;
            if (!ids.TryGetValue(key, out var id))
            {
                ids[key] = id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(AppInit.Instance.CachePath);
                File.WriteAllText(fileName, JsonConvert.SerializeObject(ids, Formatting.Indented));
            }
            return ProjectId = id;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return ProjectId;
        }
    }

    public void AddOperation(SessionOperation operation) => AddOperation(operation.ToString());

    public void AddOperation(string operation)
    {
        lock (_operations)
            _operations.Add(new SessionOperationRecord { name = operation, time = DateTime.Now });
    }

    /// <summary>
    /// Writes the record to SessionLog.json in the cache folder and, for a signed-in user, sends
    /// it in the background.
    /// </summary>
    public void LogSession()
    {
        try
        {
            var record = JObject.FromObject(Root);
            record["project_id"] = ProjectId;
            record["session_start"] = SessionStart;
            lock (_operations)
                record["operations"] = JArray.FromObject(_operations);
            var json = record.ToString(Formatting.None);

            Directory.CreateDirectory(AppInit.Instance.CachePath);
            File.WriteAllText(CacheFile("SessionLog.json"), json);

            var token = FPToken.Instance.GetToken;
            if (token != null)
                Task.Run(() => Post(new EndPoints().URL_SESSION_LOGS, token, json));
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    private static async Task Post(string url, string token, string json)
    {
        try
        {
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", token);
                using (var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        Logger.Warn($"Session log not sent: {(int)response.StatusCode} {response.StatusCode}");
                }
            }
        }
        catch (Exception e)
        {
            Logger.Warn(e, "Session log not sent");
        }
    }

    private class SessionOperationRecord
    {
        public string name { get; set; }
        public DateTime time { get; set; }
    }
}

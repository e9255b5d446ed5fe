// Replaces the maker's web services that DorneVex.Communication.EndPoints addresses: an HttpListener on 127.0.0.1.
// Data services (codes, regions, option filters, glass database / Linc data) answer from data/*.json, filtered by the request;
// reports, error logs and session logs keep what is posted (in memory, for the life of the process);
// solar loads, heat gain and glazing distribution are answered by Simulations.cs. There is no licence route: the licence
// service's address is not moved here.
// Errors answer a non-2xx status with {"message": "..."}.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    public class Server : IDisposable
    {
        private const string AllRegions = "All Regions";

        private readonly HttpListener _listener = new HttpListener();
        private readonly JArray _regions = Load("regions.json");
        private readonly JArray _glasses = Load("glasses.json");

        public ConcurrentDictionary<string, string> Reports { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> SessionLogs { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, byte[]> ErrorLogs { get; } = new ConcurrentDictionary<string, byte[]>();

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        /// <summary>Port 0 takes a free loopback port.</summary>
        public Server(int port = 0)
        {
            Port = port > 0 ? port : FreePort();
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() => _listener.Close();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static JArray Load(string name)
        {
            using (var reader = new StreamReader(typeof(Server).Assembly.GetManifestResourceStream(name)))
                return JArray.Parse(reader.ReadToEnd());
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            Reply reply;
            try
            {
                reply = Route(new Request(context.Request));
            }
            catch (JsonException ex)
            {
                reply = Error(400, "The body is not the JSON this route reads: " + ex.Message);
            }
            catch (FormatException ex)
            {
                reply = Error(400, ex.Message);
            }

            var bytes = Encoding.UTF8.GetBytes(reply.Body as string ?? JsonConvert.SerializeObject(reply.Body));
            response.StatusCode = reply.Status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private Reply Route(Request request)
        {
            var path = request.Path;
            switch (path[0])
            {
                case "codes": return Codes(request);
                case "regions": return Regions(request);
                case "option-filters": return OptionFilters(request);
                case "linc-data": return Glasses(request);
                case "solar-loads": return new Reply(Simulations.SolarLoads(request.Json()));
                case "heat-gain": return new Reply(Simulations.HeatGain(request.Json()));
                case "glazing-distribution": return new Reply(Simulations.DistributeGlazing(request.Json()));
                case "reports" when path.Length > 1:
                    return Reports.TryGetValue(path[1], out var report) ? new Reply(report) : Error(404, $"Unknown report {path[1]}");
                case "reports":
                    var file = request.Json();
                    return new Reply(new { _id = Keep(Reports, file.ToString(Formatting.None)), name = (string)file["name"], date = DateTime.UtcNow.ToString("o") });
                case "session-logs": return new Reply(new { _id = Keep(SessionLogs, request.Json().ToString(Formatting.None)) });
                case "error-logs":
                    if (request.Body.Length == 0) return Error(400, "No log files were posted");
                    return new Reply(new { _id = Keep(ErrorLogs, request.Body) });
                default: return Error(404, $"No service at /{string.Join("/", path)}");
            }
        }

        private static string Keep<T>(ConcurrentDictionary<string, T> store, T item)
        {
            var id = Guid.NewGuid().ToString("N").Substring(0, 24);
            store[id] = item;
            return id;
        }

        #region data services

        /// <summary>The regions whose bounds [minLat, maxLat, minLng, maxLng] hold the request's lat/lng.</summary>
        private IEnumerable<JToken> RegionsAt(Request request)
        {
            var lat = request.Number("lat") ?? throw new FormatException("lat and lng are required");
            var lng = request.Number("lng") ?? throw new FormatException("lat and lng are required");
            return _regions.Where(r =>
            {
                var b = r["bounds"].Values<double>().ToArray();
                return lat >= b[0] && lat <= b[1] && lng >= b[2] && lng <= b[3];
            });
        }

        private Reply Codes(Request request)
        {
            var region = RegionsAt(request).FirstOrDefault();
            if (region == null)
                return Error(404, $"No regional codes for lat {request.Arg("lat")}, lng {request.Arg("lng")}");
            return new Reply(new
            {
                climate_zone = (string)region["climate_zone"],
                modal_string = $"Codes of {region["name"]}",
                platform_endpoint = "codes",
                codes = region["codes"]
            });
        }

        private Reply Regions(Request request)
        {
            var regions = request.Arg("lat") == null && request.Arg("lng") == null ? _regions : RegionsAt(request);
            return new Reply(new { regions = regions.Select(r => (string)r["name"]).ToList() });
        }

        /// <summary>The glasses of the request's region ("All Regions" or none: every glass); null for an unknown region.</summary>
        private List<JToken> GlassesOf(Request request)
        {
            var region = request.Arg("Region");
            if (string.IsNullOrEmpty(region) || region == AllRegions)
                return _glasses.ToList();
            if (!_regions.Any(r => (string)r["name"] == region))
                return null;
            return _glasses.Where(g => g["regions"].Values<string>().Contains(region)).ToList();
        }

        private static double Shgc(JToken glass)
        {
            var values = glass["shgc"];
            return (double)(values.FirstOrDefault(s => (int)s["angle"] == 0) ?? values.First())["value"];
        }

        private Reply OptionFilters(Request request)
        {
            var glasses = GlassesOf(request);
            if (glasses == null) return Error(404, $"Unknown region {request.Arg("Region")}");
            if (glasses.Count == 0) return Error(404, $"No glass in region {request.Arg("Region")}");
            return new Reply(new
            {
                MinUV = (int)Math.Floor(glasses.Min(g => (double)g["uv"])),
                MaxUV = (int)Math.Ceiling(glasses.Max(g => (double)g["uv"])),
                MinSHGC = (int)Math.Floor(glasses.Min(Shgc)),
                MaxSHGC = (int)Math.Ceiling(glasses.Max(Shgc)),
                MinVLT = (int)Math.Floor(glasses.Min(g => (double)g["vlt"])),
                MaxVLT = (int)Math.Ceiling(glasses.Max(g => (double)g["vlt"]))
            });
        }

        /// <summary>
        /// One page of glasses for the GetDataModel filter (query or JSON body): Region, SearchTxt, MinUV..MaxVLT,
        /// IsEpdFiltered/EPD, IsVendorFiltered/Vendor, Page (from 1), Items; glass_id asks for one glass.
        /// </summary>
        private Reply Glasses(Request request)
        {
            IEnumerable<JToken> glasses = GlassesOf(request);
            if (glasses == null) return Error(404, $"Unknown region {request.Arg("Region")}");

            var id = request.Arg("glass_id");
            if (id != null)
            {
                glasses = glasses.Where(g => (string)g["_id"] == id);
                if (!glasses.Any()) return Error(404, $"Unknown glass {id}");
            }

            var search = request.Arg("SearchTxt");
            if (!string.IsNullOrEmpty(search))
                glasses = glasses.Where(g => new[] { g["name"], g["description"], g["source"] }.Concat(g["regions"])
                    .Any(t => ((string)t ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0));

            glasses = InRange(glasses, request, "UV", g => (double)g["uv"]);
            glasses = InRange(glasses, request, "SHGC", Shgc);
            glasses = InRange(glasses, request, "VLT", g => (double)g["vlt"]);

            if (request.Flag("IsEpdFiltered"))
                glasses = glasses.Where(g => (bool)g["epd"] == request.Flag("EPD"));
            if (request.Flag("IsVendorFiltered"))
                glasses = glasses.Where(g => g["vendor"].Any(v => string.Equals((string)v["name"], request.Arg("Vendor"), StringComparison.OrdinalIgnoreCase)));

            var list = glasses.ToList();
            var items = (int)(request.Number("Items") ?? 0);
            if (items <= 0) items = Math.Max(list.Count, 1);
            var page = Math.Max((int)(request.Number("Page") ?? 1), 1);
            return new Reply(new
            {
                data = list.Skip((page - 1) * items).Take(items),
                pageCount = Math.Max((list.Count + items - 1) / items, 1)
            });
        }

        private static IEnumerable<JToken> InRange(IEnumerable<JToken> glasses, Request request, string name, Func<JToken, double> value)
        {
            var min = request.Number("Min" + name);
            var max = request.Number("Max" + name);
            return glasses.Where(g => (min == null || value(g) >= min) && (max == null || value(g) <= max));
        }

        #endregion

        private static Reply Error(int status, string message) => new Reply(new { message }, status);

        private class Reply
        {
            public Reply(object body, int status = 200) { Body = body; Status = status; }
            public object Body { get; }
            public int Status { get; }
        }

        /// <summary>Path segments, query and body of one request; arguments are read from the query, then from a JSON body.</summary>
        private class Request
        {
            private readonly System.Collections.Specialized.NameValueCollection _query;
            private JObject _json;

            public Request(HttpListenerRequest request)
            {
                Path = request.Url.AbsolutePath.Trim('/').Split('/');
                _query = request.QueryString;
                using (var body = new MemoryStream())
                {
                    request.InputStream.CopyTo(body);
                    Body = body.ToArray();
                }
            }

            public string[] Path { get; }
            public byte[] Body { get; }

            public JObject Json()
            {
                if (_json == null)
                    _json = Body.Length == 0 ? throw new JsonReaderException("empty body") : JObject.Parse(Encoding.UTF8.GetString(Body));
                return _json;
            }

            public string Arg(string name)
            {
                var key = _query.AllKeys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                if (key != null) return _query[key];
                if (Body.Length == 0 || Body[0] != (byte)'{') return null;
                var token = Json().GetValue(name, StringComparison.OrdinalIgnoreCase);
                return token is JValue value && value.Value != null ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : null;
            }

            public double? Number(string name)
            {
                var text = Arg(name);
                if (text == null) return null;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                    ? value : throw new FormatException($"{name} is not a number: {text}");
            }

            public bool Flag(string name) => string.Equals(Arg(name), "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}

using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using DorneVex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorneVex.Communication;

/// <summary>
/// The status of the last call of a web-service client.
/// </summary>
public class CommunicationStatus
{
    public HttpStatusCode StatusCode { get; set; }

    /// <summary>
    /// The service's error text, or the transport failure; null on success.
    /// </summary>
    public string ErrorMessage { get; set; }
}

/// <summary>
/// A client of one web service, one instance per service. The subclass sets <see cref="_client"/>
/// with the service URL as base address. Bodies and answers are JSON; a call that gets an error
/// status returns default and leaves the status in <see cref="CurrentStatus"/>; a call that gets
/// no answer sets the status and throws.
/// </summary>
public abstract class HttpCommunicationBase<TSelf, TResponse> where TSelf : HttpCommunicationBase<TSelf, TResponse>, new()
{
    private static readonly Lazy<TSelf> _instance = new Lazy<TSelf>(() => new TSelf());

    public static TSelf Instance => _instance.Value;

    protected HttpClient _client;

    protected EndPoints _endPoint = new EndPoints();

    public CommunicationStatus CurrentStatus { get; private set; } = new CommunicationStatus();

    /// <summary>
    /// POSTs the body as JSON.
    /// </summary>
    public TResponse Send(object body) => Task.Run(() => SendAsync(body)).GetAwaiter().GetResult();

    /// <summary>
    /// GETs the service URL with the given query parameters.
    /// </summary>
    public TResponse Send(params KeyValuePair<string, object>[] query) =>
        Task.Run(() => SendRequestAsync(new HttpRequestMessage(HttpMethod.Get, WithQuery(query)))).GetAwaiter().GetResult();

    public Task<TResponse> SendAsync(object body) =>
        SendRequestAsync(new HttpRequestMessage(HttpMethod.Post, _client.BaseAddress)
        {
            Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
        });

    private Uri WithQuery(KeyValuePair<string, object>[] query)
    {
        var builder = new UriBuilder(_client.BaseAddress);
        var parameters = query.Select(i =>
            $"{Uri.EscapeDataString(i.Key)}={Uri.EscapeDataString(Convert.ToString(i.Value, CultureInfo.InvariantCulture) ?? string.Empty)}");
        var existing = builder.Query.TrimStart('?');
        builder.Query = string.Join("&", new[] { existing }.Where(i => i.Length > 0).Concat(parameters));
        return builder.Uri;
    }

    private async Task<TResponse> SendRequestAsync(HttpRequestMessage request)
    {
        using (request)
        {
            var token = FPToken.Instance.GetToken;
            if (token != null)
                request.Headers.TryAddWithoutValidation("Authorization", token);

            HttpResponseMessage response;
            string text;
            try
            {
                response = await _client.SendAsync(request).ConfigureAwait(false);
                text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                CurrentStatus = new CommunicationStatus { StatusCode = HttpStatusCode.ServiceUnavailable, ErrorMessage = e.Message };
                throw;
            }

            using (response)
            {
                if (!response.IsSuccessStatusCode)
                {
                    CurrentStatus = new CommunicationStatus { StatusCode = response.StatusCode, ErrorMessage = ErrorText(text) ?? response.ReasonPhrase };
                    return default;
                }

                CurrentStatus = new CommunicationStatus { StatusCode = response.StatusCode };
                return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<TResponse>(text);
            }
        }
    }

    /// <summary>
    /// The "message" (or "error") of a JSON error body, else the body itself.
    /// </summary>
    private static string ErrorText(string body)
    {
        if (string.IsNullOrWhiteSpace(body))
            return null;
        try
        {
            if (JToken.Parse(body) is JObject error)
                return (string)(error["message"] ?? error["error"]) ?? body;
        }
        catch (JsonException)
        {
        }
        return body;
    }
}

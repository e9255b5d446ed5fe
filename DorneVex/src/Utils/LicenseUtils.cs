using System.Net;
using System.Net.Http;
using System.Text;
using DorneVex.Communication;
using DorneVex.UserManagement;
using Newtonsoft.Json;
using NLog;

namespace DorneVex.Utils;

/// <summary>
/// The licence gate of the add-in commands: only the licence service's yes grants a licence.
/// </summary>
public class LicenseUtils
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Asks the licence service whether the signed-in user holds a licence for this add-in on this
    /// Revit build. On its yes the licence data goes to <see cref="UserInfoUtility"/> and the
    /// result is true; on any failure the user is told why, it is logged, the licence data stays
    /// null and the result is false.
    /// </summary>
    public bool CheckForLicense(string versionBuild, Logger logger)
    {
        UserInfoUtility.Instance.Clear();

        var token = FPToken.Instance.GetToken;
        if (token == null)
            return Refuse("You are not signed in. Please sign in to use this add-in.", logger);

        LicenseResponseObject answer;
        try
        {
            answer = Ask(token, versionBuild, out var status, out var body);
            if (status != HttpStatusCode.OK)
                return Refuse($"The licence service refused the licence ({(int)status} {status}). {ErrorText(body)}", logger);
        }
        catch (Exception e)
        {
            logger?.Error(e);
            return Refuse($"The licence service could not be reached: {e.Message}", logger);
        }

        if (answer == null || !answer.valid || answer.license == null)
            return Refuse($"No valid licence was granted. {answer?.message}", logger);

        UserInfoUtility.Instance.LicenseData = answer.license;
        UserInfoUtility.Instance.RegistrationData = answer.registration;
        logger?.Info("Licence granted.");
        return true;
    }

    private static LicenseResponseObject Ask(string token, string versionBuild, out HttpStatusCode status, out string body)
    {
        var request = new
        {
            addin = AppInit.Instance?.CacheFolderName,
            vendor = StaticInit.CurrentVendor,
            version_build = versionBuild
        };

        using (var client = new HttpClient { Timeout = Timeout })
        using (var message = new HttpRequestMessage(HttpMethod.Post, new EndPoints().URL_LICENSE))
        {
            message.Headers.TryAddWithoutValidation("Authorization", token);
            message.Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            var response = Task.Run(() => client.SendAsync(message)).GetAwaiter().GetResult();
            using (response)
            {
                status = response.StatusCode;
                body = response.Content == null ? null : Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                if (status != HttpStatusCode.OK)
                    return null;
            }
        }

        try
        {
            return JsonConvert.DeserializeObject<LicenseResponseObject>(body ?? string.Empty);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static string ErrorText(string body)
    {
        try
        {
            return JsonConvert.DeserializeObject<LicenseResponseObject>(body ?? string.Empty)?.message ?? body;
        }
        catch (JsonException)
        {
            return body;
        }
    }

    private bool Refuse(string reason, Logger logger)
    {
        UserInfoUtility.Instance.Clear();
        logger?.Error($"Licence check failed: {reason}");
        Notify(reason);
        return false;
    }

    /// <summary>
    /// Tells the user why the add-in does not start.
    /// </summary>
    protected virtual void Notify(string message) =>
        System.Windows.MessageBox.Show(message, "Licence", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
}

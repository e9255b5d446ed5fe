using System.IO;

namespace DorneVex.Utils;

/// <summary>
/// The signed-in user's access token, as the sign-in left it in the add-in's cache folder
/// (file FPToken); null when nobody is signed in.
/// </summary>
public class FPToken
{
    private static readonly Lazy<FPToken> _instance = new Lazy<FPToken>(() => new FPToken());

    public static FPToken Instance => _instance.Value;

    private static string TokenFileName => AppInit.Instance == null ? null : $"{AppInit.Instance.CachePath}\\FPToken";

    /// <summary>
    /// Sent as it is in the Authorization header of the web-service calls.
    /// </summary>
    public string GetToken
    {
        get
        {
            var fileName = TokenFileName;
            if (fileName == null || !File.Exists(fileName))
                return null;
            var token = File.ReadAllText(fileName).Trim();
            return token.Length == 0 ? null : token;
        }
    }

    /// <summary>
    /// Forgets the token and the licence data it was granted; the next command checks again.
    /// </summary>
    public void SignOut()
    {
        var fileName = TokenFileName;
        if (fileName != null && File.Exists(fileName))
            File.Delete(fileName);
        UserManagement.UserInfoUtility.Instance.Clear();
    }
}

using Newtonsoft.Json;

namespace DorneVex.UserManagement;

/// <summary>
/// The licence and registration of the signed-in user, as the licence service granted them;
/// both are null until a licence check succeeds.
/// </summary>
public class UserInfoUtility
{
    private static readonly Lazy<UserInfoUtility> _instance = new Lazy<UserInfoUtility>(() => new UserInfoUtility());

    public static UserInfoUtility Instance => _instance.Value;

    public LicenseDataObject LicenseData { get; set; }

    public RegistrationDataObject RegistrationData { get; set; }

    public void Clear()
    {
        LicenseData = null;
        RegistrationData = null;
    }
}

/// <summary>
/// The licence service's answer.
/// </summary>
public class LicenseResponseObject
{
    public bool valid { get; set; }
    public string message { get; set; }
    public LicenseDataObject license { get; set; }
    public RegistrationDataObject registration { get; set; }
}

public class LicenseDataObject
{
    /// <summary>A trial licence is limited to the sample models of <see cref="test_models"/>.</summary>
    public bool trial { get; set; }
    public TestModelsObject test_models { get; set; }
}

public class TestModelsObject
{
    /// <summary>The project GUIDs of the sample models.</summary>
    public List<string> guids { get; set; } = new List<string>();
    public string download_link { get; set; }
}

public class RegistrationDataObject
{
    public string license_key { get; set; }
}

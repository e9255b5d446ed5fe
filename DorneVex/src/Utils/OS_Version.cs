using DorneVex.Enums;

namespace DorneVex.Utils;

/// <summary>
/// The Windows version the add-in runs on.
/// </summary>
public static class OS_Version
{
    /// <summary>
    /// Names of the running system, the most precise first: "WIN" and the NT version times ten
    /// (WIN61 for Windows 7, WIN100 for Windows 10 and 11).
    /// </summary>
    public static IEnumerable<string> OS_PossibleNames()
    {
        var version = Environment.OSVersion.Version;
        yield return $"WIN{version.Major * 10 + version.Minor}";
        yield return Environment.OSVersion.VersionString;
    }

    /// <summary>
    /// True when the named system is newer than <paramref name="version"/>.
    /// </summary>
    public static bool IsBiggerThen(string osName, OS_VersionEnum version) =>
        osName != null && osName.StartsWith("WIN") && int.TryParse(osName.Substring(3), out var number) && number > (int)version;
}

namespace DorneVex.Enums;

/// <summary>
/// Windows versions, valued by their NT version times ten (6.1 for Windows 7).
/// </summary>
public enum OS_VersionEnum
{
    WIN7 = 61
}

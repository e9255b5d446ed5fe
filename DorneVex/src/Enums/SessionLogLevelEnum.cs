namespace DorneVex.Enums;

/// <summary>
/// Light records only operations; Detailed also records the project identity.
/// </summary>
public enum SessionLogLevelEnum
{
    Light,
    Detailed
}

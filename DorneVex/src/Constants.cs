namespace DorneVex;

/// <summary>
/// Constants shared by the add-ins.
/// </summary>
public static class Constants
{
}

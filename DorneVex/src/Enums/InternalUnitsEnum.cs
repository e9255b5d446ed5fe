namespace DorneVex.Enums;

/// <summary>
/// Length unit of the geometry an add-in hands over: metres, or feet when Imperial.
/// </summary>
public enum InternalUnitsEnum
{
    Metric,
    Imperial
}

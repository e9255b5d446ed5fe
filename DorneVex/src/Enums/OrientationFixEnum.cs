namespace DorneVex.Enums;

/// <summary>
/// How surface orientations read from the host are corrected: not at all, from the analytical
/// space, or surface by surface.
/// </summary>
public enum OrientationFixEnum
{
    None,
    AnalyticalSpace,
    FixSurface
}

namespace DorneVex.Enums;

/// <summary>
/// How the main window sits among the host's windows: ParentWindow gives it the host as owner,
/// PinToTop keeps it topmost.
/// </summary>
public enum WindowSettingsEnum
{
    Private,
    Public,
    ParentWindow,
    PinToTop
}

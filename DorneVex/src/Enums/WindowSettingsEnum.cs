namespace DorneVex.Enums;

/// <summary>
/// How the main window sits among the host's windows: ParentWindow gives it the host as owner,
/// PinToTop keeps it topmost. Settings are cached by number, so each name keeps its number.
/// </summary>
public enum WindowSettingsEnum
{
    Private,
    ParentWindow = 2,
    PinToTop,
    // The name the settings screen tests for the same choice.
    Public = PinToTop
}

namespace DorneVex.Enums;

/// <summary>
/// User operations recorded in the session log; the member name is what is logged.
/// </summary>
public enum SessionOperation
{
    ApplySelectedCode,
    BuildingPreviewRequest,
    CHANGE_A_NAME,
    CreateCustomGroup,
    GetCodesFromServer,
    GlassAnalytics,
    GlassProductExpert,
    ModelCheckerOpen,
    RefreshButtonClicked,
    SHADED_ANIMATION,
    SnapshotCreate,
    UnitSettingsChanged,
    app_obnonix
}

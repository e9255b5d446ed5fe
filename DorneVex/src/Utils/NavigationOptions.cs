namespace DorneVex.Utils;

/// <summary>
/// Settings for the next NavigationService.Navigate call only; the service starts afresh after it.
/// </summary>
public class NavigationOptions
{
    /// <summary>Shows the window modally (ShowDialog) instead of Show.</summary>
    public bool NavigateAsDialog { get; set; }

    /// <summary>
    /// Called with the new view model before its window is shown; false keeps the window closed
    /// while the view model is still returned.
    /// </summary>
    public Func<object, bool> ShowValidationFunc { get; set; }
}

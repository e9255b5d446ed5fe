/*
 * Supplies fixed text for the About screen: the application name from resources, a version string,
 * a support address and release notes.
 */
using System.Collections.Generic;

namespace ElroRia.ViewModel;

public class AboutVM : FPViewModelBase
{
    #region Properties

    public virtual string ApplicationName => Properties.Resources.ApplicationName;


    public virtual string ApplicationVersion => "8.0 Beta";


    public virtual string WwwAddress => "https://www.support.example/";

    /// <summary>
    /// Builds a new list on every read, so edits to a returned list are not kept.
    /// </summary>
    public virtual List<string> WhatsNew => new()
    {
        "Supports Revit 2025",
        "Better Performance",
        "Improvements and Maintenance"
    };

    #endregion

    #region Constructor
    #endregion

}

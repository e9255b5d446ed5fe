namespace ZenmeTec;

/// <summary>
/// The add-in's settings: its cache folder, and the ribbon panel whose button starts it.
/// </summary>
public class AppInit : DorneVex.AppInit
{
    public override string CacheFolderName => "ZenmeTec";
    public override string CachePath => base.CachePath + "\\" + CacheFolderName;
    public override string RibbonPanelName => "Analysis";
}

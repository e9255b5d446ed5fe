/*
 * Overrides the base add-in settings with this add-in's cache folder, regionalization flag,
 * default glazing and code thermal models, and fixed paths, identifiers and web addresses. The
 * `=>` members build a new object or string on every read, so a caller that edits a returned
 * DefaultGlass or DefaultCode never changes the next one handed out.
 */
using ElroRia.Properties;

namespace ElroRia;

using DorneVex.Model;
using System;

public class AppInit : DorneVex.AppInit
{
    public override string CacheFolderName { get; } = "ElroRia";
    /// <summary>
    /// Appends CacheFolderName to whatever base.CachePath returns, joined by a backslash.
    /// </summary>
    public override string CachePath => $"{base.CachePath}\\{CacheFolderName}";
    public override bool Regionalization { get; } = true;

    public override GlassThermalModel DefaultGlass => new()
    {
        name = "Double glazing domestic SC=0.4",
        uv = 3.13,
        shgc =
        [
            new Shgc
            {
                value = 0.39
            }
        ],
        vlt = 0.59
    };

    public override CodeThermalModel DefaultCode => new()
    {
        name = Resources.Default,
        year = null,
        usage = Resources.DefaultCodeUsage,
        roof = 0.18,
        floor = 0.22,
        wall = 0.26,
        glass = 1.6,
        percent_glazing = 95
    };

    public override string DefaultWebSite => "https://www.elroria.com/";
    public override string InstallFolderPath => @"\Autodesk\ApplicationPlugins\ElroRiaPremium.bundle\Contents\Source\";
    public override string RibbonPanelName => "ElroRia";
    public override string AddinReloadId => @"CustomCtrl_%CustomCtrl_%Add-Ins%ElroRia%btnElroRiaPerformance";
    public override string SimulatedTypeName => "ElroRia Simulation";
    public override string GuardianGlassAnalytics => "https://analytics.partner.example/app/configure";
    public override string SessionLogsFileName => "FPProjectNames.json";
}

using DorneVex.Enums;
using DorneVex.Model;

namespace DorneVex;

/// <summary>
/// Configuration of the running add-in. Each add-in sets <see cref="Instance"/> to its own subclass
/// first thing and overrides what differs; every member has a default here.
/// </summary>
public class AppInit
{
    public static AppInit Instance { get; set; }

    public virtual string CacheFolderName { get; }

    /// <summary>
    /// The root of every add-in's cache folder (the user's local application data); subclasses
    /// append their <see cref="CacheFolderName"/>.
    /// </summary>
    public virtual string CachePath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

    public virtual bool Regionalization { get; }

    public virtual GlassThermalModel DefaultGlass { get; }

    public virtual CodeThermalModel DefaultCode { get; }

    public virtual SolidThermalModel DefaultWall => new SolidThermalModel
    {
        FamilyName = "Basic Wall",
        TypeName = "Generic - 200mm",
        UValue = 0.3067,
        RValue = 3.2609,
        ThermalMass = 2.862,
        Absorbtance = 0.1,
        Roughness = 1
    };

    public virtual SolidThermalModel DefaultGroundFloor => new SolidThermalModel
    {
        FamilyName = "Floor",
        TypeName = "Generic Floor - 400mm",
        UValue = 0.5225,
        RValue = 1.9139,
        ThermalMass = 249.66,
        Absorbtance = 0.1,
        Roughness = 1
    };

    public virtual SolidThermalModel DefaultRoof => new SolidThermalModel
    {
        FamilyName = "Basic Roof",
        TypeName = "Generic Roof - 400mm",
        UValue = 0.5225,
        RValue = 1.9139,
        ThermalMass = 249.66,
        Absorbtance = 0.1,
        Roughness = 1
    };

    public virtual string DefaultWebSite { get; }

    /// <summary>
    /// Install folder of the add-in, relative to the common application data folder.
    /// </summary>
    public virtual string InstallFolderPath { get; }

    public virtual string RibbonPanelName { get; }

    public virtual string AddinReloadId { get; }

    public virtual string SimulatedTypeName { get; }

    public virtual string GuardianGlassAnalytics { get; }

    /// <summary>
    /// File under <see cref="CachePath"/> that maps document titles to session-log project ids.
    /// </summary>
    public virtual string SessionLogsFileName => "FPProjectNames.json";

    public virtual bool IsQuickBuildingFixAvailable => true;

    public virtual bool IsRefreshAvailable => true;

    public virtual bool Vendorization { get; }

    /// <summary>
    /// Length unit of the geometry handed to the viewer.
    /// </summary>
    public virtual InternalUnitsEnum InternalUnits => InternalUnitsEnum.Metric;

    public virtual string OpenedDocumentName { get; set; }
}

/*
 * Finer warning groups for glass, thermal, room bounding, analytical and energy model checks;
 * GlassAnalyticalProperties is 0 and the default.
 */
namespace ElroRia.Utils.Enums
{
    public enum WarningSubCategoryEnum
    {
        GlassAnalyticalProperties,
        WallsThermalProperties,
        FloorsThermalProperties,
        RoofsThermalProperties,
        RoomBounding,
        AnalyticalSurfaces,
        AnalyticalSpaces,
        EnergyModelWarnings,
        EnergtModelSettings,
        EnergyModel_Warnings = EnergyModelWarnings,
        EnergyModel_Settings = EnergtModelSettings,
        General
    }
}

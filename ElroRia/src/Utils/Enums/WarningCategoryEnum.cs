/*
 * Top-level groups for model warnings; None is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum WarningCategoryEnum
    {
        None,
        EnergyModel,
        BuildingElements,
        AnalyticalElements,
        Levels,
        Major
    }
}

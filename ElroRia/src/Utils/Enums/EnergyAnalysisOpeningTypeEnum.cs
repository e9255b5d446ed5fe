/*
 * Kinds of opening used for energy analysis; Door is 0 and the default.
 */
namespace ElroRia.Utils.Enums
{
    public enum EnergyAnalysisOpeningTypeEnum
    {
        Door,
        Window,
        Skylight,
        Air,
        NotParsed
    }
}

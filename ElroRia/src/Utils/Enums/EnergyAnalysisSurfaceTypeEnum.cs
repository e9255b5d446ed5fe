/*
 * Surface types of the virtual elements built by GetVirtualElement, stored as their type id.
 */
namespace ElroRia.Utils.Enums
{
    public enum EnergyAnalysisSurfaceTypeEnum
    {
        Wall,
        Floor,
        Roof,
        ShadingSurface
    }
}

/*
 * Which set of model elements a view shows; ViewNone is 0 and the default.
 */
namespace ElroRia.Utils.Enums
{
    public enum ViewTypeEnum
    {
        ViewNone,
        ViewBuildingElements,
        ViewAnalyticalSurfaces,
        ViewAnalyticalSpaces
    }
}

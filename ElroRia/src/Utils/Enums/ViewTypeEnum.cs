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
        ViewAnalyticalSpaces,
        // Names the add-ins use for the same views: the physical building elements, the analytical
        // wall surfaces and the surfaces split by space.
        Physical = ViewBuildingElements,
        RawDesign = ViewBuildingElements,
        Analytical = ViewAnalyticalSurfaces,
        LocalModel = ViewAnalyticalSurfaces,
        SplittedModel = ViewAnalyticalSpaces
    }
}

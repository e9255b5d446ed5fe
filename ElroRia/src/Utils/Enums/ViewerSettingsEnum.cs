/*
 * Keys naming 3D viewer settings, numbered 0 to 12 in declared order, so inserting a member
 * mid-list renumbers every member after it.
 */
namespace ElroRia.Utils.Enums
{
    public enum ViewerSettingsEnum
    {
        MSAALevel,
        EnableSwapChainRendering,
        EnableD2DRendering,
        IsInteractive,
        AutoUpdateOcree,
        IsHitTestVisible,
        CullBackMode,
        DynamicGeometryBuffer,
        SimplifyGeometry,
        SimplifyGeometryTolerance,
        ShowOrientationCube,
        ShowCoordinateSystem,
        ShowFpsInfo
    }
}

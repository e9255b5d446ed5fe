/*
 * Fixed reflectance values; LIGHT equals SurfaceTransient's hard-coded 0.6.
 */
namespace ElroRia.Utils.Enums;

public class InternalSurfaceReflectance
{

    public const double DARK = 0.4;
    public const double MEDIUM = 0.5;
    public const double LIGHT = 0.6;
}

/*
 * How a rendered bitmap reads: too few drawn pixels to tell, almost all dark, almost all bright, or
 * mixed.
 */
namespace ElroRia.Utils.Enums
{
    public enum BitmapBrightnessStateEnum
    {
        NotSpecified,
        Dark,
        Bright,
        Mixed
    }
}

/*
 * Selects a window's width or height; Width is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum WindowDimension
    {
        Width,
        Height
    }
}

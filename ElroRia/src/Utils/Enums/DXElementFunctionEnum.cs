/*
 * Kinds of element function; None is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum DXElementFunctionEnum
    {
        None,
        Interior,
        Exterior,
        Other,
        Foundation,
        PartOfVerticalCore,
        // The export's name for a wall that is neither interior nor exterior.
        Unknown = Other
    }
}

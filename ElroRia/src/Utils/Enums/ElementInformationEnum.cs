/*
 * Three named colours for element information, numbered 0 to 2 in declared order.
 */
namespace ElroRia.Utils.Enums
{
    public enum ElementInformationEnum
    {
        White,
        Blue,
        Gray
    }
}

/*
 * Selection states numbered from None (0) up to Selected (3), in declared order.
 */
namespace ElroRia.Utils.Enums
{
    public enum SelectionStatusEnum
    {
        None,
        Pointed,
        Highlighted,
        Selected
    }
}

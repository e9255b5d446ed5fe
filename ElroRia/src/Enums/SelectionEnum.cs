/*
 * What the charts currently show: nothing selected, one or several selected surfaces, the whole
 * building or one selected item.
 */
namespace ElroRia.Enums
{
    public enum SelectionEnum
    {
        None,
        Single,
        Multiple,
        Building,
        // The name the charts' header tests for one selected surface.
        Surface = Single
    }
}

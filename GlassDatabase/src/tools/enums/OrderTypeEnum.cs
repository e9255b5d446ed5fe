/*
 * Direction used by GlassViewModel's sort and flipped by SortByUC.
 */
namespace GlassDatabase.tools.enums
{
    public enum OrderTypeEnum
    {
        Ascending,
        Descending
    }
}

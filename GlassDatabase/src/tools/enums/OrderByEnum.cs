/*
 * The column the glass list is sorted by; None leaves the filtered order.
 */
namespace GlassDatabase.tools.enums
{
    public enum OrderByEnum
    {
        None,
        Description,
        UV,
        SHGC,
        VLT
    }
}

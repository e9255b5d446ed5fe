/*
 * The glass field that GlassViewModel's search text is matched against.
 */
namespace GlassDatabase.tools.enums
{
    public enum SearchByEnum
    {
        Anything,
        Name,
        Description,
        Source,
        Regions
    }
}

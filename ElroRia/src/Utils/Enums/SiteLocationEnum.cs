/*
 * Kinds of site setting; Urban is 0 and therefore the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum SiteLocationEnum
    {
        Urban,
        Suburban,
        Rural
    }
}

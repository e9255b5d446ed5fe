/*
 * Kinds of refresh, from None (0) to HardRefresh (3); None is the default.
 */
namespace ElroRia.Utils.Enums
{
    public enum RefreshTypeEnum
    {
        None,
        Auto,
        SoftRefresh,
        HardRefresh
    }
}

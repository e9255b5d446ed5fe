/*
 * Wall kinds; Unknown is -1, so Basic is 0 and default(WallKindEnum) is Basic, not Unknown.
 */
namespace ElroRia.Utils.Enums
{
    public enum WallKindEnum
    {
        Unknown = -1,
        Basic,
        Curtain,
        Stacked,
        Base = Basic
    }
}

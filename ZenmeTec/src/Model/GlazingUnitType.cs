/*
 * Lists the glazing unit kinds, ending with an Invalid member.
 */
namespace ZenmeTec.Model
{
    public enum GlazingUnitType
    {
        Window,
        SolidPanel,
        GlazedPanel,
        CurtainWallPanel,
        SubPanel,
        CurtainWall,
        Invalid
    }
}

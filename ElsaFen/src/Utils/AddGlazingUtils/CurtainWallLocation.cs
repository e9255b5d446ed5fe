/*
 * Names where a curtain wall sits; None is the zero default.
 */
namespace ElsaFen.Utils.AddGlazingUtils
{
    public enum CurtainWallLocation
    {
        None,
        Centre,
        Left,
        Right
    }
}

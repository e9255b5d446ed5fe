/*
 * A wall building element; Kind tells basic, curtain and stacked walls apart.
 */
using ElroRia.Utils.Enums;

namespace ElroRia.Model
{
    public class FPWallElementModel : FPWallBaseModel
    {
        public WallKindEnum Kind { get; set; }
    }
}

/*
 * Adds no members, so glazing elements are told apart only by this type.
 */
using ElroRia.Utils.Enums;

namespace ElroRia.Model
{
    public class FPGlazingElementModel : FPBuildingElementModel
    {
    }
}

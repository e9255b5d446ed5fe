/*
 * Tag type that adds nothing to TagElementObject.
 */
using DorneVex.Objects;

namespace ElroRia.Utils.Objects.TagElementObjects
{
    public class TagLineInfoObject : TagElementObject
    {
    }
}

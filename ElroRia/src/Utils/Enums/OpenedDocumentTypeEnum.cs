/*
 * Document kinds recognised on opening; Invalid is 0 and therefore the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum OpenedDocumentTypeEnum
    {
        Invalid,
        FPE,
        OBJ,
        ZIP
    }
}

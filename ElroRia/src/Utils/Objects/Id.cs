/*
 * UniqueId joins DocumentId and ElementId with a hyphen. For example, document 3 and element 42
 * give "3-42".
 */
namespace ElroRia.Utils.Objects
{
    public class Id
    {
        public int ElementId { get; set; }

        public int DocumentId { get; set; }

        public string UniqueId => $"{DocumentId}-{ElementId}";
    }
}

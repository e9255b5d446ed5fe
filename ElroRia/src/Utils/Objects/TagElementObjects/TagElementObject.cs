/*
 * Extends InteractiveTagObject with an element id, a category id, a selection status and an
 * optional selection colour.
 */
using DorneVex.Objects;
using System.Windows.Media;
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects.TagElementObjects
{
    public class TagElementObject : InteractiveTagObject
    {
        public string ElementUniqueId { get; set; }
        public int CategoryId { get; set; }
        public SelectionStatusEnum SelectionStatus { get; set; }
        public Color? SelectionColor { get; set; }
    }
}

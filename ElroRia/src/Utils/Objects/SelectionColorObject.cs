/*
 * Assigns a display color to an element, found by its unique id, together with its category and
 * function enum values.
 */
using ElroRia.Utils.Enums;
using System.Windows.Media;

namespace ElroRia.Utils.Objects
{
    public class SelectionColorObject
    {
        public string ElementUniqueId { get; set; }

        public BuiltInCategoryEnum Category { get; set; }

        public DXElementFunctionEnum Function { get; set; }

        public Color Color { get; set; }
    }
}

/*
 * One family type in the quick fix list: the type, the analytical properties it has (or a "none"
 * text), the elements of that type, and whether it is selected and fixed.
 */
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class QuickFixModel
    {
        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public string AnalyticalPropertyName { get; set; }
        public List<int> ElementsIds { get; set; }
        public bool IsSelected { get; set; }
        public bool IsFixed { get; set; }
    }
}

/*
 * Revit selection filter that lets the user pick only elements in the mass category. It rejects
 * uncategorised elements and every reference pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ElroRia_Concept.Utils
{
    public class SelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element e)
        {
            if (e.Category == null) return false;
            return e.Category.Id.IntegerValue.Equals((int)BuiltInCategory.OST_Mass);
        }

        public bool AllowReference(Reference r, XYZ p)
        {
            return false;
        }
    }
}

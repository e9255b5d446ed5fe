/*
 * Pairs a Revit document with an integer id and a main-document flag.
 */
using Autodesk.Revit.DB;

namespace Common_Revit.Model
{
    public class FPDocument
    {
        public int DocumentId { get; set; }
        public bool IsMainDocument { get; set; }
        public Document Document { get; set; }
    }
}

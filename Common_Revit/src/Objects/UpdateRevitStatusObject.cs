/*
 * Holds one family type's update result: its symbol id, family and type names, outcome and a
 * free-text message.
 */
using Common_Revit.Enums;

namespace Common_Revit.Objects
{
    public class UpdateRevitStatusObject
    {
        public int SymbolId { get; set; }
        public string FamilyName { get; set; }
        public string FamilyTypeName { get; set; }
        public UpdateRevitEnum Status { get; set; }
        public string Message { get; set; }
    }
}

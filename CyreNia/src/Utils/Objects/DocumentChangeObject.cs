/*
 * Holds one recorded element change: its id, the user operation type, and the transaction's name
 * and undo operation.
 */
using Autodesk.Revit.DB.Events;
using ElroRia.Utils.Enums;

namespace CyreNia.Utils.Objects
{
    public class DocumentChangeObject
    {
        public int ElementId { get; set; }

        public UserOperationTypeEnum UserOperationType { get; set; }

        public string TransactionName { get; set; }

        public UndoOperation TransactionType { get; set; }
    }
}

/*
 * Declares delegate types taking a transaction name, matching the manager's started, committed and
 * rolled-back callback shape.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Common_Revit.Transactions
{
    public delegate void TransactionStartedHandler(string name);
    public delegate void TransactionCommitedHandler(string name);
    public delegate void TransactionRolledBackHandler(string name);

}

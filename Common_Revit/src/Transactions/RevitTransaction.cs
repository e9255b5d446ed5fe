/*
 * Pairs a name with a delegate that gets the UI application; the manager runs it inside a
 * transaction of that name.
 */
namespace Common_Revit.Transactions
{
    public delegate void TransactionDelegate(Autodesk.Revit.UI.UIApplication application);

    public class RevitTransaction
    {
        public TransactionDelegate Del { get; }
        public string Name { get; }

        public RevitTransaction(string name, TransactionDelegate del)
        {
            Name = name;
            Del = del;
        }

    }
}

/*
 * Main view model that reuses the shared base and only swaps in the concept add-in's own tab menu.
 */
using Common_Revit.Transactions;
using CyreNia.ViewModel;


namespace ElroRia_Concept.ViewModel
{
    public class MainVM : CyreNia.ViewModel.MainVM
    {
        public MainVM(RevitTransactionManager transactionManager) : base(transactionManager)
        {
            Menu = new TabMenuVM(this);
        }
    }
}

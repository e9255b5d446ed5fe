/*
 * Main view model of this add-in: it passes the transaction manager to the shared base and swaps
 * in this add-in's own tab menu.
 */
using System.Windows;
using Autodesk.Revit.UI;
using DorneVex.Utils.Command;
using Common_Revit.Transactions;
using ElroRia.ViewModel;
using CyreNia.ViewModel;

namespace ElsaFen.ViewModel
{
    public class MainVM : CyreNia.ViewModel.MainVM
    {
        public MainVM(RevitTransactionManager transactionManager) : base(transactionManager)
        {
            Menu = new TabMenuVM(this);
        }
    }
}

/*
 * Lazily creates one shared accessor. On each read, it matches the data context of
 * StaticInit.MainView against MainVM first, then SplashscreenVM, and returns that view model's
 * Transaction. A null view or any other data context falls to the discard arm and yields null.
 */
using DorneVex;
using CyreNia.ViewModel;
using System.Windows;
using Common_Revit.Transactions;

namespace CyreNia.Utils;

/// <summary>Wrapper class to get the current RevitTransactionManager from the active MainVM.</summary>
public class GetTransactionManager
{
    /// <summary>Singleton instance of this class. This property must yield the same instance every time.</summary>
    private static GetTransactionManager _instance;
    /// <summary>
    /// The ??= assignment builds the object only on the first read, and later reads return the
    /// stored one.
    /// </summary>
    public static GetTransactionManager Instance => _instance ??= new GetTransactionManager();

    /// <summary>A RevitTransactionManager object received from the view model of the main view.</summary>
    public RevitTransactionManager TransactionManager => (FrameworkElement)StaticInit.MainView switch
    {
        { DataContext: MainVM mainVM } => mainVM.Transaction,
        { DataContext: SplashscreenVM splashscreenVM } => splashscreenVM.Transaction,
        _ => null
    };
}

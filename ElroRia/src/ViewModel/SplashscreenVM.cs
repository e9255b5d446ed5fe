/*
 * Splash-screen view model that shows a fixed title and the assembly version, and notifies the
 * view when the extracting flag changes; a confirmed sign-out ends the token session and then
 * calls the owner's close callback.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Properties;
using ElroRia.Utils.BuildingAnalyze;
using GlassDatabase;
using Microsoft.Win32;

namespace ElroRia.ViewModel;

public class SplashscreenVM : FPViewModelBase
{
    protected BuildingCalculator _buildingCalculator;

    private bool _buildingExtracting;
    public virtual string Title { get => "ElroRia"; }
    public virtual string Title1 { get => NavigationService.Instance.AssemblyVersion; }


    #region model
    public bool BuildingExtracting
    {
        get => _buildingExtracting;
        set
        {
            _buildingExtracting = value;
            // Raises the notification even when the new value equals the old one.
            OnPropertyChanged(() => BuildingExtracting);
        }
    }
    #endregion model
    
    public Action OnSplashscreenClose { get; set; }
    
    #region command
    public ICommand SignOutCommand
    {
        get => new DelegateCommand(SignOut);
    }

    private void SignOut()
    {
        if (MessageBox.Show(Resources.SignOutWarning, Resources.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) 
        {
            FPToken.Instance.SignOut();
            // The owner must assign OnSplashscreenClose first; a null callback throws here after
            // sign-out has already happened.
            OnSplashscreenClose();
        }
    }

    #endregion
}

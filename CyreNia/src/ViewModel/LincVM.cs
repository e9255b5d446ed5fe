/*
 * Extends the glass view model with two actions: opening the surface-repair tool through a
 * delegate the host supplies, and synchronizing the glass database after the user confirms.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common_Revit.Transactions;
using DorneVex.Model.ComparisonSettings;
using DorneVex.Model;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Model;
using GlassDatabase.tools;
using DorneVex;
using DorneVex.Enums;
using DorneVex.UserControls;
using ElroRia.Utils;
using CyreNia.Utils;
using CyreNia.View;
using NLog;
using System;
using System.Windows;
using System.Windows.Input;
using GlassDatabase.View;
using Common_Revit.Objects;
using System.Reflection.Metadata.Ecma335;
using Newtonsoft.Json;
using Common_Revit;
using System.Windows.Controls;
using CyreNia.Properties;
using DorneVex.Model.ComparisonSettings.View;

namespace CyreNia.ViewModel;

public class LincVM : LincBaseVM
{
    private bool _isSurfaceFixActive;
    public bool IsSurfaceFixActive
    {
        get => _isSurfaceFixActive;
        // Raises change notification on every set, even when the value is unchanged.
        set
        {
            _isSurfaceFixActive = value;
            OnPropertyChanged(() => IsSurfaceFixActive);
        }
    }

    public ICommand SurfaceFixCommand => new DelegateCommand(SurfaceFix);

    public ICommand SyncDatabaseCommand => new DelegateCommand(SyncDatabase);

    /// <summary>
    /// Assigned by the host; while null, SurfaceFixCommand does nothing.
    /// </summary>
    public Action OpenSurfaceFix { get; set; }

    public LincVM(FPProjectModel project) : base(project)
    {
    }

    private void SurfaceFix()
    {
        OpenSurfaceFix?.Invoke();
    }

    private void SyncDatabase()
    {
        // Any answer other than Yes leaves the database untouched.
        if(MessageBox.Show(Resources.GlassSyncQuestion,ElroRia.Properties.Resources.Question,MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
        {
            // Set before Navigate so the synchronizer is opened as a dialog.
            NavigationService.Instance.Options.NavigateAsDialog = true;
            NavigationService.Instance.Navigate<GlassDbSynchronizerVM>(true);
        }
    }
}

/*
 * Runs the splash-screen step that gets the building before the main views open. Either a new
 * energy model is created and the building is exported and extracted, or a cached building is
 * loaded. The constructor reads the cache managers to set the model choice and which actions
 * apply, and it subscribes once to navigation so that a fresh BuildingCalculator exists
 * afterwards. GetData wires the calculator's callbacks to the bindable progress flags and ends by
 * reporting success to ProcessDone. Disposal stops exporting and re-enables the ribbon panel.
 */
using Autodesk.Revit.DB.Analysis;
using Common_Revit.Transactions;
using DorneVex.Base;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using DorneVex.ViewModel;
using ElroRia.Model.DX;
using ElroRia.Utils.CacheUtils;
using ElroRia.ViewModel;
using CyreNia.Utils.BuildingAnalyze;
using System.Windows.Forms;
using System.Windows.Input;

namespace CyreNia.ViewModel;

public abstract class SplashscreenVM : ElroRia.ViewModel.SplashscreenVM
{
    public RevitTransactionManager Transaction { get; }
    

    private bool _energyModelCached = false;

    private bool _createNewEnergyModel = false;

    private bool _creatingEnergyModel = false;

    private bool _buildingExporting = false;

    private double _buildingExportingProgress = 0.0;

    private bool _continueEnable = false;

    public override string Title1 => "ElroRia for Revit  ";

    public bool EnergyModelCached
    {
        get => _energyModelCached;
        set
        {
            _energyModelCached = value;
            OnPropertyChanged(() => EnergyModelCached);
        }
    }

    public bool CreateNewEnergyModel
    {
        get => _createNewEnergyModel;
        set
        {
            _createNewEnergyModel = value;
            OnPropertyChanged(() => CreateNewEnergyModel);
        }
    }

    public bool CreatingEnergyModel
    {
        get => _creatingEnergyModel;
        set
        {
            _creatingEnergyModel = value;
            OnPropertyChanged(() => CreatingEnergyModel);
        }
    }

    public bool BuildingExporting
    {
        get => _buildingExporting;
        set
        {
            _buildingExporting = value;
            OnPropertyChanged(() => BuildingExporting);
        }
    }

    public double BuildingExportingProgress
    {
        get => _buildingExportingProgress;
        set
        {
            _buildingExportingProgress = value;
            OnPropertyChanged(() => BuildingExportingProgress);
        }
    }

    public bool ContinueEnabled
    {
        get => _continueEnable;
        set
        {
            _continueEnable = value;
            OnPropertyChanged(() => ContinueEnabled);
        }
    }

    /// <summary>
    /// Receives true or false once the building is extracted or loaded from cache, and false when
    /// setting up the new-model path throws.
    /// </summary>
    public Action<bool>? ProcessDone { get; set; }

    /// <summary>
    /// Each read of these command properties builds a new DelegateCommand.
    /// </summary>
    public ICommand StartCommand => new DelegateCommand(Start);

    public ICommand ContinueCommand => new DelegateCommand(Continue);

    public ICommand EnergyModelSettingsCommand => new DelegateCommand(OpenEnergyModelSettings);

    public ICommand SettingsCommand => new DelegateCommand(() =>
    {
        NavigationService.Instance.Options.NavigateAsDialog = true;
        NavigationService.Instance.Navigate<ApplicationSettingsVM>();
    });

    public SplashscreenVM(RevitTransactionManager transactionManager)
    {
        NavigationService.Instance.Navigated += Instance_Navigated;
        Transaction = transactionManager;
        this.CreateNewEnergyModel = true;
        // EnergyModelCached needs both a temporary cache model and cached building data, while
        // ContinueEnabled needs data in either the temporary or the permanent cache.
        if (TemporaryCacheManager.Instance.GetCache() != null && BuildingCacheManager.Instance.IsDataCached())
        {
            this.EnergyModelCached = true;
        }
        if (TemporaryCacheManager.Instance.IsDataCached() || PermamentCacheManager.Instance.IsDataCached())
        {
            ContinueEnabled = true;
        }
    }

    private void Instance_Navigated(bool? success)
    {
        // Unsubscribes first, so only the first navigation after construction replaces the
        // calculator; GetData and OnDisposed cast it to BuildingCalculator.
        NavigationService.Instance.Navigated -= Instance_Navigated;
        _buildingCalculator = new BuildingCalculator(Logger);
    }
    protected abstract void Start();

    protected void GetData()
    {
        if (CreateNewEnergyModel)
        {
            CreatingEnergyModel = true;
            // Pumps pending window messages so the view can show CreatingEnergyModel before the
            // calculator's work starts on this thread.
            Application.DoEvents();
            try
            {
                var calculator = (_buildingCalculator as BuildingCalculator);
                // Assigned with = here, which drops earlier handlers; OnEnergyModelCreated is
                // added with += further down so that both run.
                calculator.EnergyModelCreated = ((EnergyAnalysisDetailModel eadm) =>
                {
                    CreatingEnergyModel = false;
                });

                calculator.BuildingExportStarted = (() => 
                {
                    BuildingExporting = true;
                });

                calculator.BuildingExportProgressChanged = ((double progress) =>
                {
                    BuildingExportingProgress = progress;
                    Application.DoEvents();
                });

                // The export result is not checked: extraction is flagged either way, and its own
                // result goes to ProcessDone.
                calculator.BuildingExported = ((bool success) =>
                {
                    BuildingExporting = false;
                    BuildingExtracting = true;
                });

                calculator.BuildingExtracted = ((bool extracted) =>
                {
                    BuildingExtracting = false;
                    ProcessDone?.Invoke(extracted);
                });
                calculator.EnergyModelCreated += OnEnergyModelCreated;
                calculator.ExportAndExtractBuilding();
            }
            catch (Exception)
            {
                ProcessDone?.Invoke(false);
            }
        }
        else
        {
            // In the cached path, the calculator's callback only clears BuildingExtracting, and
            // ProcessDone receives whatever success GetCachedBuilding reports.
            BuildingExtracting = true;
            this._buildingCalculator.BuildingExtracted = (extracted) =>
            {
                BuildingExtracting = false;
            };
            this._buildingCalculator.GetCachedBuilding((success) =>
            {
                ProcessDone?.Invoke(success);
            });
        }
    }

    private void Continue()
    {
        // Uses the current CreateNewEnergyModel choice, which the constructor defaults to true.
        GetData();
    }

    private void OpenEnergyModelSettings()
    {
        // Options lives on the shared NavigationService instance, so the dialog flag is set before
        // Navigate.
        NavigationService.Instance.Options.NavigateAsDialog = true;
        NavigationService.Instance.Navigate<EnergyModelSettingsVM>(Transaction);
    }

    public void CloseAddin()
    {
        OnSplashscreenClose?.Invoke();
    }

    private void OnEnergyModelCreated(EnergyAnalysisDetailModel energyModel)
    {
        (_buildingCalculator as BuildingCalculator).EnergyModelCreated -= OnEnergyModelCreated;
        if(energyModel is null)
        {
            if(System.Windows.MessageBox.Show(
                    "The Energy Model could not be created. Do you want to open Energy Model Settings Window ?",
                    "Please check your Energy Model Settings",
                    System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                NavigationService.Instance.Navigate<EnergyModelSettingsVM>(Transaction);
            }
        }
    }

    public override void OnDisposed()
    {
        (_buildingCalculator as BuildingCalculator).StopExporting();
        Transaction.RibbonPanel.Enabled = true;
        base.OnDisposed();
    }
}

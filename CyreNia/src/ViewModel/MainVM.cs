/*
 * Main view model of the Revit add-in: it holds the transaction manager, keeps the ribbon panel
 * disabled until disposal, and creates the Revit building calculator. Initialize chooses the view
 * type and startup path from the caches: a temporary cache opens the local model and navigates
 * home, a permanent cache runs a short onboarding, and no cache runs the full onboarding.
 * Selection is kept in step both ways between the building tree and Revit, with two flags so a
 * selection is not echoed back. Refresh picks the refresh type, then runs a lightweight refresh
 * behind the progress view or a full refresh directly.
 */
using Autodesk.Revit.DB;
using Common_Revit;
using Common_Revit.Transactions;
using DorneVex;
using DorneVex.Base;
using DorneVex.Utils;
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.ViewModel;
using CyreNia.Utils;
using CyreNia.Utils.BuildingAnalyze;
using GlassDatabase.tools;
using System.IO;
using System.Linq.Expressions;

namespace CyreNia.ViewModel;

public class MainVM : ElroRia.ViewModel.MainVM
{
    public RevitTransactionManager Transaction { get; }

    private bool _selectionFromRevit = false;

    private bool _isRefreshEnabled = false;

    public override string Title1 => "for Revit";

    public bool IsRefreshEnabled
    {
        get => _isRefreshEnabled;
        set
        {
            _isRefreshEnabled = value;
            OnPropertyChanged(() => IsRefreshEnabled);
        }
    }

    public MainVM(RevitTransactionManager transaction)
    {
        Transaction = transaction;
        Transaction.RibbonPanel.Enabled = false;
        this._buildingCalculator = new Utils.BuildingAnalyze.BuildingCalculator(Logger);
        // Paired with the removal in OnDisposed.
        RefreshUtils.RefreshAvailabilityChanged += OnRefreshAvailabilityChanged;
    }

    private void OnRefreshAvailabilityChanged(bool isAvailable)
    {
        IsRefreshEnabled = isAvailable;
    }

    public override void Initialize()
    {
        Transaction.RevitSelectedElementsChanged += Transaction_RevitSelectedElementsChanged;
        if (TemporaryCacheManager.Instance.IsDataCached())
        {
            this.BuildingViewer = new BuildingViewer3DVM(ViewTypeEnum.LocalModel);
            TemporaryCacheInitItems();
        }
        else if (PermamentCacheManager.Instance.IsDataCached())
        {
            this.BuildingViewer = new BuildingViewer3DVM(ViewTypeEnum.RawDesign);
            PermamentCacheInitItems();
        }
        else
        {
            this.BuildingViewer = new BuildingViewer3DVM(ViewTypeEnum.RawDesign);
            NoCacheInitItems();
        }
        this.BuildingViewer.GenerateModel();
        // The tree is created only when the building has both analytical surfaces and spaces; with
        // a temporary cache it shows the local model and its list is generated at once.
        if (StaticBuildingData.Building.AnalyticalSurfaces.Count > 0 && StaticBuildingData.Building.AnalyticalSpaces.Count > 0)
        {
            this.BuildingTree = new BuildingTreeVM(this.BuildingViewer, (TemporaryCacheManager.Instance.IsDataCached()) ? ViewTypeEnum.LocalModel : ViewTypeEnum.RawDesign);
            if (TemporaryCacheManager.Instance.IsDataCached())
            {
                this.BuildingTree.GenerateList();
            }

            this.BuildingTree.ViewTypeChanged += OnBuildingTreeViewTypeChanged;
        }
        this.BuildingViewer.DataInitialized += OnBuildingViewerDataInitialized;
        this.BuildingViewer.ViewTypeChanged += OnViewTypeChanged;
    }
    protected void TemporaryCacheInitItems()
    {
        this.Menu.NavigatorEvents.Navigated += HomeNavigated;
        // BeginInvoke queues activating the home page on the main view's dispatcher instead of
        // running it inside Initialize.
        StaticInit.MainView.Dispatcher.BeginInvoke(Menu.Activate<HomeVM>);
    }

    private void PermamentCacheInitItems()
    {
        // GetInitData runs once onboarding finishes; the short onboarding is started only when the
        // menu is a TabMenuVM.
        Menu.OnboardingFinished += GetInitData;
        if(Menu is TabMenuVM tabMenu)
        {
            StaticInit.MainView.Dispatcher.BeginInvoke(tabMenu.ShortOnboard);
        }        
    }

    private void NoCacheInitItems()
    {
        Menu.OnboardingFinished += GetInitData;
        StaticInit.MainView.Dispatcher.BeginInvoke(Menu.Onboard);
    }

    protected override void BuildingCalculated(bool successs)
    {
        base.BuildingCalculated(successs);
        // After a calculation the automatic test runs, the viewer and tree are regenerated, and
        // the glass database dialog opens if the glass database is not synchronized.
        ElroRia.Utils.BuildingTests.Utils.Instance.AutomaticTest();
        this.BuildingViewer.GenerateModel();
        this.BuildingTree.GenerateList();
        if (!GlassDbSynchronizer.IsGlassDbSynchronized(StaticRevitData.Application))
        {            
            NavigationService.Instance.Options.NavigateAsDialog = true;
            NavigationService.Instance.Navigate<GlassDbSynchronizerVM>(false);
        }
    }

    protected override void BuildingTree_ElementSelected(List<FPMeshElementModel> elements)
    {
        base.BuildingTree_ElementSelected(elements);

        // A selection that came from Revit is shown in the tree but not sent back to Revit.
        if(_selectionFromRevit)
            return;

        // Set before SetElementIds so the selection-changed event that Revit raises in response is
        // ignored once.
        _selectionFromBuildingTree = BuildingTree.SelectInRevit;

        if(BuildingTree.SelectInRevit)
        {
            var ids = new List<int>();
            foreach(var element in elements)
            {
                // Surfaces with component ids select those components; anything else selects its
                // own element. Example: a surface with components 11 and 12 plus element 30 gives
                // the Revit selection {11, 12, 30}.
                if(element is FPAnalyticalSurfaceModel surface && surface.ComponentSurfacesIds != null)
                {
                    ids.AddRange(surface.ComponentSurfacesIds);
                }
                else
                {
                    ids.Add(element.Id.ElementId);
                }
            }
            StaticRevitData.Application.ActiveUIDocument.Selection.SetElementIds(ids.Select(i => new ElementId(i)).ToList());
        }
    }

    private void Transaction_RevitSelectedElementsChanged(List<ElementId> selectedElements)
    {
        // Consumes the flag set when the tree pushed the selection, so only that one echo is
        // skipped.
        if(_selectionFromBuildingTree)
        {
            _selectionFromBuildingTree = false;
            return;
        }

        // Held true during SelectElements so BuildingTree_ElementSelected does not write the
        // selection back to Revit.
        _selectionFromRevit = true;
        switch(this.BuildingViewer.ViewType)
        {
            case ViewTypeEnum.RawDesign:
                // In the raw design, building elements are matched directly by their Revit element
                // id.
                var elements = StaticBuildingData.Building.BuildingElements.GetAllElements().Where(i => selectedElements.Select(s => s.IntegerValue).Contains(i.Id.ElementId));
                this.BuildingTree.SelectElements(elements.Select(i => i.Id.UniqueId).ToList());
                break;
            case ViewTypeEnum.LocalModel:
                // In the local model, a wall surface is selected when any of its walls is among
                // the selected Revit elements.
                var localModelElements = StaticBuildingData.Building.AnalyticalSurfaces.OfType<FPWallSurfaceModel>().Where(i => i.Walls.Select(w => w.Element.Id.ElementId).Intersect(selectedElements.Select(e => e.IntegerValue)).Any()).OfType<FPMeshElementModel>();
                this.BuildingTree.SelectElements(localModelElements.Select(i => i.Id.UniqueId).ToList());
                break;
            case ViewTypeEnum.SplittedModel:
                // The split model applies the same wall match to the surfaces of each analytical
                // space.
                var gbxmlElements = StaticBuildingData.Building.AnalyticalSpaces.SelectMany(s => s.AnalyticalSurfaces).OfType<FPWallSurfaceModel>().Where(i => i.Walls.Select(w => w.Element.Id.ElementId).Intersect(selectedElements.Select(e => e.IntegerValue)).Any()).OfType<FPMeshElementModel>();
                this.BuildingTree.SelectElements(gbxmlElements.Select(i => i.Id.UniqueId).ToList());
                break;
        }
        _selectionFromRevit = false;
    }

    public override void Refresh(RefreshTypeEnum refreshType = RefreshTypeEnum.Automatic)
    {
        CalculationProgress = new CalculationProgressVM();
        // Automatic defers to the calculator's RefreshType; any explicit type is used as given.
        this.RefreshType = refreshType == RefreshTypeEnum.Automatic ? (_buildingCalculator as Utils.BuildingAnalyze.BuildingCalculator).RefreshType : refreshType;
        RefreshStart?.Invoke();
        if(this.RefreshType == RefreshTypeEnum.LightWeightEnergyModel)
        {
            // Loaded is assigned before Load so the lightweight refresh is in place when the
            // progress view reports it has loaded; Load also attaches the progress handlers to the
            // calculator.
            CalculationProgress.Loaded = (() => { this._buildingCalculator.RefreshBuilding(RefreshTypeEnum.LightWeightEnergyModel); });
            CalculationProgress.Load((_buildingCalculator));
        }
        else
        {
            // Every other type runs as a full energy model refresh, without the progress view.
            _buildingCalculator.RefreshBuilding(RefreshTypeEnum.FullEnergyModel);
        }
    }

    public override void OnDisposed()
    {
        base.OnDisposed();
        RefreshUtils.RefreshAvailabilityChanged -= OnRefreshAvailabilityChanged;
        Transaction.RevitSelectedElementsChanged -= Transaction_RevitSelectedElementsChanged;
        Transaction.RibbonPanel.Enabled = true;
        // The refresh file is removed on disposal, if one exists.
        if(File.Exists(RefreshUtils.RefreshFileName))
        {
            File.Delete(RefreshUtils.RefreshFileName);
        }
    }

}

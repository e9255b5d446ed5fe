/*
 * Sets up the desktop main window: the tab menu, the progress view and the desktop
 * BuildingCalculator. Initialize then adds the analytical 3D viewer, the home page, and a building
 * tree when the building has analytical surfaces and spaces. Calculation results regenerate both
 * the viewer model and the tree, and Refresh runs through the progress view.
 */
using DorneVex.Base;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using ElroRia.ViewModel;
using ValviTro.Utils.BuildingAnalyze;
using System.Windows;
using BuildingCalculator = ValviTro.Utils.BuildingAnalyze.BuildingCalculator;

namespace ValviTro.ViewModel
{
    public class MainVM : ElroRia.ViewModel.MainVM
    {
        public override string Title1 => "DESKTOP";

        public MainVM() : base()
        {
            Menu = new TabMenuVM(this);
            CalculationProgress = new CalculationProgressVM();
            // The desktop calculator replaces the base one and is used by Refresh and
            // CalculationProgress.
            _buildingCalculator = new BuildingCalculator(Logger);
        }

        public override void Initialize()
        {
            BuildingViewer = new BuildingViewer3DVM(ViewTypeEnum.Analytical);
            TemporaryCacheInitItems();
            BuildingViewer.GenerateModel();

            // No tree is built unless the building has both analytical surfaces and analytical
            // spaces.
            if (StaticBuildingData.Building.AnalyticalSurfaces.Count > 0 &&
                StaticBuildingData.Building.AnalyticalSpaces.Count > 0)
            {
                // The tree starts in the analytical view when cached data exists and in the
                // physical view otherwise; its list is generated right away only in the cached
                // case.
                BuildingTree = new BuildingTreeVM(BuildingViewer, TemporaryCacheManager.Instance.IsDataCached() ? ViewTypeEnum.Analytical : ViewTypeEnum.Physical);
                if (TemporaryCacheManager.Instance.IsDataCached())
                {
                    BuildingTree.GenerateList();
                }
                BuildingTree.ViewTypeChanged += OnBuildingTreeViewTypeChanged;
            }

            BuildingViewer.DataInitialized += OnBuildingViewerDataInitialized;
            BuildingViewer.ViewTypeChanged += OnViewTypeChanged;
        }

        private void TemporaryCacheInitItems()
        {
            Menu.NavigatorEvents.Navigated += HomeNavigated;
            // BeginInvoke queues activation of the home page behind the current dispatcher work,
            // so Initialize finishes first; HomeNavigated is subscribed before that.
            Application.Current.Dispatcher.BeginInvoke(Menu.Activate<HomeVM>);
        }

        protected override void BuildingCalculated(bool successs)
        {
            // After the base handling, the 3D model and, when a tree exists, the tree list are
            // rebuilt from the new results.
            base.BuildingCalculated(successs);
            BuildingViewer.GenerateModel();
            BuildingTree?.GenerateList();
        }

        public override void Refresh(RefreshTypeEnum refreshType = RefreshTypeEnum.Default)
        {
            // The callback is assigned before Load, so it is in place when the progress view calls
            // it; it refreshes the building with the requested type.
            CalculationProgress.Loaded = () => _buildingCalculator.RefreshBuilding(refreshType);
            CalculationProgress.Load(_buildingCalculator);
        }

        protected override void ClearCachedData()
        {
            // The permanent cache is cleared when there is no menu yet, or during onboarding when
            // data is already cached; otherwise it is kept.
            if (Menu == null ||
                (Menu.Onboarding &&
                 PermamentCacheManager.Instance.IsDataCached()))
            {
                PermamentCacheManager.Instance.ClearCache();
            }
        }
    }
}

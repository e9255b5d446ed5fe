/*
 * Coordinates the main screen as an abstract base: subclasses supply Initialize and Refresh and
 * assign the 3D viewer, element tree, tab menu and progress view models, while the constructor
 * creates only the dashboard. GetInitData wires the parts together. Chart selections go to the
 * tree, and tree selections go to the viewer and to StaticBuildingData.SelectionChanged. Tree
 * visibility and show/hide requests go out through Action callbacks set by the host. Viewer clicks
 * enter through SelectedFromViewer, which sets _selectionFromViewer so the tree's echo does not
 * overwrite the viewer's own list. OnDisposed detaches from the static building-calculated event,
 * may clear the permanent cache and resets the shared building.
 */
using DorneVex;
using DorneVex.Base;
using DorneVex.Enums;
using DorneVex.Utils;
using DorneVex.Utils.Command;
using DorneVex.Utils.SessionLogging;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.CacheUtils;
using ElroRia.Utils.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElroRia.ViewModel
{
    public abstract class MainVM : ViewModelBase
    {
        protected bool _selectionFromBuildingTree = false;
        /// <summary>
        /// Set by SelectedFromViewer and cleared by the next BuildingTree_ElementSelected, which
        /// then skips writing its elements back to the viewer.
        /// </summary>
        protected bool _selectionFromViewer = false;

        protected BuildingCalculator? _buildingCalculator = null;

        private bool _dataInitialized = false;

        private BuildingViewer3DVM _buildingViewer;
        private BuildingTreeVM _buildingTree;
        private DashboardVM _dashboard;
        private TabMenuVM _menu;
        private CalculationProgressVM _calculationProgress;



        public virtual string? Title => "ElroRia ";
        public virtual string? Title1 => "premium";
        public bool IsRefreshAvailable => AppInit.Instance.IsRefreshAvailable;

        public bool DataInitialized
        {
            get => _dataInitialized;
            set
            {
                _dataInitialized = value;
                OnPropertyChanged(() => DataInitialized);
            }

        }

        public BuildingViewer3DVM BuildingViewer
        {
            get => _buildingViewer;
            set
            {
                _buildingViewer = value;
                OnPropertyChanged(() => BuildingViewer);
            }
        }

        public BuildingTreeVM BuildingTree
        {
            get => _buildingTree;
            set
            {
                _buildingTree = value;
                OnPropertyChanged(() => BuildingTree);
            }
        }

        public DashboardVM Dashboard
        {
            get => _dashboard;
            set
            {
                _dashboard = value;
                OnPropertyChanged(() => Dashboard);
            }
        }

        public TabMenuVM Menu
        {
            get => _menu;
            set
            {
                _menu = value;
                OnPropertyChanged(() => Menu);
            }
        }



        public CalculationProgressVM CalculationProgress
        {
            get => _calculationProgress;
            set
            {
                _calculationProgress = value;
                OnPropertyChanged(() => CalculationProgress);
            }
        }

        public RefreshTypeEnum RefreshType { get; protected set; }


        /// <summary>
        /// Each read of a command property builds a new DelegateCommand instance.
        /// </summary>
        public ICommand RefreshCommand => new DelegateCommand(() =>
        {
            Refresh(RefreshTypeEnum.Auto);
        });
        public ICommand ProjectInformationCommand => new DelegateCommand(ProjectInformation);
        public ICommand HomeCommand => new DelegateCommand(() =>
        {
            Menu.Activate<HomeVM>();
        });
        public ICommand CodesCommand => new DelegateCommand(() =>
        {
            Menu.Activate<CodesVM>();
        });
        /// <summary>
        /// UseShellExecute must be true on .NET 8 for a URL to open in the default browser, because
        /// its default there is false.
        /// </summary>
        public ICommand OpenWebSiteCommand => new DelegateCommand(() => { Process.Start(new ProcessStartInfo { FileName = AppInit.Instance.DefaultWebSite, UseShellExecute = true }); });

        public ICommand SettingsCommand =>
            new DelegateCommand(() =>
            {
                NavigationService.Instance.Navigate<ApplicationSettingsVM>();
            });

        public ICommand AboutCommand => new DelegateCommand(() =>
        {
            // Set on the shared navigation options before Navigate so the About view opens as a
            // dialog.
            NavigationService.Instance.Options.NavigateAsDialog = true;
            NavigationService.Instance.Navigate<AboutVM>();

        });
        /// <summary>
        /// Toggles only between surfaces and spaces; any other view type is left as it is.
        /// </summary>
        public ICommand ViewTypeChangeCommand => new DelegateCommand(() =>
        {
            if (BuildingTree.ViewType == ViewTypeEnum.ViewAnalyticalSurfaces)
            {
                BuildingTree.ViewType = ViewTypeEnum.ViewAnalyticalSpaces;
            }
            else if (BuildingTree.ViewType == ViewTypeEnum.ViewAnalyticalSpaces)
            {
                BuildingTree.ViewType = ViewTypeEnum.ViewAnalyticalSurfaces;
            }
        });

        public ICommand SignOutCommand => new DelegateCommand(SignOut);

        public Action RefreshStart { get; set; }

        /// <summary>
        /// Receives the element ids and the visibility flag forwarded from the tree.
        /// </summary>
        public Action<List<string>, bool> MeshElementsVisibilityChanged { get; set; }
        public Action ShowAllBuildingElements { get; set; }
        public Action HideAllBuildingElements { get; set; }
        public Action SignalToClose { get; set; }


        /// <summary>
        /// BuildingViewer, BuildingTree and Menu start null, so they must be assigned before
        /// GetInitData or the selection handlers run.
        /// </summary>
        public MainVM()
        {
            Dashboard = new DashboardVM();
            FpSessionLoggingUtils.Instance.UpdateSessionLog(DorneVex.Enums.SessionLogStage.InstanceCreateionStart, Logger);
        }

        public abstract void Initialize();



        public abstract void Refresh(RefreshTypeEnum refreshType = RefreshTypeEnum.Auto);


        /// <summary>
        /// One-shot handler: it unsubscribes itself, so DataInitialized is set true only on the
        /// first viewer notification.
        /// </summary>
        protected void OnBuildingViewerDataInitialized()
        {
            BuildingViewer.DataInitialized -= OnBuildingViewerDataInitialized;
            DataInitialized = true;
        }

        /// <summary>
        /// Assigns the view type only when it differs, but always rebuilds the tree list, even when
        /// the type was already current.
        /// </summary>
        protected void OnViewTypeChanged(ViewTypeEnum viewType)
        {
            if (BuildingTree == null)
                return;

            if (BuildingTree.ViewType != viewType) BuildingTree.ViewType = viewType;
            BuildingTree.GenerateList();

        }

        /// <summary>
        /// Every tree view-type change also clears the tree selection.
        /// </summary>
        protected void OnBuildingTreeViewTypeChanged(ViewTypeEnum viewType)
        {
            if (BuildingViewer != null)
                if (BuildingViewer.ViewType != viewType) BuildingViewer.ViewType = viewType;
            BuildingTree.DeselectAll();
        }


        /// <summary>
        /// Detaches itself first, so only the first navigation loads the initial data.
        /// </summary>
        protected void HomeNavigated(Type navigatedVmType)
        {
            Menu.NavigatorEvents.Navigated -= HomeNavigated;
            GetInitData();
        }

        /// <summary>
        /// The handlers below are lambdas, so they can't be unsubscribed later, and a second call
        /// would attach duplicate handlers.
        /// </summary>
        public void GetInitData()
        {
            SessionLog.Instance.AddOperation(SessionOperation.BuildingPreviewRequest);
            BuildingTree.ElementSelected += BuildingTree_ElementSelected;
            BuildingTree.ElementsVisibilityChanged += (ids, isVisibile) =>
            {
                MeshElementsVisibilityChanged?.Invoke(ids, isVisibile);
            };

            BuildingTree.SurfacesFiltered += filter =>
            {

                BuildingViewer.ShowRoofsAndFloorsSurfaces = filter.ShowRoofsAndFloors;
            };

            BuildingTree.ShowAll += () =>
            {
                ShowAllBuildingElements?.Invoke();
            };

            BuildingTree.HideAll += () =>
            {
                HideAllBuildingElements?.Invoke();
            };

            Menu.Home.Charts.SelectionChanged += (selectedItems) =>
            {
                BuildingTree.SelectElements(selectedItems);
            };

            Menu.Home.Charts.SelectionDisplayChanged += (displayStyle) =>
            {
                BuildingViewer.SurfaceDisplayStyle = displayStyle;
            };

            // Subscribes to a static event, which OnDisposed must remove again, or the static
            // event keeps this instance alive.
            StaticBuildingData.OnBuildingCalculated += BuildingCalculated;

            // Fills charts and dashboard at once instead of waiting for the next calculation
            // event.
            BuildingCalculated(true);
        }

        /// <summary>
        /// Ignores the success flag and does nothing until Menu.Home and Dashboard exist.
        /// </summary>
        protected virtual void BuildingCalculated(bool successs)
        {
            if (Menu.Home == null || Dashboard == null)
                return;
            Menu.Home.UpdateCharts();
            Dashboard.UpdateDashboard();


        }

        /// <summary>
        /// Toggles one element in the viewer selection. For example, with [A] selected, clicking B
        /// gives [A, B], and clicking A then gives [B]. An id not in BuildingMeshElements returns
        /// with nothing changed.
        /// </summary>
        public void SelectedFromViewer(string elementUniqueId)
        {
            var mel = BuildingViewer.BuildingMeshElements.FirstOrDefault(i => i.Id.UniqueId == elementUniqueId);
            if (mel == null) return;

            // Creates the list on first use, so melist always refers to the viewer's current list.
            if (BuildingViewer.SelectedBuildingMeshElements == null) BuildingViewer.SelectedBuildingMeshElements = new List<FPMeshElementModel>();
            List<FPMeshElementModel> melist = BuildingViewer.SelectedBuildingMeshElements;
            var selelement = melist.FirstOrDefault(i => i.Id.UniqueId == elementUniqueId);
            _selectionFromViewer = true;

            if (selelement != null)
                melist.Remove(selelement);
            else
                melist.Add(mel);

            // Reads the list just mutated through melist, so the tree receives the toggled
            // selection.
            BuildingTree.SelectElements(BuildingViewer.SelectedBuildingMeshElements.Select(i => i.Id.UniqueId).ToList());

            // Assigns a fresh copy, so the viewer's setter receives a different instance from the
            // one it already holds.
            BuildingViewer.SelectedBuildingMeshElements = melist.ToList();
        }

        /// <summary>
        /// Selections that started in the viewer are not written back to it. Every selection is
        /// published to StaticBuildingData only while a building is loaded.
        /// </summary>
        protected virtual void BuildingTree_ElementSelected(List<FPMeshElementModel> elements)
        {
            if (_selectionFromViewer == true)
            {
                _selectionFromViewer = false;
            }
            else
            {
                BuildingViewer.SelectedBuildingMeshElements = elements;
            }
            if (StaticBuildingData.Building != null)
                StaticBuildingData.SelectionChanged?.Invoke(elements);


        }

        public void CloseAddin()
        {
            SignalToClose?.Invoke();

        }

        private void ProjectInformation()
        {
            NavigationService.Instance.Options.NavigateAsDialog = true;
            NavigationService.Instance.Navigate<ProjectDetailsVM>();
        }

        private void SignOut()
        {
            // Signs out only on Yes. The token is cleared before the close signal is raised.
            var result = MessageBox.Show(Resources.SignOutWarning, Resources.Question, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                FPToken.Instance.SignOut();
                SignalToClose.Invoke();
            }

        }

        /// <summary>
        /// Clears the cache when there is no menu, or during onboarding when data is cached.
        /// Otherwise cached data outlives the window.
        /// </summary>
        protected virtual void ClearCachedData()
        {
            if (Menu == null || (Menu.Onboarding && PermamentCacheManager.Instance.IsDataCached()))
                PermamentCacheManager.Instance.ClearCache();
        }

        /// <summary>
        /// The static subscription is removed before the cache check, and the shared building is
        /// reset last.
        /// </summary>
        public override void OnDisposed()
        {
            base.OnDisposed();
            StaticBuildingData.OnBuildingCalculated -= BuildingCalculated;
            ClearCachedData();

            if (Menu != null)
                Menu.OnboardingFinished -= GetInitData;
            FpSessionLoggingUtils.Instance.UpdateSessionLog(DorneVex.Enums.SessionLogStage.InstanceDispose, Logger);
            StaticBuildingData.Building = null;
        }

    }
}

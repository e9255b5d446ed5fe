/*
 * Links MainVM to the 3D viewport and shows refresh progress while a building calculation runs.
 * View-model events show or hide viewport elements, and a mesh picked in the viewer sends its
 * element id back to the view model. Each RefreshStart shows the hard or soft progress area and
 * subscribes to StaticBuildingData.OnBuildingCalculated. That handler hides both areas and
 * unsubscribes itself, so it fires once per refresh. When the main window closes, the named
 * handlers are removed.
 */
using System.Windows;
using System.Windows.Controls;
using DorneVex;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.Objects;
using ElroRia.ViewModel;

namespace ElroRia.View.UserControls
{
    public partial class MainUC : UserControl
    {
        private MainVM MyDataContext => (MainVM)DataContext;

        public MainUC()
        {
            InitializeComponent();

            DataContextChanged += MainView_DataContextChanged;
            Loaded += MainView_Loaded;
        }

        /// <summary>
        /// This runs on every DataContext change and adds handlers to the current MainVM. The
        /// lambdas are anonymous, so only RefreshStart can be removed again when the window closes.
        /// </summary>
        private void MainView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MyDataContext.RefreshStart += OnRefreshStart;
            MyDataContext.MeshElementsVisibilityChanged += (elements, isVisible) =>
            {
                viewport3D.SetElementsVisibility(elements, isVisible? Visibility.Visible : Visibility.Collapsed);
            };
            MyDataContext.ShowAllBuildingElements += () =>
            {
                viewport3D.ShowAll();
            };
            MyDataContext.HideAllBuildingElements += () =>
            {
                viewport3D.HideAll();
            };
        }

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
            // This tunes the shadow bias of the viewport before it is used.
            viewport3D.Viewport.ShadowBias = 0.0015;
            viewport3D.Viewport.SelectedItemChanged += selectedMesh =>
            {
                // A cleared selection, or a mesh whose Tag is not a TagMeshInfoObject, sends
                // nothing to the view model.
                if (selectedMesh == null) return;

                if (selectedMesh.Tag is ElroRia.Utils.Objects.TagElementObjects.TagMeshInfoObject tmio)
                {
                    MyDataContext.SelectedFromViewer(tmio.ElementUniqueId);
                }
            };

            // The closing handler is attached only when the main window exists.
            if (StaticInit.MainView != null)
                StaticInit.MainView.Closing += MainView_Closing;
        }

        private void MainView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The handler detaches itself first, so it runs only once.
            StaticInit.MainView.Closing -= MainView_Closing;

            if (MyDataContext != null)
            {
                MyDataContext.RefreshStart -= OnRefreshStart;
            }

            // This also detaches the calculation handler when the window closes during a refresh
            // that has not finished.
            StaticBuildingData.OnBuildingCalculated -= OnDataCalculated;
        }

        void OnRefreshStart()
        {
            StaticBuildingData.OnBuildingCalculated += OnDataCalculated;

            // In standalone mode the hard refresh display is always used, whatever the
            // RefreshType.
            if ((StaticInit.MainView as MainView).IsStandalone)
            {
                hardRefreshUC.LoadItems(height: 100);

                // A height of zero hides the progress area that is not in use.
                softRefreshGrid.Height = 0;
            }
            else
            {
                switch (MyDataContext.RefreshType)
                {
                    case RefreshTypeEnum.HardRefresh:
                        hardRefreshUC.LoadItems(height: 100);

                        softRefreshGrid.Height = 0;
                        break;
                    case RefreshTypeEnum.SoftRefresh:
                        // A soft refresh hides the hard refresh control and gives the soft grid a
                        // height of 100.
                        hardRefreshUC.Height = 0;

                        softRefreshGrid.Height = 100;
                        break;
                }
            }
        }

        /// <summary>
        /// The success flag is ignored, so both progress areas are hidden whether the calculation
        /// succeeded or failed.
        /// </summary>
        void OnDataCalculated(bool success)
        {
            StaticBuildingData.OnBuildingCalculated -= OnDataCalculated;

            hardRefreshUC.Height = 0;
            softRefreshGrid.Height = 0;
        }

        private void ViewEnergyModelGrid_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // ViewType is set only when it differs from the current value, so clicking the active
            // view changes nothing.
            if (MyDataContext != null && MyDataContext.BuildingViewer.ViewType != ViewTypeEnum.ViewAnalyticalSurfaces)
            {
                MyDataContext.BuildingViewer.ViewType = ViewTypeEnum.ViewAnalyticalSurfaces;
            }
        }

        private void View3DGrid_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (MyDataContext != null && MyDataContext.BuildingViewer.ViewType != ViewTypeEnum.ViewBuildingElements)
            {
                MyDataContext.BuildingViewer.ViewType = ViewTypeEnum.ViewBuildingElements;
            }
        }

        private void SurfaceTreeExpandTb_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each click toggles the building tree between expanded and collapsed.
            buildingTreeUc.IsExpanded = !buildingTreeUc.IsExpanded;
        }
    }
}

/*
 * Keeps three sliders in step with the light direction that the view model reports, redraws a red
 * sun marker in the building viewer, and lets the user drag the sliders to steer the light. When a
 * view model is attached, the panel subscribes to its events. Activated looks up the viewer.
 * AnimationStarted and LightDirectionChanged both run OnSetLightDirection. The view model's
 * CustomDateTime flag decides the direction of flow: pressing a slider sets it so that slider
 * moves reach the viewer, and each event from the view model clears it.
 */
using System.Windows;
using System.Windows.Controls;
using DorneVex.UserControls;
using ElroRia.ViewModel;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using DorneVex;
using DorneVex.UserControls._3DViewport;
using System.Linq;
using DorneVex.Model;
using DorneVex.Utils;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Media = System.Windows.Media;
using DorneVex.Base;
using DorneVex.Enumerable;
using DorneVex.Enumerable.SearchTypes;
using DorneVex.Interfaces;
using DorneVex.LayoutExtensionMethods;
using DorneVex.UserControls.Helpers;
using DorneVex.View.Windows;
using DorneVex.ViewModel;

namespace ElroRia.View.UserControls
{
    /// <summary>
    /// Interaction logic for ShadingAnimationUC.xaml
    /// </summary>
    public partial class ShadingAnimationUC : UserControl
    {
        /// <summary>
        /// Viewport of the main window's building viewer. It is set only in OnActivated and stays
        /// null until then, so OnSetLightDirection skips all viewer work before activation.
        /// </summary>
        private ViewportDXUC _viewer;
        private ShadingAnimationVM MydataContext => DataContext as ShadingAnimationVM;

        public ShadingAnimationUC()
        {
            InitializeComponent();

            // subscribes
            DataContextChanged += ShadingAnimationUC_DataContextChanged;
        }

        private void ShadingAnimationUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ShadingAnimationVM oldContext)
            {
                oldContext.AnimationStarted -= OnSetLightDirection;
                oldContext.LightDirectionChanged -= OnSetLightDirection;
                oldContext.Activated -= OnActivated;
            }

            if (MydataContext is null) return;

            MydataContext.AnimationStarted += OnSetLightDirection;
            MydataContext.LightDirectionChanged += OnSetLightDirection;
            MydataContext.Activated += OnActivated;
        }


        private void OnActivated()
        {
            // The viewer is taken only once the control sits inside a window and the main window
            // exposes a building viewer; otherwise _viewer keeps its earlier value.
            var window = ParentTree.FindParent<Window>(this);

            if (window is not null)
            {
                // getting the main window
                var mainWindow = StaticInit.MainView as MainView;

                // get the building viewer
                var buildingViewer = mainWindow?.BuildingViewer;

                // set
                if (buildingViewer != null && MydataContext != null)
                {
                    _viewer = buildingViewer.viewportDX;
                }
            }
        }

        private void OnSetLightDirection(Vector3D sunbPosition, int animationSpeed)
        {
            // Clearing the flag first makes the slider assignments below, which raise
            // ValueChanged, return early instead of writing components back to the viewer one at a
            // time.
            if (MydataContext.CustomDateTime) MydataContext.CustomDateTime = false;

            _viewer?.SetLightDirection(sunbPosition, animationSpeed, MydataContext.SetSun);

            // set the x, y, z slides and values
            xSlider.Value = sunbPosition.X;
            ySlider.Value = sunbPosition.Y;
            zSlider.Value = sunbPosition.Z;

            // The sliders already show the unnegated values. Vector3D is a struct, so negating
            // only changes this local copy.
            sunbPosition.Negate();

            // The marker sits 50 units out along the opposite direction, for example a light
            // direction of (0, -1, 0) puts it at (0, 50, 0).
            var vector3 = new Vector3((float)sunbPosition.X * 50, (float)sunbPosition.Y * 50, (float)sunbPosition.Z * 50);

            if (_viewer is null) return;

            // Earlier markers are found by their tag string and deleted, so only one marker
            // remains after each update.
            var rem = _viewer.GetChildren<MeshGeometryModel3D>().Where(i => i.Tag != null && i.Tag.ToString() == "sunElement").ToList();

            foreach (var child in rem)
            {
                _viewer.DeleteChild(child);
            }

            var material = new FPMaterialModel
            {
                  MaterialColor = Media.Colors.Red
                , MaterialOpacity = 50
                , MaterialName = "sunElement"
            };

            var ellipse = Mesh3DUtils.Instance.CreateEllipse(vector3, 1, material);

            _viewer.AddMeshChild(ellipse);
        }

        /// <summary>
        /// Applies the X slider value to the viewer's light direction
        /// while a custom date time is being set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!MydataContext.CustomDateTime || _viewer is null) return;

            // Only one component is replaced. For example, with a current direction of (0.2, -0.5,
            // 0.8) and the X slider at 0.6, the new direction is (0.6, -0.5, 0.8).
            var current = _viewer.GetLightDirection();

            current.X = xSlider.Value;

            _viewer.SetLightDirection(current);
        }

        private void YSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!MydataContext.CustomDateTime || _viewer is null) return;

            var current = _viewer.GetLightDirection();

            current.Y = ySlider.Value;

            _viewer.SetLightDirection(current);
        }

        private void ZSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!MydataContext.CustomDateTime || _viewer is null) return;

            var current = _viewer.GetLightDirection();

            current.Z = zSlider.Value;

            _viewer.SetLightDirection(current);
        }

        private void Slider_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event runs before the slider handles the press, so the flag is already
            // set when the drag changes Value.
            MydataContext.CustomDateTime = true;
        }


    }
}

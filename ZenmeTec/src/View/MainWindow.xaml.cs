/*
 * Keeps the 3D viewer in step with the view model. The constructor subscribes to the view model's
 * redraw and clear events and to the zone panel's highlight events, then draws once. UpdateViewer
 * builds a new mesh for the selected glazed unit. ShowModels empties the viewer, adds the regular
 * and temporary models, and zooms to fit them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZenmeTec.Model;
using ZenmeTec.ViewModels;

namespace ZenmeTec.View
{
    /// <summary>
    /// The analysis window. It redraws the 3D viewer when the view model asks, shows the edges the
    /// zone panel highlights, passes an opening-area override on, and tells the view model when it
    /// closes.
    /// </summary>
    internal partial class MainWindow : Window
    {
        private readonly MainWindowVM _vm;

        public MainWindow(MainWindowVM vm)
        {
            InitializeComponent();
            // _vm is assigned before any handler is attached, since every handler reads it.
            DataContext = _vm = vm;
            vm.UpdateViewer += UpdateViewer;
            vm.ClearViewer += ClearViewer;
            ZoneInfo.ZoneEdgeHighlighted += solids =>
            {
                _vm.ViewerVM?.GetEdgeHighlightingMeshModel(solids);
                ShowModels();
            };
            // Clearing a highlight rebuilds the whole mesh from the selected unit instead of
            // removing single models.
            ZoneInfo.ZoneEdgeHighlightingCleared += cleared => UpdateViewer();
            Closing += (sender, e) => _vm.OnWindowClosing();
            UpdateViewer();
        }

        private void UpdateViewer()
        {
            // Returning here skips ClearViewer, so the viewer keeps whatever it last showed.
            if (_vm.ViewerVM == null || _vm.SelectedGlazedUnit == null) return;
            _vm.ViewerVM.GetNewMeshModel(_vm.SelectedGlazedUnit, _vm.SelectedGlazedUnit.HighlightedIdStrings);
            ShowModels();
        }

        private void ShowModels()
        {
            // Emptying first keeps models from piling up on each redraw.
            ClearViewer();
            if (_vm.ViewerVM == null) return;
            foreach (var model in _vm.ViewerVM.MeshModels.Concat(_vm.ViewerVM.TempMeshModels))
            {
                Viewer.AddChild(model);
            }
            Viewer.ZoomExtents();
        }

        private void ClearViewer()
        {
            Viewer.Model.Children.Clear();
        }

        private void OpeningArea_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs on focus loss, so the override goes to the view model once per edit rather than
            // on every keystroke.
            _vm.OverrideOpeningArea(((TextBox)sender).Text);
        }

        private void CloseZone_Click(object sender, RoutedEventArgs e)
        {
            (ZoneInfo.DataContext as GAZone)?.ClearZoneEdgeHighlighting();
            _vm.HidePerformanceZone();
        }
    }
}

/*
 * Main window that hosts the 3D building viewer and registers itself in StaticInit.MainView so
 * other windows and helpers can reach it. Before its visual tree is built, it applies the cached
 * window setting: it is either owned by the host process's main window or kept on top. When a
 * MainVM is assigned, the view model receives a close callback and is initialized. Maximizing is
 * always turned back to normal.
 */
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using DorneVex;
using DorneVex.Base;
using DorneVex.Enums;
using DorneVex.Model.CacheModels;
using DorneVex.UserControls.Helpers;
using DorneVex.Utils;
using DorneVex.Utils.CacheUtils;
using ElroRia.View.UserControls;
using ElroRia.ViewModel;

namespace ElroRia.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : WindowBase
    {
        private MainVM MyDataContext => (MainVM)DataContext;
        public bool IsStandalone { get; set; }

        /// <summary>
        /// Searches the visual tree on every access and returns null when no BuildingViewer3DUC is
        /// found.
        /// </summary>
        public BuildingViewer3DUC BuildingViewer => ChildrenTree.FindVisualChildren<BuildingViewer3DUC>(this).FirstOrDefault();

        public MainView()
        {
            CheckForWindowSettings();

            InitializeComponent();

            StaticInit.MainView = this;

            DataContextChanged += MainView_DataContextChanged;
            StateChanged += MainView_StateChanged;
        }

        private void MainView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Set before Initialize, so a close request made during initialization already has a
            // target.
            MyDataContext.SignalToClose = CloseView;
            MyDataContext.Initialize();
        }

        private void MainView_StateChanged(object sender, System.EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
        }

        private void CheckForWindowSettings()
        {
            var cache = ApplicationSettingsCacheManager.Instance.GetCache();
            if (cache == null)
            {
                return;
            }

            switch (cache.WindowSettings)
            {
                case WindowSettingsEnum.ParentWindow:
                    var windowInteropHelper = new WindowInteropHelper(this);
                    windowInteropHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
                    // EnsureHandle creates the native window now, so the owner takes effect before
                    // the window is shown.
                    windowInteropHelper.EnsureHandle();
                    break;
                case WindowSettingsEnum.PinToTop:
                    Topmost = true;
                    break;
            }

        }

        private void CloseView()
        {
            // Queued through the dispatcher, so the window closes on its UI thread after the
            // current work finishes, not in the middle of the view model's call.
            Dispatcher.BeginInvoke(new System.Action(Close));
        }
    }
}

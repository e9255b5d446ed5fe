/*
 * Shows page-by-page progress of a glass database synchronization and closes itself when it
 * finishes. When a view model is assigned, two of the window's methods are handed to that view
 * model's synchronizer as callbacks. Each bound page updates the progress bar and hides the
 * initial border. Completion then closes the window, and both callbacks post their work to the
 * window's dispatcher.
 */
using System;
using System.Windows;
using DorneVex.Base;
using CyreNia.ViewModel;
using Application = System.Windows.Application;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace CyreNia.View
{
    public partial class GlassDbSynchronizerView : WindowBase
    {
        #region PROPERTIES

        private GlassDbSynchronizerVM MyDataContext => (GlassDbSynchronizerVM)DataContext;
        #endregion

        #region METHODS
        public GlassDbSynchronizerView()
        {
            InitializeComponent();
            // The callbacks are wired in this handler, so they depend on the DataContext being set
            // or changed after this subscription.
            DataContextChanged += GlassDbSynchronizerView_DataContextChanged;

            Owner = DorneVex.StaticInit.MainView;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            progressB.Value = 0;
        }

        private void GlassDbSynchronizerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MyDataContext == null) return;
            MyDataContext.GlassDbSynchronizer.DataBinded = Binded;
            MyDataContext.GlassDbSynchronizer.GlassDbSyncronized = GlassDbSyncronized;
        }

        private void Binded(int pageNumber, int numberOfPages)
        {
            // BeginInvoke lets the synchronizer call this from any thread; for page 3 of 10,
            // Maximum becomes 10 and Value becomes 3.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (progressB.Maximum != numberOfPages)
                {
                    progressB.Maximum = numberOfPages;
                }
                progressB.Value = pageNumber;
                System.Windows.Forms.Application.DoEvents();
                initBorder.Visibility = Visibility.Collapsed;

            }));
        }

        private void GlassDbSyncronized(bool success)
        {
            // The window closes whatever success value is reported.
            Dispatcher.BeginInvoke(new Action(Close));
        }
        #endregion
    }
}

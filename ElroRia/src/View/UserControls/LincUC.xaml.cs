/*
 * Connects a glass-list panel's view model to its two pop-ups. Whenever the DataContext becomes a
 * LincBaseVM, the code attaches handlers to three of its events: one loads and opens the analytics
 * pop-up, one loads and opens the details pop-up, and one closes the details pop-up after a
 * product link is chosen. Each handler queues its work on the control's Dispatcher.
 */
using ElroRia.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

using static DorneVex.Constants;

namespace ElroRia.View.UserControls
{
    public partial class LincUC : UserControl
    {
        /// <summary>
        /// ShowTaskbar is true unless it is set otherwise.
        /// </summary>
        public static readonly DependencyProperty ShowTaskbarProperty =
            DependencyProperty.Register(
                nameof(ShowTaskbar),
                typeof(Boolean),
                typeof(LincUC),
                new PropertyMetadata(true));

        public bool ShowTaskbar
        {
            get => (bool)GetValue(ShowTaskbarProperty);
            set => SetValue(ShowTaskbarProperty, value);
        }



        private LincBaseVM MyDataContext => DataContext as LincBaseVM;


        public LincUC()
        {
            InitializeComponent();
            DataContextChanged += LincUC_DataContextChanged;
        }

        private void LincUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldContext = e.OldValue as LincBaseVM;
            if (oldContext != null)
            {
                oldContext.OnGlazingAnalyticsOpen -= MyDataContext_OnGlazingAnalyticsOpen;
                oldContext.OnGlassDetailsOpen -= MyDataContext_OnGlassDetailsOpen;
                oldContext.OnProductUrlSelected -= MyDataContext_OnProductUrlSelected;
            }

            // The cast yields null when the new context is absent or is not a LincBaseVM, so no
            // handlers are attached.
            if (MyDataContext == null)
                return;

            MyDataContext.OnGlazingAnalyticsOpen += MyDataContext_OnGlazingAnalyticsOpen;
            MyDataContext.OnGlassDetailsOpen += MyDataContext_OnGlassDetailsOpen;
            MyDataContext.OnProductUrlSelected += MyDataContext_OnProductUrlSelected;
        }

        private void MyDataContext_OnGlazingAnalyticsOpen()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                gaPopup.Load();
                gaPopup.IsOpen = true;
            }));
        }

        private void MyDataContext_OnGlassDetailsOpen()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                wwwPopup.Load();
                wwwPopup.IsOpen = true;
            }));
        }

        // This handler only closes the details pop-up; the analytics pop-up stays as it is.
        private void MyDataContext_OnProductUrlSelected()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                wwwPopup.IsOpen = false;
            }));
        }
    }
}

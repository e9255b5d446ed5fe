/*
 * Shows one item control per calculated surface whenever the view model reports that its groups
 * were created, and stores a selected glass in the view model's creation model. The event
 * subscription moves with the data context.
 */
using DorneVex.Model;
using ElsaFen.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BriteVik;
using GlassDatabase;

namespace ElsaFen.View.UserControls
{
    /// <summary>
    /// Логика взаимодействия для AddWindowsUC.xaml
    /// </summary>
    public partial class AddWindowsUC : UserControl
    {
        AddWindowsVM MyDataContext => this.DataContext as AddWindowsVM;
        public AddWindowsUC()
        {
            InitializeComponent();
            DataContextChanged += AddWindowsUC_DataContextChanged;
        }

        private void AddWindowsUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old view model stops it from rebuilding this control's items
            // after it has been replaced.
            var oldDataContext = e.OldValue as AddWindowsVM;
            if (oldDataContext != null)
                oldDataContext.OnGroupsCreated -= OnGroupsCreated;

            if (MyDataContext == null)
                return;

            MyDataContext.OnGroupsCreated += OnGroupsCreated;
        }

        private void OnGroupsCreated()
        {
            // Without surfaces, the items already shown stay as they were.
            if (MyDataContext.CalculatedSurfaces == null)
            {
                return;
            }

            // Each surface becomes the data context of a new item control, and the whole list is
            // rebuilt every time.
            List<AddWindowItemUC> controls = MyDataContext.CalculatedSurfaces.Select(i => new AddWindowItemUC
            {
                DataContext = i,
            }).ToList();

            this.windowsGroupsTc.ItemsSource = controls;
        }

        private void LincByPerformance_OnSelectedItemChanged(GlassModel selectedglass)
        {
            // The assignment is skipped when there is no view model or no creation model.
            if (MyDataContext?.CreationModel != null)
            {
                MyDataContext.CreationModel.GlassSpecification = selectedglass;
            }
        }
    }
}

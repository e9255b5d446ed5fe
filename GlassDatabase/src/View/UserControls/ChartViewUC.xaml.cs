/*
 * Links a chart control to the ChartViewModel held in DataContext in both directions: a point
 * picked in the chart is passed to the view model, and an item the view model selects is
 * highlighted in the chart by matching _id.
 */
#region Namespaces

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GlassDatabase.tools.objects;
using GlassDatabase.viewModel;
using DorneVex.Model;

#endregion

namespace GlassDatabase.View.UserControls;

public partial class ChartViewUC : UserControl {
    ChartViewModel ChartVM => DataContext as ChartViewModel;

    public ChartViewUC() {
        InitializeComponent();

        DataContextChanged += ChartViewUC_DataContextChanged;
    }

    private void ChartViewUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
        // Removing before adding keeps a single chart subscription however often the DataContext
        // changes.
        chart.OnSelectedItem -= Chart_OnSelectedItem;
        chart.OnSelectedItem += Chart_OnSelectedItem;

        if (e.OldValue is ChartViewModel oldVm) oldVm.OnSelectItem -= ChartVM_OnSelectItem;
        if (ChartVM != null) ChartVM.OnSelectItem += ChartVM_OnSelectItem;
    }

    private void ChartVM_OnSelectItem(GlassModel obj) {
        var existing = ChartVM.Items.FirstOrDefault(i => (i.Item as GlassModel)?._id == obj._id);
        if (existing != null) {
            chart.SelectedItem = ChartVM.Items.First(i => (i.Item as GlassModel)?._id == obj._id);
        }
    }

    private void Chart_OnSelectedItem(DotChartObject obj) {
        ChartVM.OnItemSelected(obj);
    }
}

/*
 * Lets the user type target U-values for roofs, ground floors, exterior walls and glazing, preview
 * each one while typing, and commit all four on Continue. Each box's TextChanged handler turns the
 * text into a metric value and passes it to the matching preview method on the
 * PerformanceManagerVM set as DataContext. The Continue click runs the same conversion on all four
 * boxes and writes the results into that view model's PerformanceManager. Previews run only once
 * the view model reports ItemsInitialized. Continue reads the boxes by name instead.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using DorneVex.Enums;
using DorneVex.UserControls.Helpers;
using DorneVex.Utils;
using ElroRia.ViewModel;

#endregion

namespace ElroRia.View.UserControls;

/// <summary>
///     Interaction logic for PerformanceManagerUC.xaml
/// </summary>
public partial class PerformanceManagerUC : UserControl
{
    public PerformanceManagerUC()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The as-cast gives null when no DataContext is set yet or it is some other type, so the
    /// handlers can test a single value.
    /// </summary>
    private PerformanceManagerVM? MyDataContext => DataContext as PerformanceManagerVM;

    private void RoofPerformanceTb_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        //if not initialized do nothing
        if (MyDataContext == null || !MyDataContext.ItemsInitialized)
        {
            //No ELements to update
            return;
        }

        if (sender is TextBox tb && MyDataContext != null && double.TryParse(tb.Text, out var typed))
        {
            // The text is parsed under the current culture, and a box that holds no complete
            // number yet, such as a lone minus sign, previews nothing. Metric input goes through
            // unchanged, for example "0.18" becomes 0.18. Imperial input is converted to metric and
            // rounded to two decimals, so a converted 0.1834 is passed as 0.18. Math.Round rounds
            // midpoints to even, so 0.125 becomes 0.12.
            double uValueMetric = FPConvert.IsMetric ? typed :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, typed), 2);
            MyDataContext.RoofPerformancePreview(uValueMetric);
        }
    }

    private void FloorPerformanceTb_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        //if not initialized do nothing
        if (MyDataContext == null || !MyDataContext.ItemsInitialized)
        {
            //No ELements to update
            return;
        }

        if (sender is TextBox tb && MyDataContext != null && double.TryParse(tb.Text, out var typed))
        {
            double uValueMetric = FPConvert.IsMetric ? typed :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, typed), 2);
            MyDataContext.GroundFloorPerformancePreview(uValueMetric);
        }
    }

    private void WallPerformanceTb_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        //if not initialized do nothing
        if (MyDataContext == null || !MyDataContext.ItemsInitialized)
        {
            //No ELements to update
            return;
        }

        if (sender is TextBox tb && MyDataContext != null && double.TryParse(tb.Text, out var typed))
        {
            double uValueMetric = FPConvert.IsMetric ? typed :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, typed), 2);
            MyDataContext.ExteriorWallPerformancePreview(uValueMetric);
        }
    }

    private void SelectedGlassPerformanceTb_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        //if not initialized do nothing
        if (MyDataContext == null || !MyDataContext.ItemsInitialized)
        {
            //No ELements to update
            return;
        }

        if (sender is TextBox tb && MyDataContext != null && double.TryParse(tb.Text, out var typed))
        {
            // Glazing uses its own imperial conversion, UvalueGlassImp, unlike the UvalueImp used
            // for the roof, floor and wall boxes.
            double uValueMetric = FPConvert.IsMetric ? typed :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueGlassImp, typed), 2);
            MyDataContext.GlazingPerformancePreview(uValueMetric);
        }
    }

    /// <summary>
    /// Applies all four boxes at once, whatever was previewed, using the same parse, convert and
    /// round steps as the previews. The values are stored in metric whichever unit the user typed;
    /// a box that holds no number keeps its stored value.
    /// </summary>
    private void ContinueButton_OnClick(object sender, RoutedEventArgs e)
    {
        double selectedRoofsPerformance = !double.TryParse(notionalroofPerfTb.Text, out var roofTyped)
            ? MyDataContext.PerformanceManager.SelectedRoofsPerformance
            : FPConvert.IsMetric
                ? roofTyped
                : Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, roofTyped), 2);
        // A property is assigned only when its value differs, so an unchanged value never runs its
        // setter. Rounding to two decimals makes retyping the same imperial value compare equal.
        if (MyDataContext.PerformanceManager.SelectedRoofsPerformance != selectedRoofsPerformance)
        {
            MyDataContext.PerformanceManager.SelectedRoofsPerformance = selectedRoofsPerformance;
        }

        double selectedGroundFloorsPerformance = !double.TryParse(notionalFloorPerfTb.Text, out var floorTyped)
            ? MyDataContext.PerformanceManager.SelectedGroundFloorsPerformance
            : FPConvert.IsMetric
                ? floorTyped
                : Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, floorTyped), 2);
        if (MyDataContext.PerformanceManager.SelectedGroundFloorsPerformance != selectedGroundFloorsPerformance)
        {
            MyDataContext.PerformanceManager.SelectedGroundFloorsPerformance = selectedGroundFloorsPerformance;
        }

        double selectedExteriorWallsPerformance = !double.TryParse(notionalWallPerfTb.Text, out var wallTyped)
            ? MyDataContext.PerformanceManager.SelectedExteriorWallsPerformance
            : FPConvert.IsMetric
                ? wallTyped
                : Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, wallTyped), 2);
        if (MyDataContext.PerformanceManager.SelectedExteriorWallsPerformance !=
            selectedExteriorWallsPerformance)
        {
            MyDataContext.PerformanceManager.SelectedExteriorWallsPerformance =
                selectedExteriorWallsPerformance;
        }

        double selectedGlazingUvalue = !double.TryParse(notionalGlassPerfTb.Text, out var glassTyped)
            ? MyDataContext.PerformanceManager.SelectedGlazingUvalue
            : FPConvert.IsMetric
                ? glassTyped
                : Math.Round(FPConvert.Convert(FPConvertEnum.UvalueGlassImp, glassTyped), 2);
        if (MyDataContext.PerformanceManager.SelectedGlazingUvalue != selectedGlazingUvalue)
        {
            MyDataContext.PerformanceManager.SelectedGlazingUvalue = selectedGlazingUvalue;
        }
    }
}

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

        if (sender is TextBox tb && MyDataContext != null && !string.IsNullOrEmpty(tb.Text))
        {
            // The text is parsed with double.Parse under the current culture, so it must hold a
            // complete number. Metric input goes through unchanged, for example "0.18" becomes
            // 0.18. Imperial input is converted to metric and rounded to two decimals, so a
            // converted 0.1834 is passed as 0.18. Math.Round rounds midpoints to even, so 0.125
            // becomes 0.12.
            double uValueMetric = FPConvert.IsMetric ? double.Parse(tb.Text) :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, double.Parse(tb.Text)), 2);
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

        if (sender is TextBox tb && MyDataContext != null && !string.IsNullOrEmpty(tb.Text))
        {
            double uValueMetric = FPConvert.IsMetric ? double.Parse(tb.Text) :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, double.Parse(tb.Text)), 2);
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

        if (sender is TextBox tb && MyDataContext != null && !string.IsNullOrEmpty(tb.Text))
        {
            double uValueMetric = FPConvert.IsMetric ? double.Parse(tb.Text) :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueImp, double.Parse(tb.Text)), 2);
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

        if (sender is TextBox tb && MyDataContext != null && !string.IsNullOrEmpty(tb.Text))
        {
            // Glazing uses its own imperial conversion, UvalueGlassImp, unlike the UvalueImp used
            // for the roof, floor and wall boxes.
            double uValueMetric = FPConvert.IsMetric ? double.Parse(tb.Text) :
                Math.Round(FPConvert.Convert(FPConvertEnum.UvalueGlassImp, double.Parse(tb.Text)), 2);
            MyDataContext.GlazingPerformancePreview(uValueMetric);
        }
    }

    /// <summary>
    /// Applies all four boxes at once, whatever was previewed, using the same parse, convert and
    /// round steps as the previews. The values are stored in metric whichever unit the user typed.
    /// </summary>
    private void ContinueButton_OnClick(object sender, RoutedEventArgs e)
    {
        double selectedRoofsPerformance = FPConvert.IsMetric
            ? double.Parse(notionalroofPerfTb.Text)
            : Math.Round(
                FPConvert.Convert(FPConvertEnum.UvalueImp, double.Parse(notionalroofPerfTb.Text)), 2);
        // A property is assigned only when its value differs, so an unchanged value never runs its
        // setter. Rounding to two decimals makes retyping the same imperial value compare equal.
        if (MyDataContext.PerformanceManager.SelectedRoofsPerformance != selectedRoofsPerformance)
        {
            MyDataContext.PerformanceManager.SelectedRoofsPerformance = selectedRoofsPerformance;
        }

        double selectedGroundFloorsPerformance = FPConvert.IsMetric
            ? double.Parse(notionalFloorPerfTb.Text)
            : Math.Round(
                FPConvert.Convert(FPConvertEnum.UvalueImp, double.Parse(notionalFloorPerfTb.Text)), 2);
        if (MyDataContext.PerformanceManager.SelectedGroundFloorsPerformance != selectedGroundFloorsPerformance)
        {
            MyDataContext.PerformanceManager.SelectedGroundFloorsPerformance = selectedGroundFloorsPerformance;
        }

        double selectedExteriorWallsPerformance = FPConvert.IsMetric
            ? double.Parse(notionalWallPerfTb.Text)
            : Math.Round(
                FPConvert.Convert(FPConvertEnum.UvalueImp, double.Parse(notionalWallPerfTb.Text)), 2);
        if (MyDataContext.PerformanceManager.SelectedExteriorWallsPerformance !=
            selectedExteriorWallsPerformance)
        {
            MyDataContext.PerformanceManager.SelectedExteriorWallsPerformance =
                selectedExteriorWallsPerformance;
        }

        double selectedGlazingUvalue = FPConvert.IsMetric
            ? double.Parse(notionalGlassPerfTb.Text)
            : Math.Round(
                FPConvert.Convert(FPConvertEnum.UvalueGlassImp, double.Parse(notionalGlassPerfTb.Text)), 2);
        if (MyDataContext.PerformanceManager.SelectedGlazingUvalue != selectedGlazingUvalue)
        {
            MyDataContext.PerformanceManager.SelectedGlazingUvalue = selectedGlazingUvalue;
        }
    }
}

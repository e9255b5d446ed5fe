/*
 * Code-behind for the onboarding panel: each of its three progress bars calls one Loaded handler,
 * which paints the bar's template rectangle named "Animation" white when the OS version check
 * against WIN7 passes, and logs any failure through the view model's logger.
 */
using DorneVex.Enums;
using DorneVex.UserControls;
using DorneVex.Utils;
using ElroRia.Utils;
using ElroRia.ViewModel;
using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ElroRia.View.UserControls;

/// <summary>
///     Interaction logic for AutoOnboardUC.xaml
/// </summary>
public partial class AutoOnboardUC : UserControl
{
    public AutoOnboardUC()
    {
        InitializeComponent();
    }

    private AutoOnboardVM? MyDataContext => DataContext as AutoOnboardVM;

    private void calcProgressPb_Loaded(object? sender, RoutedEventArgs e)
    {
        // All three progress bars share this handler, so the sender is the bar that just loaded.
        SetProgressBarForeground((ProgressBar)sender);
    }

    private void SetProgressBarForeground(ProgressBar pb)
    {
        if (OS_Version.IsBiggerThen(OS_Version.OS_PossibleNames().First(), OS_VersionEnum.WIN7))
        {
            try
            {
                // The template must be applied before FindName can see its parts; a template
                // without a Rectangle named "Animation" throws here and is caught below.
                pb.ApplyTemplate();
                ((Rectangle)pb.Template.FindName("Animation", pb)).Fill =
                    Brushes.White;
            }
            catch (Exception e)
            {
                MyDataContext.Logger.Error(e);
            }
        }
    }
}

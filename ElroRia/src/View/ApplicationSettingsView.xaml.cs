/*
 * Shows the application settings window, centred on the main window when one exists. It makes the
 * admin section visible and grows the height by 100. The report panel slides open or shut through
 * an eased height animation. Both footer buttons simply close the window.
 */
using System.CodeDom.Compiler;

namespace ElroRia.View;

using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Markup;
using global::System.Windows.Media.Animation;
using DorneVex.Base;
using DorneVex.ViewModel;
using DorneVex;

/// <summary>
/// Interaction logic for ApplicationSettingsView.xaml
/// </summary>
public partial class ApplicationSettingsView : WindowBase
{
    /// <summary>
    /// One animation object is reused, and its From and To are reset on every click.
    /// </summary>
    private readonly DoubleAnimation _sendReportAnimation;

    public ApplicationSettingsView()
    {
        InitializeComponent();

        if (StaticInit.MainView is not null)
            Owner = StaticInit.MainView;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Height += 100;
        adminSettings.Visibility = Visibility.Visible;

        // Runs for 200 ms with a power-5 ease-out, so the panel moves fast at first and settles
        // slowly.
        _sendReportAnimation = new()
        {
            Duration = TimeSpan.FromMilliseconds(200),
            EasingFunction = new PowerEase { Power = 5, EasingMode = EasingMode.EaseOut }
        };
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e) =>
        Close();

    private void SendReportBtn_OnClick(object sender, RoutedEventArgs e)
    {
        // The panel starts at height 0 in XAML, so the first click animates 0 to 120 and the next
        // 120 to 0. A click mid-animation, for example at height 60, reads as open and restarts
        // from 120 down to 0.
        _sendReportAnimation.From = sendReportGrid.Height == 0 ? 0 : 120;
        _sendReportAnimation.To = sendReportGrid.Height == 0 ? 120 : 0;
        sendReportGrid.BeginAnimation(HeightProperty, _sendReportAnimation);
    }
}

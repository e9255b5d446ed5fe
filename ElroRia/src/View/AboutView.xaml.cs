/*
 * Shows an about window centred on the main window. Its button closes it, and clicking the link
 * text block opens that text through the shell.
 */
using System.CodeDom.Compiler;

namespace ElroRia.View;

using global::System;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Windows;
using global::System.Windows.Input;
using global::System.Windows.Markup;
using DorneVex.Base;

/// <summary>
/// Interaction logic for AboutView.xaml
/// </summary>
public partial class AboutView : WindowBase
{
    public AboutView()
    {
        InitializeComponent();
        Owner = DorneVex.StaticInit.MainView;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e) =>
        Close();

    private void WwwTb_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Bails out if the handler is attached to something other than a TextBlock, since only a
        // TextBlock's Text is used.
        if (sender is not global::System.Windows.Controls.TextBlock textBlock)
            return;

        // UseShellExecute must be true on .NET for a web address to open in the default app; with
        // the default false, Process.Start would try to run the text as an executable.
        Process.Start(new ProcessStartInfo
        {
            FileName = textBlock.Text, UseShellExecute = true
        });
    }
}

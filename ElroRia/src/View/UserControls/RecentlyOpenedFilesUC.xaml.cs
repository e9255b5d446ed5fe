/*
 * Code-behind for the recently opened files list; it only loads the XAML, which holds a ListBox.
 */
using System.Windows;
using System.Windows.Controls;
using NLog;

namespace ElroRia.View.UserControls;

/// <summary>
///     Interaction logic for RecentlyOpenedFilesUC.xaml
/// </summary>
public partial class RecentlyOpenedFilesUC : UserControl
{
    public RecentlyOpenedFilesUC()
    {
        InitializeComponent();
    }
}

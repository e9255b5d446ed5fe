using System.Windows;
using System.Windows.Media;
using DorneVex.AppHelpers;

namespace DorneVex.Base;

/// <summary>
/// Base of the project's windows: borderless custom chrome (the window's AppBarUC is its title
/// bar) with transparency allowed, which a window may switch off in its constructor. Closing the
/// window disposes its view model. The DorneVex resources are made available to every window.
/// </summary>
public class WindowBase : Window
{
    static WindowBase()
    {
        ApplicationResources.Load();
    }

    public WindowBase()
    {
        WindowStyle = WindowStyle.None;
        AllowsTransparency = true;
        Background = Brushes.White;
        Closed += WindowBase_Closed;
    }

    private void WindowBase_Closed(object sender, EventArgs e)
    {
        (DataContext as ViewModelBase)?.Dispose();
    }
}

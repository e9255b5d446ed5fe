using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorneVex.UserControls;

public delegate void AppBarCancelHandler(AppBarUC sender);

/// <summary>
/// Title bar of the borderless windows: shows the window title, moves the window when dragged and
/// minimises it. Its close button raises OnCancelClick, and closes the window itself when nobody
/// handles that event.
/// </summary>
public partial class AppBarUC : UserControl
{
    public AppBarUC()
    {
        InitializeComponent();
    }

    public event AppBarCancelHandler OnCancelClick;

    private void BarGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ButtonState == MouseButtonState.Pressed) Window.GetWindow(this)?.DragMove();
    }

    private void MinimizeBtn_OnClick(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(this);
        if (window != null) window.WindowState = WindowState.Minimized;
    }

    private void CloseBtn_OnClick(object sender, RoutedEventArgs e)
    {
        if (OnCancelClick != null)
        {
            OnCancelClick(this);
            return;
        }

        Window.GetWindow(this)?.Close();
    }
}

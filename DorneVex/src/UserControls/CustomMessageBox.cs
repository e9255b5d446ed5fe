/*
 * Shows a modal message with an OK button and a type-specific icon. Show first moves itself onto
 * the dispatcher thread of the owner, the main window or the application. On a thread that is not
 * STA it uses the system message box. Otherwise it builds a window with CreateWindow and blocks in
 * ShowDialog until the user closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DorneVex.AppHelpers;
using DorneVex.Enums;

namespace DorneVex.UserControls;

/// <summary>
/// Modal message with an icon per message type. It may be called from any thread: it is shown on
/// the thread of the main window (or of the application), and falls back to the system message
/// box where no WPF window can be opened.
/// </summary>
public static class CustomMessageBox
{
    /// <param name="owner">Window to centre on; the main window when null.</param>
    public static void Show(string message, string title, CustomMessageBoxTypeEnum type, object owner = null)
    {
        // A non-Window owner, or none, falls back to the main window.
        var ownerWindow = owner as Window ?? StaticInit.MainView;
        var dispatcher = ownerWindow?.Dispatcher ?? Application.Current?.Dispatcher;
        if (dispatcher != null && !dispatcher.CheckAccess())
        {
            // Invoke is synchronous, so the calling thread waits until the box is closed. The call
            // repeats with the original arguments on the dispatcher thread.
            dispatcher.Invoke(() => Show(message, title, type, owner));
            return;
        }

        // WPF windows need an STA thread. This branch is reached when there is no dispatcher, or
        // when the caller is already on the dispatcher thread and that thread is not STA.
        if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, GetSystemImage(type));
            return;
        }

        // A window is only taken as owner while it is visible; otherwise the box is centred on the
        // screen.
        CreateWindow(message, title, type, ownerWindow is { IsVisible: true } ? ownerWindow : null).ShowDialog();
    }

    private static Window CreateWindow(string message, string title, CustomMessageBoxTypeEnum type, Window owner)
    {
        // Called before any element is created, so the button built below is created after it.
        ApplicationResources.Load();

        var window = new Window
        {
            Title = title,
            Owner = owner,
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            WindowStyle = WindowStyle.ToolWindow,
            ResizeMode = ResizeMode.NoResize,
            SizeToContent = SizeToContent.WidthAndHeight,
            MaxWidth = 500
        };

        // IsDefault lets Enter close the box as well.
        var okButton = new CustomButtonUC { Content = "OK", Width = 80, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
        okButton.Click += (_, _) => window.Close();

        var icon = new Image
        {
            Width = 32,
            Height = 32,
            Margin = new Thickness(0, 0, 12, 0),
            VerticalAlignment = VerticalAlignment.Top,
            Source = new BitmapImage(new Uri($"pack://application:,,,/DorneVex;component/Images/{GetIconName(type)}"))
        };

        // DockPanel docks its children in the order they are added. The button therefore takes the
        // full bottom row, the icon the left side, and the text fills the rest.
        var panel = new DockPanel { Margin = new Thickness(16) };
        DockPanel.SetDock(okButton, Dock.Bottom);
        DockPanel.SetDock(icon, Dock.Left);
        panel.Children.Add(okButton);
        panel.Children.Add(icon);
        panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });

        window.Content = panel;
        return window;
    }

    /// <summary>
    /// Information, and any unlisted type, uses the blue information icon.
    /// </summary>
    private static string GetIconName(CustomMessageBoxTypeEnum type) => type switch
    {
        CustomMessageBoxTypeEnum.Success => "successIcon.png",
        CustomMessageBoxTypeEnum.Warning => "exclamationIcon.png",
        CustomMessageBoxTypeEnum.Error => "errorIcon.png",
        _ => "informationIcon_blue.png"
    };

    /// <summary>
    /// Success has no system counterpart and shows the information image.
    /// </summary>
    private static MessageBoxImage GetSystemImage(CustomMessageBoxTypeEnum type) => type switch
    {
        CustomMessageBoxTypeEnum.Warning => MessageBoxImage.Warning,
        CustomMessageBoxTypeEnum.Error => MessageBoxImage.Error,
        _ => MessageBoxImage.Information
    };
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DorneVex.UserControls;

/// <summary>
/// A pop-up over its host showing PopupContent; it closes when the user clicks elsewhere.
/// </summary>
[ContentProperty(nameof(PopupContent))]
public partial class CustomPopupUC : UserControl
{
    public static readonly DependencyProperty IsOpenProperty =
        DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(CustomPopupUC),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty PopupContentProperty =
        DependencyProperty.Register(nameof(PopupContent), typeof(object), typeof(CustomPopupUC), new PropertyMetadata(null));

    public CustomPopupUC()
    {
        InitializeComponent();
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public object PopupContent
    {
        get => GetValue(PopupContentProperty);
        set => SetValue(PopupContentProperty, value);
    }

    /// <summary>
    /// Reloads the content from the current DataContext, so the pop-up shows the view model's
    /// present values when it opens.
    /// </summary>
    public void Load()
    {
        popupBorder.DataContext = null;
        popupBorder.DataContext = DataContext;
    }
}

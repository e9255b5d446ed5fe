/*
 * Holds one bindable flag, IsExpanded; the arrow's appearance and the toggle that sets the flag
 * are handled by the control's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorneVex.UserControls;

/// <summary>
/// Arrow button that toggles IsExpanded (two-way bindable).
/// </summary>
public partial class ExpanderButtonUC : UserControl
{
    /// <summary>
    /// Defaults to false, collapsed.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(ExpanderButtonUC),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public ExpanderButtonUC()
    {
        InitializeComponent();
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }
}

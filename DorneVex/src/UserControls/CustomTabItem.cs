using System.Windows;
using System.Windows.Controls;

namespace DorneVex.UserControls;

/// <summary>
/// Tab of the project's tab strips. IsHome marks the tab selected when onboarding ends. With
/// FitToParentTabWidth (the default) the tabs of a tab control share its width equally.
/// </summary>
public class CustomTabItem : TabItem
{
    public static readonly DependencyProperty IsHomeProperty =
        DependencyProperty.Register(nameof(IsHome), typeof(bool), typeof(CustomTabItem), new PropertyMetadata(false));

    public static readonly DependencyProperty FitToParentTabWidthProperty =
        DependencyProperty.Register(nameof(FitToParentTabWidth), typeof(bool), typeof(CustomTabItem),
            new PropertyMetadata(true, (d, _) => ((CustomTabItem)d).FitWidth()));

    public CustomTabItem()
    {
        Loaded += (_, _) =>
        {
            if (Parent is not TabControl tabControl) return;

            tabControl.SizeChanged -= TabControl_SizeChanged;
            tabControl.SizeChanged += TabControl_SizeChanged;
            FitWidth();
        };
    }

    public bool IsHome
    {
        get => (bool)GetValue(IsHomeProperty);
        set => SetValue(IsHomeProperty, value);
    }

    public bool FitToParentTabWidth
    {
        get => (bool)GetValue(FitToParentTabWidthProperty);
        set => SetValue(FitToParentTabWidthProperty, value);
    }

    private void TabControl_SizeChanged(object sender, SizeChangedEventArgs e) => FitWidth();

    private void FitWidth()
    {
        if (!FitToParentTabWidth || Parent is not TabControl tabControl || tabControl.Items.Count == 0) return;

        // A little is left for the tab strip's own margins.
        Width = Math.Max(0, (tabControl.ActualWidth - 4) / tabControl.Items.Count);
    }
}

using System.Collections;
using System.Windows;
using System.Windows.Controls;
using DorneVex.Model;
using DorneVex.Objects;

namespace DorneVex.UserControls.SurfaceTreeUC;

/// <summary>
/// Tree of SurfaceTreeObject groups whose data items can be checked. After each click on a check
/// box ItemsCheckChanged reports every checked data item (groups are not reported), and selecting
/// a group raises SelectedSurfaceTreeObject.
/// </summary>
public partial class SurfaceTreeListUC : UserControl
{
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SurfaceTreeListUC), new PropertyMetadata(null));

    public static readonly DependencyProperty ItemContentTemplateSelectorProperty =
        DependencyProperty.Register(nameof(ItemContentTemplateSelector), typeof(DataTemplateSelector), typeof(SurfaceTreeListUC), new PropertyMetadata(null));

    public SurfaceTreeListUC()
    {
        InitializeComponent();
    }

    public event Action<IEnumerable<object>> ItemsCheckChanged;

    public event Action<SurfaceTreeObject> SelectedSurfaceTreeObject;

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Chooses the template of a data item's label beside its check box; without one the item's text is shown.
    /// </summary>
    public DataTemplateSelector ItemContentTemplateSelector
    {
        get => (DataTemplateSelector)GetValue(ItemContentTemplateSelectorProperty);
        set => SetValue(ItemContentTemplateSelectorProperty, value);
    }

    /// <summary>
    /// Expands the groups down to the item and scrolls it into view.
    /// </summary>
    public void ScrollIntoView(SurfaceTreeObject item)
    {
        var container = FindContainer(tree, item);
        if (container == null) return;

        container.IsSelected = true;
        container.BringIntoView();
    }

    private static TreeViewItem FindContainer(ItemsControl parent, object item)
    {
        if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container) return container;

        foreach (var child in parent.Items)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(child) is not TreeViewItem childContainer) continue;

            var expanded = childContainer.IsExpanded;
            childContainer.IsExpanded = true;
            childContainer.UpdateLayout();
            var found = FindContainer(childContainer, item);
            if (found != null) return found;

            childContainer.IsExpanded = expanded;
        }

        return null;
    }

    private static IEnumerable<object> GetCheckedItems(IEnumerable items)
    {
        if (items == null) yield break;

        foreach (var item in items)
        {
            if (item is SurfaceTreeObject group)
            {
                foreach (var child in GetCheckedItems(group.Items))
                    yield return child;
            }
            else if (item is FPCheckableModel { IsChecked: true })
            {
                yield return item;
            }
        }
    }

    private void CheckBox_OnClick(object sender, RoutedEventArgs e)
    {
        ItemsCheckChanged?.Invoke(GetCheckedItems(ItemsSource).ToList());
    }

    private void Tree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (e.NewValue is SurfaceTreeObject item) SelectedSurfaceTreeObject?.Invoke(item);
    }
}

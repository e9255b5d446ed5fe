/*
 * Rebuilds a vertical column of clickable dots whenever ItemsSource or SelectedItem is replaced.
 * Clicking a dot sets SelectedItem, which triggers a redraw that fills the dots up to it.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DorneVex.UserControls.PointProgress;

/// <summary>
/// Progress through a list shown as a column of points: the points up to the selected item are
/// filled, the others hollow. Clicking a point selects its item.
/// </summary>
public partial class VerticalPointProgressBarUC : UserControl
{
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(VerticalPointProgressBarUC),
            new PropertyMetadata(null, (d, _) => ((VerticalPointProgressBarUC)d).Redraw()));

    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(VerticalPointProgressBarUC),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, _) => ((VerticalPointProgressBarUC)d).Redraw()));

    public VerticalPointProgressBarUC()
    {
        InitializeComponent();
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    /// <summary>
    /// Changes inside the collection do not call this; only assigning the property does.
    /// </summary>
    private void Redraw()
    {
        pointsPanel.Children.Clear();
        var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        // The index is -1 when nothing is selected or the selection is not in the list, and then
        // no dot is filled. With duplicates, the first equal item counts. For example, with five
        // items and the third selected, dots 0 to 2 are filled.
        var selectedIndex = items.IndexOf(SelectedItem);

        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var point = new Ellipse
            {
                Width = 10,
                Height = 10,
                Margin = new Thickness(2),
                Stroke = Brushes.Gray,
                Fill = i <= selectedIndex ? Brushes.Gray : Brushes.Transparent,
                ToolTip = item?.ToString()
            };
            // Sets the captured item of this dot. The SelectedItem callback then redraws the whole
            // column.
            point.MouseLeftButtonUp += (_, _) => SelectedItem = item;
            pointsPanel.Children.Add(point);
        }
    }
}

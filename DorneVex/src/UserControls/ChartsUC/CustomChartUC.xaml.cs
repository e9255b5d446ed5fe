/*
 * Draws a bar chart into barsGrid: every change to the item list, the colours or the colour bands,
 * and every resize of the grid, rebuilds all the bars from scratch. Each item becomes a column
 * holding a bar whose height is scaled against the largest value. A bar's colour comes from the
 * first matching band, else BarChartForeground, else steel blue. Clicking a column writes its item
 * to SelectedItem, which binds two-way by default.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorneVex.Objects;

namespace DorneVex.UserControls.ChartsUC;

/// <summary>
/// Bar chart of ChartItemObject values, the highest bar filling the height. A bar takes the colour
/// of the ColorPattern band its value falls in (tuples of from, to and colour, the upper bound
/// excluded), else BarChartForeground; BarChartBackground fills the rest of its column. Colours are
/// strings such as "#FF2D7DD2". Clicking a bar selects its item.
/// </summary>
public partial class CustomChartUC : UserControl
{
    /// <summary>
    /// Header and SubHeader have no change callback, so setting them never rebuilds the bars.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(CustomChartUC), new PropertyMetadata(null));

    public static readonly DependencyProperty SubHeaderProperty =
        DependencyProperty.Register(nameof(SubHeader), typeof(string), typeof(CustomChartUC), new PropertyMetadata(null));

    public static readonly DependencyProperty BarChartForegroundProperty =
        DependencyProperty.Register(nameof(BarChartForeground), typeof(string), typeof(CustomChartUC), new PropertyMetadata(null, Redraw));

    public static readonly DependencyProperty BarChartBackgroundProperty =
        DependencyProperty.Register(nameof(BarChartBackground), typeof(string), typeof(CustomChartUC), new PropertyMetadata(null, Redraw));

    /// <summary>
    /// Typed as object so that a list of either tuple shape read by GetBandColor can be bound; any
    /// other value is ignored.
    /// </summary>
    public static readonly DependencyProperty ColorPatternProperty =
        DependencyProperty.Register(nameof(ColorPattern), typeof(object), typeof(CustomChartUC), new PropertyMetadata(null, Redraw));

    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(CustomChartUC), new PropertyMetadata(null, Redraw));

    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register(nameof(SelectedItem), typeof(ChartItemObject), typeof(CustomChartUC),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public CustomChartUC()
    {
        InitializeComponent();
    }

    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public string SubHeader
    {
        get => (string)GetValue(SubHeaderProperty);
        set => SetValue(SubHeaderProperty, value);
    }

    public string BarChartForeground
    {
        get => (string)GetValue(BarChartForegroundProperty);
        set => SetValue(BarChartForegroundProperty, value);
    }

    public string BarChartBackground
    {
        get => (string)GetValue(BarChartBackgroundProperty);
        set => SetValue(BarChartBackgroundProperty, value);
    }

    public object ColorPattern
    {
        get => GetValue(ColorPatternProperty);
        set => SetValue(ColorPatternProperty, value);
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public ChartItemObject SelectedItem
    {
        get => (ChartItemObject)GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    /// <summary>
    /// Shared change callback of the colour, band and item properties; it routes to the instance
    /// Redraw.
    /// </summary>
    private static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((CustomChartUC)d).Redraw();

    /// <summary>
    /// Bar heights depend on the grid's actual height, so every resize rebuilds them.
    /// </summary>
    private void BarsGrid_OnSizeChanged(object sender, SizeChangedEventArgs e) => Redraw();

    /// <summary>
    /// Removes all old columns before the empty check, so an empty or null ItemsSource leaves an
    /// empty chart. Items that are not ChartItemObject are skipped.
    /// </summary>
    private void Redraw()
    {
        barsGrid.Children.Clear();
        var items = ItemsSource?.OfType<ChartItemObject>().ToList() ?? new List<ChartItemObject>();
        if (items.Count == 0) return;

        var max = items.Max(i => i.Value);
        // Before the first layout ActualHeight is 0, so MinHeight is used until SizeChanged
        // triggers a redraw with the real height.
        var height = barsGrid.ActualHeight > 0 ? barsGrid.ActualHeight : barsGrid.MinHeight;

        foreach (var item in items)
        {
            // Height is value / max × height, with negatives clamped to 0. For example, values 2,
            // 5 and 10 in a 200-high grid give bars of 40, 100 and 200. When max is 0 or less,
            // every bar is flat.
            var bar = new Border
            {
                Background = ToBrush(GetBandColor(item.Value) ?? BarChartForeground) ?? Brushes.SteelBlue,
                Height = max > 0 ? Math.Max(0, item.Value) / max * height : 0,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            // The outer border paints the background of the whole column and holds the
            // bottom-aligned bar. Its one-unit side margins leave a gap between neighbouring
            // columns.
            var column = new Border
            {
                Background = ToBrush(BarChartBackground) ?? Brushes.Transparent,
                Margin = new Thickness(1, 0, 1, 0),
                ToolTip = $"{item.Name}: {item.Value:0.##}",
                Child = bar
            };
            // Each handler captures its own item, so a click selects that column's item.
            column.MouseLeftButtonUp += (_, _) => SelectedItem = item;
            barsGrid.Children.Add(column);
        }
    }

    /// <summary>
    /// Bands are checked in order and the first whose range holds the value wins. For example, with
    /// bands (0, 50, red) and (50, 100, green), the value 50 takes green. Any band of another type
    /// is passed over, and a value matching no band returns null.
    /// </summary>
    private string GetBandColor(double value)
    {
        if (ColorPattern is not IEnumerable bands) return null;

        foreach (var band in bands)
        {
            switch (band)
            {
                case Tuple<double, double, string> b when value >= b.Item1 && value < b.Item2:
                    return b.Item3;
                // For this four-part shape only the bounds and the colour are read.
                case Tuple<int, int, string, bool> b when value >= b.Item1 && value < b.Item2:
                    return b.Item3;
            }
        }

        return null;
    }

    private static Brush ToBrush(string color)
    {
        // A null or empty string yields null, so the caller's fallback brush is used instead.
        return string.IsNullOrEmpty(color) ? null : (Brush)new BrushConverter().ConvertFromString(color);
    }
}

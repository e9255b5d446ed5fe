/*
 * Draws the dots on a Canvas and keeps their selection in step with the control's selected item.
 * Draw runs whenever Items is replaced or the canvas changes size. It discards every dot, scales
 * each item's values into the canvas and hooks each new dot's selection event.
 * Dot_OnSelectedioChanged uses that event to keep at most one dot selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GlassDatabase.tools.extensions;
using GlassDatabase.tools.objects;

namespace GlassDatabase.View.UserControls.Charts;

/// <summary>
/// A scatter chart of the items, one dot each, spread between the smallest and largest values. A
/// click selects a dot (and deselects the others) and raises OnSelectedItem with its item, or null
/// when the dot is deselected; setting SelectedItem selects its dot without raising it.
/// </summary>
public partial class DotChartUC : UserControl {
    const double DotSize = 10;

    /// <summary>
    /// Replacing the Items list redraws, but changing the contents of the same list does not.
    /// </summary>
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(List<DotChartObject>), typeof(DotChartUC),
        new PropertyMetadata(null, (d, e) => ((DotChartUC)d).Draw()));

    public event Action<DotChartObject> OnSelectedItem;

    readonly List<DotUC> _dots = new();
    DotChartObject _selectedItem;

    public List<DotChartObject> Items {
        get => (List<DotChartObject>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public DotChartObject SelectedItem {
        get => _selectedItem;
        set {
            _selectedItem = value;
            // Marks each drawn dot whose item matches the value by DotChartCompare and clears the
            // rest.
            _dots.ForEach(i => i.IsSelected = i.Item.DotChartCompare(value));
        }
    }

    public DotChartUC() {
        InitializeComponent();
    }

    private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e) => Draw();

    private void Draw() {
        canvas.Children.Clear();
        _dots.Clear();
        if (Items == null || Items.Count == 0) {
            return;
        }

        double minX = Items.Min(i => i.ValueX), maxX = Items.Max(i => i.ValueX);
        double minY = Items.Min(i => i.ValueY), maxY = Items.Max(i => i.ValueY);
        // The dot size is taken off so a dot at the maximum stays inside the canvas; a canvas
        // smaller than a dot gives 0.
        double width = Math.Max(canvas.ActualWidth - DotSize, 0), height = Math.Max(canvas.ActualHeight - DotSize, 0);

        foreach (var item in Items) {
            var dot = new DotUC {
                Size = DotSize,
                Background = new SolidColorBrush(Color.FromRgb(0, 178, 216)),
                SelectedBackground = Brushes.Orange,
                Item = item
            };
            dot.Set(canvas);
            // Example: X from 1 to 5 on a 200-wide canvas gives width 190, so X=3 lands at
            // (3-1)/4*190 = 95. If all X are equal, every dot sits at the middle.
            Canvas.SetLeft(dot, maxX > minX ? (item.ValueX - minX) / (maxX - minX) * width : width / 2);
            // Canvas Y grows downward, so measuring from maxY places larger values higher.
            Canvas.SetTop(dot, maxY > minY ? (maxY - item.ValueY) / (maxY - minY) * height : height / 2);
            dot.IsSelected = item.DotChartCompare(_selectedItem);
            dot.OnSelectedioChanged += Dot_OnSelectedioChanged;
            _dots.Add(dot);
        }
    }

    private void Dot_OnSelectedioChanged(DotUC parent, bool isSelected) {
        _selectedItem = isSelected ? parent.Item : null;
        // Setting every other dot's IsSelected to false keeps at most one selection.
        _dots.Where(i => i != parent).ToList().ForEach(i => i.IsSelected = false);
        OnSelectedItem?.Invoke(_selectedItem);
    }
}

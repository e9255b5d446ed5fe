/*
 * Draws a dial from a list of value ranges, one coloured arc per range, and turns a triangular
 * needle to the current value with a two-second eased animation. Changing Items or CurrentValue
 * rebuilds every range arc through CreateChart, which maps values to angles with FindPoint using
 * the span held in _unit, so _unit must be set before any angle is computed. When no Items are
 * given, a two-range list is built from CurrentValue and Maximum. With NoScale set, those two arcs
 * then follow the needle frame by frame. The text, needle and inner arc colour comes from the
 * range that contains the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorneVex.UserControls.Helpers;
using ElroRia.Utils.Objects;
using Microsoft.Expression.Shapes;

namespace ElroRia.View.UserControls;

public partial class GaugeUC
{
    public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(nameof(TextColor), typeof(Brush), typeof(GaugeUC));
    /// <summary>
    /// Declared with new, so it is a separate property from the inherited control background.
    /// mainPie fills with it, and when it is set, CreateChart uses it for every range arc instead
    /// of each item's own colour.
    /// </summary>
    public static readonly new DependencyProperty BackgroundProperty = DependencyProperty.Register(nameof(Background), typeof(Brush), typeof(GaugeUC));
    public static readonly DependencyProperty NoScaleProperty = DependencyProperty.Register(nameof(NoScale), typeof(bool), typeof(GaugeUC), new PropertyMetadata(false));
    /// <summary>
    /// Assigning a new list rebuilds all arcs, but adding to or removing from the same list
    /// instance raises no change and rebuilds nothing.
    /// </summary>
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(object), typeof(GaugeUC), new PropertyMetadata(null, ItemsLoadedCallback));
    /// <summary>
    /// Each change rebuilds all arcs and restarts the needle animation from the previously shown
    /// value.
    /// </summary>
    public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(nameof(CurrentValue), typeof(double), typeof(GaugeUC), new PropertyMetadata(-1.0, ValueLoadedCallback));
    /// <summary>
    /// Zero or below lets the value font scale with the control width in PieChart_SizeChanged.
    /// </summary>
    public static readonly DependencyProperty ValueTextSizeProperty = DependencyProperty.Register(nameof(ValueTextSize), typeof(int), typeof(GaugeUC), new PropertyMetadata(-1));
    public static readonly DependencyProperty UnitTextSizeProperty = DependencyProperty.Register(nameof(UnitTextSize), typeof(double), typeof(GaugeUC), new PropertyMetadata(9.5));
    /// <summary>
    /// Angles are in degrees. With the defaults 230 and 130 the dial sweeps 260 degrees, as
    /// computed in FindPoint.
    /// </summary>
    public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(nameof(StartAngle), typeof(int), typeof(GaugeUC), new PropertyMetadata(230));
    public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(nameof(EndAngle), typeof(int), typeof(GaugeUC), new PropertyMetadata(130));
    public static readonly DependencyProperty UnitProperty = DependencyProperty.Register(nameof(Unit), typeof(string), typeof(GaugeUC), new PropertyMetadata(string.Empty));
    public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(GaugeUC), new PropertyMetadata(string.Empty, ToolTipChangedCallback));
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(GaugeUC), new PropertyMetadata(0.0));
    public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register(nameof(ContentMargin), typeof(Thickness), typeof(GaugeUC));
    public static readonly DependencyProperty ShowValueTextProperty = DependencyProperty.Register(nameof(ShowValueText), typeof(bool), typeof(GaugeUC), new PropertyMetadata(true, ShowValueTextChangedCallback));
    public static readonly DependencyProperty ShowValueArrowProperty = DependencyProperty.Register(nameof(ShowValueArrow), typeof(bool), typeof(GaugeUC), new PropertyMetadata(true, ShowValueArrowChangedCallback));
    /// <summary>
    /// Zero makes each range arc one tenth of the control's Width.
    /// </summary>
    public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register(nameof(ArcThickness), typeof(double), typeof(GaugeUC), new PropertyMetadata(0.0));
    public static readonly DependencyProperty InsideArcThicknessProperty = DependencyProperty.Register(nameof(InsideArcThickness), typeof(double), typeof(GaugeUC), new PropertyMetadata(1.0));
    public static readonly DependencyProperty ArcBorderProperty = DependencyProperty.Register(nameof(ArcBorder), typeof(double), typeof(GaugeUC), new PropertyMetadata(1.5));
    /// <summary>
    /// Set while InitItemsNull assigns Items, so the change callback that assignment raises returns
    /// at once instead of re-entering CreateChart.
    /// </summary>
    private bool _internallySetSource = false;
    private readonly System.Windows.Media.Animation.DoubleAnimation _rotationAnim;
    private readonly System.Windows.Media.RotateTransform _transform;
    /// <summary>
    /// Value span that the full sweep stands for; FindPoint divides the sweep angle by it.
    /// </summary>
    private double _unit;
    /// <summary>
    /// Value the needle last animated to; the next animation starts from this value's angle.
    /// </summary>
    private double _animValueBackup;

    public Brush TextColor
    {
        get { return (Brush)GetValue(TextColorProperty); }
        set { SetValue(TextColorProperty, value); }
    }
    public new Brush Background
    {
        get { return (Brush)GetValue(BackgroundProperty); }
        set { SetValue(BackgroundProperty, value); }
    }
    public bool NoScale
    {
        get { return (bool)GetValue(NoScaleProperty); }
        set { SetValue(NoScaleProperty, value); }
    }
    public List<GaugeObject> Items
    {
        get { return (List<GaugeObject>)GetValue(ItemsProperty); }
        set { SetValue(ItemsProperty, value); }
    }
    private static void ItemsLoadedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((GaugeUC)d).CreateChart();
    }
    public double CurrentValue
    {
        get { return (double)GetValue(CurrentValueProperty); }
        set { SetValue(CurrentValueProperty, value); }
    }
    private static void ValueLoadedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((GaugeUC)d).CreateChart();
    }
    public int ValueTextSize
    {
        get { return (int)GetValue(ValueTextSizeProperty); }
        set { SetValue(ValueTextSizeProperty, value); }
    }
    public double UnitTextSize
    {
        get { return (double)GetValue(UnitTextSizeProperty); }
        set { SetValue(UnitTextSizeProperty, value); }
    }
    public int StartAngle
    {
        get { return (int)GetValue(StartAngleProperty); }
        set { SetValue(StartAngleProperty, value); }
    }
    public int EndAngle
    {
        get { return (int)GetValue(EndAngleProperty); }
        set { SetValue(EndAngleProperty, value); }
    }
    public string Unit
    {
        get { return (string)GetValue(UnitProperty); }
        set { SetValue(UnitProperty, value); }
    }
    public string ToolTipText
    {
        get { return (string)GetValue(ToolTipTextProperty); }
        set { SetValue(ToolTipTextProperty, value); }
    }
    private static void ToolTipChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((GaugeUC)d).SetToolTip();
    }
    public double Maximum
    {
        get { return (double)GetValue(MaximumProperty); }
        set { SetValue(MaximumProperty, value); }
    }
    public Thickness ContentMargin
    {
        get { return (Thickness)GetValue(ContentMarginProperty); }
        set { SetValue(ContentMarginProperty, value); }
    }
    public bool ShowValueText
    {
        get { return (bool)GetValue(ShowValueTextProperty); }
        set { SetValue(ShowValueTextProperty, value); }
    }
    private static void ShowValueTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((GaugeUC)d).ShowValueTextChanged();
    }
    public bool ShowValueArrow
    {
        get { return (bool)GetValue(ShowValueArrowProperty); }
        set { SetValue(ShowValueArrowProperty, value); }
    }
    private static void ShowValueArrowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((GaugeUC)d).ShowValueArrowChanged();
    }
    public double ArcThickness
    {
        get { return (double)GetValue(ArcThicknessProperty); }
        set { SetValue(ArcThicknessProperty, value); }
    }
    public double InsideArcThickness
    {
        get { return (double)GetValue(InsideArcThicknessProperty); }
        set { SetValue(InsideArcThicknessProperty, value); }
    }
    public double ArcBorder
    {
        get { return (double)GetValue(ArcBorderProperty); }
        set { SetValue(ArcBorderProperty, value); }
    }

    /// <summary>
    /// Enumerable Max and Min throw on an empty sequence, so Items needs at least one entry
    /// whenever these are read.
    /// </summary>
    private double MaxItem => Items.Max(i => i.EndValue);
    private double MinItem => Items.Min(i => i.StartValue);

    public GaugeUC()
    {
        InitializeComponent();

        // A power-7 ease-out moves the needle almost all the way at once and then lets it settle
        // slowly.
        System.Windows.Media.Animation.EasingFunctionBase a = new System.Windows.Media.Animation.PowerEase
        {
            EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut,
            Power = 7
        };

        _rotationAnim = new System.Windows.Media.Animation.DoubleAnimation
        {
            EasingFunction = a
        };
        // This is the same RotateTransform as indicatorRotation: the animation drives its Angle
        // while the size handler sets its centre.
        _transform = (System.Windows.Media.RotateTransform)indicator.RenderTransform;

        SizeChanged += PieChart_SizeChanged;
        Loaded += GaugeUC_Loaded;
    }

    private void GaugeUC_Loaded(object sender, RoutedEventArgs e)
    {
        // Falls back to the grayColor resource so the value text, needle and inner arc, which all
        // bind to TextColor, still get a brush when none is given.
        if (TextColor == null)
            TextColor = FindResource("grayColor") as Brush;
    }

    private void PieChart_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Example: at width 150 the margin is 10 on every side.
        var indicatorMargin = new Thickness(ActualWidth / 15);

        indicator.Margin = indicatorMargin;

        // Puts the rotation centre at the control centre, expressed in the indicator's own
        // coordinates, which begin after the margin. At 150 by 150 that is (65, 65).
        indicatorRotation.CenterX = ActualWidth / 2 - indicatorMargin.Left;
        indicatorRotation.CenterY = ActualHeight / 2 - indicatorMargin.Top;

        // Builds a triangle with its tip at the top centre and a base one tenth of the width wide
        // and one tenth down. At width 150 the points are (65, 0), (72.5, 15) and (57.5, 15).
        indicator.Points = new PointCollection
        {
            new Point((ActualWidth - (indicatorMargin.Left + indicatorMargin.Right)) / 2, 0),
            new Point((ActualWidth - (indicatorMargin.Left + indicatorMargin.Right)) / 2 + ActualWidth / 20, ActualWidth / 10),
            new Point((ActualWidth - (indicatorMargin.Left + indicatorMargin.Right)) / 2 - ActualWidth / 20, ActualWidth / 10)
        };

        // With the default of -1 the value font is a fifth of the width, which is 30 at width 150.
        if (ValueTextSize <= 0)
            valueTb.FontSize = ActualWidth / 5;
    }

    private void CreateChart()
    {
        // Without Items only NoScale mode may go on, because InitItemsNull then supplies the list.
        // The flag stops the rebuild that the Items assignment inside InitItemsNull would
        // otherwise trigger.
        if ((Items == null && !NoScale) || _internallySetSource) return;

        ClearMainGrid();
        InitItemsNull();

        // Widens the span when the value overshoots the last range, so the needle stays on the
        // dial. For example, ranges 0 to 100 with value 120 give _unit 120 instead of 100.
        _unit = CurrentValue > MaxItem ? CurrentValue - MinItem : MaxItem - MinItem;

        // Arc Lines
        foreach (var item in Items)
        {
            // Only the last range is stretched to reach an overshooting value; in the example
            // above its arc ends at 120.
            var valueEnd = item.EndValue < CurrentValue && item == Items.Last() ? CurrentValue : item.EndValue;

            // Skips ranges whose end lies below their start, such as the background arc when
            // CurrentValue exceeds Maximum.
            if (valueEnd < item.StartValue) continue;

            var tempPie = new Arc
            {
                ArcThickness = ArcThickness > 0 ? ArcThickness : (double.IsNaN(Width) ? ActualWidth : Width) / 10,
                StartAngle = FindPoint(item.StartValue),
                EndAngle = FindPoint(valueEnd),

                Fill = new BrushConverter().ConvertFromString(item.ItemColor) as SolidColorBrush,
                Stretch = System.Windows.Media.Stretch.None,
                Stroke = System.Windows.Media.Brushes.White,
                StrokeThickness = ArcBorder
            };

            // Places range arcs above mainPie and insidePie (layer 1) and below the needle and
            // value text (layer 3).
            Panel.SetZIndex(tempPie, 2);

            // _transform_Changed finds the arcs it moves by these names.
            if (!string.IsNullOrEmpty(item.Name))
                tempPie.Name = item.Name;

            // A whole-gauge tooltip from ToolTipText replaces these per-range tooltips.
            if (string.IsNullOrEmpty(ToolTipText))
            {
                tempPie.ToolTip = string.Format(Properties.Resources.ValueFromTo,
                    Math.Round(item.StartValue, 2), Math.Round(item.EndValue, 2));

                if (!string.IsNullOrEmpty(item.ItemWarning))
                    tempPie.ToolTip = $"{tempPie.ToolTip}- {item.ItemWarning}";
            }

            // Pulls the inner arc 2.5 units inside the ring; every pass writes the same value when
            // all arcs share one thickness.
            insidePie.Margin = new Thickness(tempPie.ArcThickness + 2.5);
            mainGrid.Children.Add(tempPie);
        }

        // Init Indicator
        InitIndicator();
    }

    /// <summary>
    /// Builds a filled arc from 0 to CurrentValue coloured with Foreground, and an empty arc from
    /// CurrentValue to Maximum coloured with Background.
    /// </summary>
    private void InitItemsNull()
    {
        if (Items == null)
        {
            _internallySetSource = true;

            Items =
            [
                new GaugeObject
                {
                    Name = "foregroundArc",
                    StartValue = 0,
                    EndValue = CurrentValue,
                    ItemColor = Foreground.ToString(),
                    ItemWarning = string.Empty
                },
                new GaugeObject
                {
                    Name = "backgroundArc",
                    StartValue = CurrentValue,
                    EndValue = Maximum,
                    ItemColor = (Background ?? Brushes.Transparent).ToString(),
                    ItemWarning = string.Empty
                }
            ];

            // Cleared only after the assignment, because the property callback runs synchronously
            // inside the setter.
            _internallySetSource = false;
        }
    }

    private void ClearMainGrid()
    {
        // Clear MainGrid
        for (var i = mainGrid.Children.Count - 1; i >= 0; i--)
        {
            // Walks backwards so that removing a child does not shift the indices still to be
            // visited.
            if (mainGrid.Children[i] is Arc && ((FrameworkElement)mainGrid.Children[i]).Name != "mainPie" && ((FrameworkElement)mainGrid.Children[i]).Name != "insidePie")
                mainGrid.Children.RemoveAt(i);
        }
    }

    private void InitIndicator()
    {
        // A stored value of 0 or less, as on the first call, starts the needle at StartAngle.
        // Otherwise the previous value is mapped through the new _unit, so a rescale can move the
        // starting point.
        _rotationAnim.From = _animValueBackup > 0 ? FindPoint(_animValueBackup) : StartAngle;
        // Non-finite values leave the needle at StartAngle.
        _rotationAnim.To = double.IsNaN(CurrentValue) || double.IsInfinity(CurrentValue) ? StartAngle : FindPoint(CurrentValue);
        _rotationAnim.Duration = TimeSpan.FromSeconds(2);

        // In NoScale mode the two built arcs track the needle until the animation completes.
        if (NoScale)
        {
            _rotationAnim.Completed -= _rotationAnim_Completed;
            _transform.Changed -= _transform_Changed;
            _rotationAnim.Completed += _rotationAnim_Completed;
            _transform.Changed += _transform_Changed;
        }
        _transform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, _rotationAnim);
        _animValueBackup = CurrentValue;

        // param
        var ftItem = Items.FirstOrDefault(i => CurrentValue >= i.StartValue && CurrentValue <= i.EndValue);
        // Values outside all ranges take the colour of the nearest end range.
        if (ftItem == null && CurrentValue > MaxItem)
            ftItem = Items.Last();
        if (ftItem == null && CurrentValue < MinItem)
            ftItem = Items.FirstOrDefault();

        // color
        if (ftItem == null)
            TextColor = FindResource("grayColor") as Brush;
        else
            TextColor = ftItem.ItemWarningForeground == null ? (FindResource("grayColor") as Brush) : (SolidColorBrush)new BrushConverter().ConvertFromString(ftItem.ItemWarningForeground);
    }
    /// <summary>
    /// Runs on every angle change during the animation. It moves the end of foregroundArc and the
    /// start of backgroundArc to the needle angle, so the filled part grows with the needle.
    /// </summary>
    private void _transform_Changed(object sender, System.EventArgs e)
    {
        Dispatcher.BeginInvoke(new Action(() =>
        {
            try
            {
                var foregroundArc = ChildrenTree.FindVisualChildren<Arc>(mainGrid).FirstOrDefault(i => i.Name == "foregroundArc");
                var backgroundArc = ChildrenTree.FindVisualChildren<Arc>(mainGrid).FirstOrDefault(i => i.Name == "backgroundArc");

                if (foregroundArc != null)
                    foregroundArc.EndAngle = _transform.Angle;
                if (backgroundArc != null)
                    backgroundArc.StartAngle = _transform.Angle;
            }
            catch (Exception)
            {
                // On any error both handlers are detached, so the arcs stop following while the
                // needle animation continues.
                _rotationAnim.Completed -= _rotationAnim_Completed;
                _transform.Changed -= _transform_Changed;
            }
        }), Array.Empty<object>());
    }
    private void _rotationAnim_Completed(object sender, System.EventArgs e)
    {
        // Detaching here stops the arcs from tracking once the needle rests and lets the next
        // InitIndicator subscribe afresh.
        _rotationAnim.Completed -= _rotationAnim_Completed;
        _transform.Changed -= _transform_Changed;
    }

    private double FindPoint(double value)
    {
        // The lowest range start maps straight to StartAngle.
        if (value == Items.Min(i => i.StartValue))
            return StartAngle;

        // When the start angle is the larger one, the sweep wraps past 360: 230 and 130 give |360
        // - 100| = 260.
        var diff = StartAngle > EndAngle ? Math.Abs(360 - (StartAngle - EndAngle)) : EndAngle - StartAngle;
        var parDeg = diff / _unit;
        // Linear mapping. With ranges 0 to 100, parDeg is 2.6, so 50 gives 230 + 130 = 360 and 100
        // gives 490, which points the same way as 130.
        return StartAngle + (value - MinItem) * parDeg;
    }

    private void SetToolTip()
    {
        // Empty text leaves any earlier grid tooltip in place.
        if (!string.IsNullOrEmpty(ToolTipText))
            mainGrid.ToolTip = ToolTipText;
    }

    private void ShowValueTextChanged()
    {
        valueSp.Visibility = ShowValueText ? Visibility.Visible : Visibility.Collapsed;
    }

    private void ShowValueArrowChanged()
    {
        indicator.Visibility = ShowValueArrow ? Visibility.Visible : Visibility.Collapsed;
    }
}

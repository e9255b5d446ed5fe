/*
 * Draws a dial from a list of value bands. Each change to Items or CurrentValue runs CreateChart,
 * which removes the old band arcs and builds one Arc per band above the markup's background arc
 * mainPie. InitIndicator then animates the pointer from the last value's angle to the new one and
 * shows the warning of the band that holds the value. FindPoint maps values to angles using the
 * span CreateChart stores in _unit, so it must run after that span is set. With NoScale and no
 * Items, two generated arcs act as the bands and follow the moving pointer.
 */
using Autodesk.Revit.UI.Selection;
using DorneVex;
using DorneVex.UserControls.Helpers;
using DorneVex_22;
using ZenmeTec.Model;
using ZenmeTec.View.Controls.ControlModels;
using LiteDB;
using Microsoft.Expression.Shapes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZenmeTec.View.Controls
{
    /// <summary>
    /// Interaction logic for GuageUC.xaml
    /// </summary>
    public partial class GuageUC : UserControl, INotifyPropertyChanged
    {

        #region DependencyProperties

        /// <summary>
        /// Fills the pointer and the value and unit text through the markup bindings.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Brush), typeof(GuageUC), new PropertyMetadata(Brushes.Gray));
        public Brush TextColor
        {
            get
            {
                return (Brush)GetValue(TextColorProperty);
            }
            set
            {
                SetValue(TextColorProperty, value);
            }
        }
        /// <summary>
        /// Hides the inherited Background so the gauge's own property fills mainPie; while Items is
        /// null, its string form also becomes the colour of the generated background band.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(GuageUC));
        public new Brush Background
        {
            get
            {
                return (Brush)GetValue(BackgroundProperty);
            }
            set
            {
                SetValue(BackgroundProperty, value);
            }
        }
        /// <summary>
        /// When true, CreateChart accepts a null Items list and fills it with a foreground and a
        /// background band, and the pointer animation then drags the edge between those two arcs
        /// along with it.
        /// </summary>
        public static readonly DependencyProperty NoScaleProperty = DependencyProperty.Register("NoScale", typeof(bool), typeof(GuageUC), new PropertyMetadata(false));
        public bool NoScale
        {
            get
            {
                return (bool)GetValue(NoScaleProperty);
            }
            set
            {
                SetValue(NoScaleProperty, value);
            }
        }
        /// <summary>
        /// Registered as object but read back as a list of Guage; each new assignment rebuilds the
        /// chart, while editing the existing list in place does not, because the callback fires
        /// only when the property value changes.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(object), typeof(GuageUC), new PropertyMetadata(null, ItemsLoadedCallback));
        public new List<Guage> Items
        {
            get
            {
                return (List<Guage>)GetValue(ItemsProperty);
            }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        static void ItemsLoadedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuageUC c = (GuageUC)d;
            c.CreateChart();
        }
        /// <summary>
        /// Every change rebuilds all band arcs and restarts the pointer animation from the previous
        /// value's angle.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register("CurrentValue", typeof(double), typeof(GuageUC), new PropertyMetadata(0.0, ValueLoadedCallback));
        public double CurrentValue
        {
            get
            {
                return (double)GetValue(CurrentValueProperty);
            }
            set
            {
                SetValue(CurrentValueProperty, value);
            }
        }
        static void ValueLoadedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuageUC c = (GuageUC)d;
            c.CreateChart();
        }
        /// <summary>
        /// A value of zero or below, such as the default -1, makes SizeChanged size the value text
        /// to a fifth of the width.
        /// </summary>
        public static readonly DependencyProperty ValueTextSizeProperty = DependencyProperty.Register("ValueTextSize", typeof(int), typeof(GuageUC), new PropertyMetadata(-1));
        public int ValueTextSize
        {
            get
            {
                return (int)GetValue(ValueTextSizeProperty);
            }
            set
            {
                SetValue(ValueTextSizeProperty, value);
            }
        }
        public static readonly DependencyProperty UnitTextSizeProperty = DependencyProperty.Register("UnitTextSize", typeof(int), typeof(GuageUC), new PropertyMetadata(10));
        public int UnitTextSize
        {
            get
            {
                return (int)GetValue(UnitTextSizeProperty);
            }
            set
            {
                SetValue(UnitTextSizeProperty, value);
            }
        }
        /// <summary>
        /// Degrees where the scale begins and ends; both also bind to mainPie, and FindPoint turns
        /// values into angles between them. With StartAngle above EndAngle the sweep wraps past
        /// 360, so 240 to 120 sweeps 240 degrees.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(int), typeof(GuageUC), new PropertyMetadata(0));
        public int StartAngle
        {
            get
            {
                return (int)GetValue(StartAngleProperty);
            }
            set
            {
                SetValue(StartAngleProperty, value);
            }
        }
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(int), typeof(GuageUC), new PropertyMetadata(360));
        public int EndAngle
        {
            get
            {
                return (int)GetValue(EndAngleProperty);
            }
            set
            {
                SetValue(EndAngleProperty, value);
            }
        }
        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(GuageUC), new PropertyMetadata(string.Empty));
        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }
            set
            {
                SetValue(UnitProperty, value);
            }
        }
        /// <summary>
        /// When non-empty it becomes the tooltip of the whole grid and CreateChart adds no per-band
        /// tooltips; clearing it later leaves a grid tooltip that was already set.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(GuageUC), new PropertyMetadata(string.Empty, ToolTipChangedCallback));
        public string ToolTipText
        {
            get
            {
                return (string)GetValue(ToolTipTextProperty);
            }
            set
            {
                SetValue(ToolTipTextProperty, value);
            }
        }

        static void ToolTipChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuageUC c = (GuageUC)d;
            c.SetToolTip();
        }
        /// <summary>
        /// Read only by InitItemsNull, as the end of the generated background band, so it matters
        /// only while Items is null.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(GuageUC), new PropertyMetadata(0d));
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }
            set
            {
                SetValue(MaximumProperty, value);
            }
        }
        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(GuageUC));
        public Thickness ContentMargin
        {
            get
            {
                return (Thickness)GetValue(ContentMarginProperty);
            }
            set
            {
                SetValue(ContentMarginProperty, value);
            }
        }
        public static readonly DependencyProperty ShowValueTextProperty = DependencyProperty.Register("ShowValueText", typeof(bool), typeof(GuageUC), new PropertyMetadata(true, ShowValueTextChangedCallback));

        public bool ShowValueText
        {
            get
            {
                return (bool)GetValue(ShowValueTextProperty);
            }
            set
            {
                SetValue(ShowValueTextProperty, value);
            }
        }

        static void ShowValueTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuageUC c = (GuageUC)d;
            c.ShowValueTextChanged();
        }
        public static readonly DependencyProperty ShowValueArrowProperty = DependencyProperty.Register("ShowValueArrow", typeof(bool), typeof(GuageUC), new PropertyMetadata(true, ShowValueArrowChangedCallback));

        public bool ShowValueArrow
        {
            get
            {
                return (bool)GetValue(ShowValueArrowProperty);
            }
            set
            {
                SetValue(ShowValueArrowProperty, value);
            }
        }

        static void ShowValueArrowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GuageUC c = (GuageUC)d;
            c.ShowValueArrowChanged();
        }
        /// <summary>
        /// Zero or less lets SizeChanged use a tenth of the width as mainPie's thickness.
        /// </summary>
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register("ArcThickness", typeof(double), typeof(GuageUC), new PropertyMetadata(0d));
        public double ArcThickness
        {
            get
            {
                return (double)GetValue(ArcThicknessProperty);
            }
            set
            {
                SetValue(ArcThicknessProperty, value);
            }
        }
        /// <summary>
        /// Stroke width of each band arc; its negative is also used as the band margin, which
        /// widens each arc's layout slot by that width on every side.
        /// </summary>
        public static readonly DependencyProperty ArcBorderProperty = DependencyProperty.Register("ArcBorder", typeof(double), typeof(GuageUC), new PropertyMetadata(1d));

        public double ArcBorder
        {
            get
            {
                return (double)GetValue(ArcBorderProperty);
            }
            set
            {
                SetValue(ArcBorderProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Set while InitItemsNull assigns Items, so the change callback that assignment triggers
        /// returns from CreateChart at once instead of rebuilding re-entrantly.
        /// </summary>
        bool _internallySetSource;
        /// <summary>
        /// Reused for every value change; _transform is the pointer's RotateTransform, and
        /// _animValueBackup keeps the last shown value so the next animation starts from it.
        /// </summary>
        DoubleAnimation _rotationAnim;
        RotateTransform _transform;
        /// <summary>
        /// Length of the value range mapped onto the sweep, set by CreateChart before any FindPoint
        /// call.
        /// </summary>
        double _unit;
        double _animValueBackup;

        /// <summary>
        /// Both throw on an empty Items list, so Items must hold at least one band whenever these
        /// or FindPoint run.
        /// </summary>
        private double MaxItem => Items.Max(i => i.EndValue);
        private double MinItem => Items.Min(i => i.StartValue);
        public event PropertyChangedEventHandler PropertyChanged;

        public GuageUC()
        {
            InitializeComponent();
            // An ease-out power of 7 moves the pointer fast at first, then lets it settle slowly
            // over the two seconds set in InitIndicator.
            PowerEase pe = new PowerEase();
            pe.EasingMode = EasingMode.EaseOut;
            pe.Power = 7;
            _rotationAnim = new DoubleAnimation() { EasingFunction = pe };
            // This is the indicatorRotation transform declared in the markup, so animating its
            // angle turns the pointer.
            _transform = (RotateTransform)indicator.RenderTransform;
            this.SizeChanged += PieChart_SizeChanged;
        }

        /// <summary>
        /// Sizes everything from the width. For a 300-wide control the margin is 20, the pivot X is
        /// 130, and the triangle points are (130,0), (145,30) and (115,30), an arrowhead at the top
        /// of the polygon's area.
        /// </summary>
        private void PieChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Thickness thickness = new Thickness(this.ActualWidth / 15);
            indicator.Margin = thickness;
            // The pivot is the control's centre, given in the polygon's coordinates, which start
            // inside the margin.
            indicatorRotation.CenterX = this.ActualWidth / 2 - thickness.Left;
            indicatorRotation.CenterY = this.ActualHeight / 2 - thickness.Top;
            indicator.Points = new PointCollection()
            {
                new Point((this.ActualWidth - (thickness.Left + thickness.Right)) / 2, 0),
                new Point((this.ActualWidth - (thickness.Left + thickness.Right)) / 2 + this.ActualWidth / 20, this.ActualWidth / 10),
                new Point((this.ActualWidth - (thickness.Left + thickness.Right)) / 2 - this.ActualWidth / 20, this.ActualWidth / 10)
            };
            // Band arcs copy this thickness when CreateChart builds them, so after a resize they
            // keep the old value until the chart is rebuilt.
            mainPie.ArcThickness = ArcThickness > 0 ? ArcThickness : this.ActualWidth / 10;
            if (ValueTextSize <= 0)
                valueTB.FontSize = this.ActualWidth / 5;
        }

        private void CreateChart()
        {
            // Returns when Items is null without NoScale, or while InitItemsNull is setting Items;
            // && binds before ||, so _internallySetSource alone is enough to return.
            if (Items == null && !NoScale || _internallySetSource) return;
            // Old bands must go before new ones are added, otherwise each value change would stack
            // another full set of arcs.
            ClearMainGrid();
            InitItemsNull();
            // The span grows to reach an overflowing value. Bands 0..50 and 50..100 give 100 for a
            // value of 80 but 120 for a value of 120, so the pointer never passes EndAngle.
            _unit = CurrentValue > MaxItem ? CurrentValue - MinItem : MaxItem - MinItem;
            foreach (Guage item in Items)
            {
                // Only the last band stretches to an overflowing value: with a value of 120 and a
                // last band of 50..100, that band is drawn from 50 to 120.
                double itemEndValue = item.EndValue < CurrentValue && item == Items.Last() ? CurrentValue : item.EndValue;

                // Fill is parsed from the band's colour string with BrushConverter.
                var arc = new Arc()
                {
                    ArcThickness = mainPie.ArcThickness,
                    Margin = new Thickness(-ArcBorder),
                    StartAngle = FindPoint(item.StartValue),
                    EndAngle = FindPoint(itemEndValue),
                    Fill = (new BrushConverter().ConvertFromString(item.ItemColor) as SolidColorBrush),
                    Stretch = Stretch.None,
                    Stroke = Brushes.Gray,
                    StrokeThickness = ArcBorder
                };
                // The names matter for the generated foregroundArc and backgroundArc, which
                // _transform_Changed finds by name.
                if (!String.IsNullOrEmpty(item.Name))
                    arc.Name = item.Name;
                if (String.IsNullOrEmpty(ToolTipText))
                {
                    // Shows the band's own bounds, not the stretched end, rounded to two places,
                    // so 12.3456 shows as 12.35; the warning is appended when present.
                    arc.ToolTip = $"Value from {Math.Round(item.StartValue, 2)} to {Math.Round(item.EndValue, 2)}";
                    if (!String.IsNullOrEmpty(item.ItemWarning))
                        arc.ToolTip += $"- {item.ItemWarning}";
                }

                this.mainGrid.Children.Add(arc);
            }
            // Runs after the bands exist, so the pointer and warning use the new Items and _unit.
            InitIndicator();
        }

        private void InitItemsNull()
        {
            // Only reached with NoScale on. The foreground band starts empty at 0..0, the
            // background band covers 0..Maximum, and their colours are the string forms of
            // Foreground and Background at this moment.
            if (Items == null)
            {
                _internallySetSource = true;
                Items = new List<Guage>()
                {
                    new Guage(){ Name = "foregroundArc", StartValue = 0, EndValue = 0, ItemColor = this.Foreground.ToString(), ItemWarning = string.Empty },
                    new Guage(){ Name = "backgroundArc", StartValue = 0, EndValue = Maximum, ItemColor = (this.Background ?? Brushes.Transparent).ToString(), ItemWarning = string.Empty }
                };
                _internallySetSource = false;
            }
        }

        private void ClearMainGrid()
        {
            // Walks backwards so RemoveAt does not shift children not yet visited; only exact Arc
            // instances other than mainPie are removed, which leaves the pointer and text panel in
            // place.
            for (int i = mainGrid.Children.Count - 1; i >= 0; i--)
            {
                if (mainGrid.Children[i].GetType() == typeof(Arc) && mainGrid.Children[i] as FrameworkElement != null && (mainGrid.Children[i] as FrameworkElement).Name != "mainPie")
                {
                    mainGrid.Children.RemoveAt(i);
                }
            }
        }

        private void InitIndicator()
        {
            // A previous value of zero or below starts from StartAngle; otherwise the pointer
            // starts where the last value left it.
            _rotationAnim.From = _animValueBackup > 0 ? FindPoint(_animValueBackup) : StartAngle;
            // A NaN or infinite value parks the pointer at StartAngle instead of being mapped to
            // an angle.
            _rotationAnim.To = double.IsNaN(CurrentValue) || double.IsInfinity(CurrentValue) ? StartAngle : FindPoint(CurrentValue);
            _rotationAnim.Duration = TimeSpan.FromSeconds(2);
            // With NoScale the fill follows the pointer frame by frame, and both handlers remove
            // themselves when the animation completes.
            if (NoScale)
            {
                _rotationAnim.Completed -= _rotationAnim_Completed;
                _transform.Changed -= _transform_Changed;
                _rotationAnim.Completed += _rotationAnim_Completed;
                _transform.Changed += _transform_Changed;
            }
            _transform.BeginAnimation(RotateTransform.AngleProperty, _rotationAnim);
            _animValueBackup = CurrentValue;
            // Bounds are inclusive, so a value on a shared boundary such as 50 takes the first
            // listed band that holds it. A value above every band takes the last band, and one
            // below all bands or in a gap leaves the warning unchanged.
            var item = Items.FirstOrDefault(i => CurrentValue >= i.StartValue && CurrentValue <= i.EndValue);
            if (item == null && CurrentValue > MaxItem)
                item = Items.Last();
            if (item != null)
            {
                // A band with no warning colour of its own keeps whatever colour an earlier band
                // set.
                if (!string.IsNullOrEmpty(item.ItemWarningForeground))
                    warningTB.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFromString(item.ItemWarningForeground));
                warningTB.Visibility = string.IsNullOrEmpty(item.ItemWarning) ? Visibility.Collapsed : Visibility.Visible;
                warningTB.Text = item.ItemWarning;
            }
        }

        private void _transform_Changed(object sender, EventArgs e)
        {
            // Queued on the dispatcher, so the arcs are updated after the transform change has
            // been handled rather than inside it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // These arcs exist only under these names. If either is missing, the null
                    // access throws and the catch detaches both handlers, which ends the tracking
                    // for the current animation.
                    var foregroundArc = mainGrid.FindVisualChildren<Arc>()
                    .FirstOrDefault(i => i.Name == "foregroundArc");
                    var backgroundArc = mainGrid.FindVisualChildren<Arc>()
                    .FirstOrDefault(i => i.Name == "backgroundArc");
                    // Moving the shared edge to the pointer's angle grows the foreground band and
                    // shrinks the background band together.
                    foregroundArc.EndAngle = _transform.Angle;
                    backgroundArc.StartAngle = _transform.Angle;
                }
                catch (Exception)
                {
                    _rotationAnim.Completed -= _rotationAnim_Completed;
                    _transform.Changed -= _transform_Changed;
                }
            }));
        }

        private void _rotationAnim_Completed(object sender, EventArgs e)
        {
            // Detaches both handlers so later changes to the transform no longer move the arcs.
            _rotationAnim.Completed -= _rotationAnim_Completed;
            _transform.Changed -= _transform_Changed;
        }

        /// <summary>
        /// Maps a value linearly from MinItem onto the sweep. With StartAngle -135, EndAngle 135
        /// and _unit 100 from bands 0..100, each unit is 2.7 degrees, so 50 gives -135 + 135 = 0.
        /// The lowest start value returns StartAngle directly, and so does zero when MinItem is
        /// above zero.
        /// </summary>
        private double FindPoint(double value)
        {
            if (value == Items.Min(i => i.StartValue) || (value == 0 && MinItem > 0))
                return StartAngle;
            double unit = ((StartAngle > EndAngle ? Math.Abs(360 - (StartAngle - EndAngle)) : EndAngle - StartAngle) / _unit);
            return StartAngle + (value - MinItem) * unit;
        }

        private void SetToolTip()
        {
            if (!String.IsNullOrEmpty(ToolTipText))
                this.mainGrid.ToolTip = ToolTipText;
        }

        private void ShowValueTextChanged()
        {
            // Collapsing hides the value, unit and warning text together, since they share this
            // panel.
            this.valueSP.Visibility = ShowValueText ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowValueArrowChanged()
        {
            // Only hides the pointer; its rotation is still animated on each value change.
            this.indicator.Visibility = ShowValueArrow ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnPropertyChanged(string propName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}

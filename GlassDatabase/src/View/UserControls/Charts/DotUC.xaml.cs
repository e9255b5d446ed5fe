/*
 * Draws one round chart marker whose selection flips when the left button is released over its
 * ellipse or rectangle. A flip plays a scale animation, swaps the fill and then raises
 * OnSelectedioChanged. Each property setter raises PropertyChanged, and the control is its own
 * DataContext. Set must come after Size and the brushes are assigned: it sizes the grid, places
 * the control on a canvas and applies the first fill. Marked freezes selection, and a marked dot
 * with RandomBackground gets a random colour once it is loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GlassDatabase.tools.objects;

namespace GlassDatabase.View.UserControls.Charts
{
    /// <summary>
    /// Interaction logic for DotUC.xaml
    /// </summary>
    public partial class DotUC : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The plain pair moves the grid's scale between 1 and 1.5 on selection. The Init pair is
        /// built while IsSelected is still false, so it moves between 0.7 and 1.
        /// </summary>
        private DoubleAnimation _scaleDown, _scaleUp, _scaleDownInit, _scaleUpInit;

        /// <summary>
        /// Created in the constructor; both the IsSelected and IsInInitialRange setters animate it.
        /// </summary>
        private ScaleTransform _scaleTransform = null;

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _marked = false;
        public bool Marked
        {
            get => _marked;
            set
            {
                _marked = value;
                OnPropertyChanged("Marked");
            }
        }

        private Brush _background = null;
        public Brush Background
        {
            get => _background;
            set
            {
                _background = value;
                OnPropertyChanged("Background");
            }
        }
        private Brush _selectedBackground = null;
        public Brush SelectedBackground
        {
            get => _selectedBackground;
            set
            {
                _selectedBackground = value;
                OnPropertyChanged("SelectedBackground");
            }
        }

        private double _borderThickness = 0;
        public double BorderThickness
        {
            get => _borderThickness;
            set
            {
                _borderThickness = value;
                OnPropertyChanged("BorderThickness");
                // This setter pushes its value straight to the ellipse stroke, so the
                // constructor's assignment of 0 takes effect at once.
                ellipse.StrokeThickness = value;
            }
        }

        private Brush _borderBrush = null;
        public Brush BorderBrush
        {
            get => _borderBrush;
            set
            {
                _borderBrush = value;
                OnPropertyChanged("BorderBrush");
            }
        }

        // Event handler
        public delegate void SelectionChanged(DotUC parent, bool isSelected);
        /// <summary>
        /// Raised only by the click handler, not when IsSelected is set from code.
        /// </summary>
        public event SelectionChanged OnSelectedioChanged;

        private bool m_IsSelected = false;
        public bool IsSelected //Public property through which this user control is controlled
        {
            get { return m_IsSelected; }
            set
            {
                // A repeated value is ignored so a running animation isn't restarted. A marked dot
                // keeps its state, but the click handler still raises the event with the unchanged
                // value.
                if (m_IsSelected == value || Marked) return;

                m_IsSelected = value; //sets to true or false
                OnPropertyChanged("IsSelected");

                // Both axes share one animation so the dot grows evenly about its centre. For
                // example, selecting runs the scale from 1 to 1.5 over 100 ms.
                _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, value ? _scaleUp : _scaleDown);
                _scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, value ? _scaleUp : _scaleDown);

                // With RandomBackground, the fill set on load is kept instead of being replaced by
                // the preset brushes.
                if (!RandomBackground)
                    ellipse.Fill = value ? SelectedBackground : Background;
            }
        }



        private DotChartObject _item = null;
        public DotChartObject Item
        {
            get => _item;
            set
            {
                _item = value;
                OnPropertyChanged("Item");
            }
        }

        private bool _randomBackground = false;
        public bool RandomBackground
        {
            get => _randomBackground;
            set
            {
                _randomBackground = value;
                OnPropertyChanged("RandomBackground");
            }
        }
        private double _size = 0;
        public double Size
        {
            get => _size;
            set
            {
                _size = value;
                OnPropertyChanged("Size");
            }
        }

        #region Diagram

        private double _top = 0;
        public double Top
        {
            get => _top;
            set
            {
                _top = value;
                OnPropertyChanged("Top");
            }
        }

        private double _left = 0;
        public double Left
        {
            get => _left;
            set
            {
                _left = value;
                OnPropertyChanged("Left");
            }
        }
        #endregion

        #region diagram
        private bool _isInInitialRange = false;
        public bool IsInInitialRange
        {
            get => _isInInitialRange;
            set
            {
                // Same-value guard as in IsSelected. Entering the range scales from 0.7 to 1, and
                // leaving it scales from 1 to 0.7.
                if (_isInInitialRange == value) return;
                _isInInitialRange = value;
                OnPropertyChanged("IsInInitialRange");

                _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, value ? _scaleUpInit : _scaleDownInit);
                _scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, value ? _scaleUpInit : _scaleDownInit);
            }
        }

        #endregion
        public DotUC()
        {
            InitializeComponent();

            BorderBrush = System.Windows.Media.Brushes.Transparent;
            BorderThickness = 0;

            DataContext = this;
            Loaded += Dot_Loaded;

            // This ease is given only to DoubleAnimation children of the animSB storyboard; the
            // scale animations above don't use it.
            PowerEase ease = new PowerEase { EasingMode = EasingMode.EaseInOut, Power = 7 };

            _scaleUp = new DoubleAnimation { From = 1, To = 1.5, Duration = TimeSpan.FromMilliseconds(100) };
            _scaleDown = new DoubleAnimation { From = 1.5, To = 1, Duration = TimeSpan.FromMilliseconds(100) };
            _scaleUpInit = new DoubleAnimation { From = IsSelected ? 1 : .7, To = IsSelected ? 1.5 : 1, Duration = TimeSpan.FromMilliseconds(100) };
            _scaleDownInit = new DoubleAnimation { From = IsSelected ? 1.5 : 1, To = IsSelected ? 1 : .7, Duration = TimeSpan.FromMilliseconds(100) };
            _scaleTransform = new ScaleTransform();
            dot.RenderTransform = _scaleTransform;
            dot.RenderTransformOrigin = new Point(0.5, 0.5);



            posAnim = FindResource("animSB") as Storyboard;
            foreach (var timeline in posAnim.Children)
                if (timeline is DoubleAnimation)
                    (timeline as DoubleAnimation).EasingFunction = ease;

        }

        /// <summary>
        /// Size must already be assigned, because the grid's width and height copy it here.
        /// </summary>
        public void Set(Canvas parent)
        {
            dot.Width = dot.Height = Size;
            parent.Children.Add(this);
            // Centres the control using measured sizes. For example, a 400-high canvas and a
            // 10-high control give a top of 400/2 − 10/2 = 195.
            Canvas.SetTop(this, parent.ActualHeight / 2 - ActualHeight / 2);
            Canvas.SetLeft(this, parent.ActualWidth / 2 - ActualWidth / 2);

            (FindResource("animSB") as Storyboard).Begin();

            // Gives the first fill to match the current selection state.
            if (!RandomBackground)
                ellipse.Fill = IsSelected ? SelectedBackground : Background;
        }

        private void Dot_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a dot that is both marked and set for random colours is recoloured, and this
            // happens on each Loaded event.
            if (!RandomBackground || !Marked) return;

            Random rnd = _random;
            // Each channel comes from Next(255), so it falls between 0 and 254.
            ellipse.Fill = new SolidColorBrush(Color.FromRgb((byte)rnd.Next(255), (byte)rnd.Next(255), (byte)rnd.Next(255)));
        }

        private void OnPropertyChanged(string propName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        private Storyboard posAnim;

        private static readonly Random _random = new Random();

        /// <summary>
        /// Both shapes route here. Toggling through IsSelected applies the Marked guard, the
        /// animation and the fill, and the event then reports the resulting state.
        /// </summary>
        private void dot_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsSelected = !IsSelected;
            OnSelectedioChanged?.Invoke(this,IsSelected);
        }
    }
}

/*
 * Sizes the progress view and tells its view model when the requested height has taken effect.
 * LoadItems stores the height, attaches a one-shot SizeChanged handler and then sets Height, so
 * the handler catches the resize that follows and runs the view model's Loaded callback only if
 * ActualHeight then matches.
 */
using ElroRia.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace ElroRia.View.UserControls
{
    /// <summary>
    /// Interaction logic for CalculationProgressUC.xaml
    /// </summary>
    public partial class CalculationProgressUC : UserControl
    {
        #region Private Variables

        /// <summary>
        /// Height last passed to LoadItems; 0 until LoadItems runs.
        /// </summary>
        private double _height;

        #endregion

        #region Public Variables

        private CalculationProgressVM MyDataContext => DataContext as CalculationProgressVM;

        #endregion

        #region Constructor

        public CalculationProgressUC()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void CalculationProgressUC_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Loaded event is thrown by window resizing interaction
            // We can't detect if the load event is the result of an initial load or a window resize
            // If the Height of the control changes we're resizing the window, so ignore child controls resizing
            SizeChanged -= CalculationProgressUC_SizeChanged;
            // On a mismatch, such as a change caused by a child control rather than the requested
            // height, the callback is skipped, and since the handler is already detached it runs
            // again only after another LoadItems call.
            if (ActualHeight == _height && MyDataContext != null)
            {
                MyDataContext.Loaded?.Invoke();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves current height and applies it to the control. 
        /// </summary>
        /// <param name="height"></param>
        public void LoadItems(double height)
        {
            _height = height;
            SizeChanged -= CalculationProgressUC_SizeChanged;
            if (ActualHeight == _height)
            {
                // No resize will follow, so the callback is queued as the resize would be, after
                // the caller has set it
                Height = _height;
                Dispatcher.BeginInvoke(() => MyDataContext?.Loaded?.Invoke());
                return;
            }
            SizeChanged += CalculationProgressUC_SizeChanged;
            Height = _height;
        }

        #endregion
    }
}

/*
 * Shows a wizard's steps in a multi-select list beside a thin bar whose height is animated to the
 * share of selected steps. On load it selects the steps marked done and runs the animation. Each
 * click on a step reruns the animation and stores the clicked item. When the animation completes,
 * SelectedWizardItemChanged reports that item. One shared animation is used, and its Completed
 * handler is attached on Loaded and removed on Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DorneVex.UserControls.Helpers;
using ElroRia.Utils.Objects;

namespace ElroRia.View.UserControls.DiagnosticWizard {
    /// <summary>
    /// Interaction logic for WizardItemUC.xaml
    /// </summary>
    public partial class WizardItemUC : UserControl {
        private WizardItemObject _currentWizardItemObject;

        /// <summary>
        /// One instance serves every run; RunAnimation rewrites From and To each time.
        /// </summary>
        private readonly DoubleAnimation _heightAnimation = new DoubleAnimation {
            Duration          = TimeSpan.FromMilliseconds(200),
            EasingFunction    = new PowerEase { EasingMode = EasingMode.EaseOut, Power = 7 },
        };

        public int TotalNumberOfElements {
            get { return (int)GetValue(TotalNumberOfElementsProperty); }
            set { SetValue(TotalNumberOfElementsProperty, value); }
        }

        public static readonly DependencyProperty TotalNumberOfElementsProperty
            = DependencyProperty.Register("TotalNumberOfElements", typeof(int), typeof(WizardItemUC));

		public delegate void SelectedWizardItemChangedDelegate(WizardItemObject wizardItem);
		public event SelectedWizardItemChangedDelegate SelectedWizardItemChanged;
		
		private WizardObject MyDataContext => DataContext as WizardObject;

		public WizardItemUC() {
			InitializeComponent();
			Loaded += WizardItemUC_Loaded;
            Unloaded += WizardItemUC_Unloaded;
		}

        private void WizardItemUC_Unloaded(object sender, RoutedEventArgs e) {
            _heightAnimation.Completed -= _heightAnimation_Completed;
            _currentWizardItemObject = null;
        }

        private void WizardItemUC_Loaded(object sender, RoutedEventArgs e) {
            _heightAnimation.Completed += _heightAnimation_Completed;

            // Items whose DataContext is not a WizardItemObject compare as null, not true, so they
            // are skipped.
            List<ListBoxItem> allSelectedListBoxItems = itemsList.FindVisualChildren<ListBoxItem>()
                                                                 .Where(i => (i.DataContext as WizardItemObject)?.Done == true)
                                                                 .ToList();
            if (allSelectedListBoxItems.Any()) {
                allSelectedListBoxItems.ToList()
                                       .ForEach(i => i.IsSelected = true);
            }

            RunAnimation();
        }

		/// <summary>
		/// The reported item may be null when the clicked element's DataContext is not a
		/// WizardItemObject.
		/// </summary>
		private void _heightAnimation_Completed(object sender, EventArgs e) => SelectedWizardItemChanged?.Invoke(_currentWizardItemObject);

		private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			RunAnimation();
			// The item is stored after the animation starts, but Completed fires only when the
			// animation ends, so the handler sees this item.
			_currentWizardItemObject = (e.OriginalSource as FrameworkElement)?.DataContext as WizardItemObject;
		}

		private void RunAnimation() {
			// Starting from the current height lets a rerun continue smoothly from a bar that is
			// still moving.
			_heightAnimation.From = progressBorder.ActualHeight;
			// For example, a list 300 high with 6 steps and 2 selected gives 300 / 6 * 2 = 100.
			_heightAnimation.To   = MyDataContext.StepItems.Count == 0
				? 0
				: itemsList.ActualHeight / MyDataContext.StepItems.Count * itemsList.SelectedItems.Count;
			progressBorder.BeginAnimation(HeightProperty, _heightAnimation);
		}
	}
}

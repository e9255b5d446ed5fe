/*
 * Keeps the glazing slider and text box in step with AddGlazingVM. The slider starts at
 * PercentageGlazing and is reset to CurrrentPercentageGlazing when the view model raises
 * OnSelectionChanged or OnCancel. A new percentage goes to the view model on mouse release or when
 * Return is pressed in the text box.
 */
using ElroRia.Model;
using ElroRia.ViewModel;
using ValviTro.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValviTro.View.UserControls
{
	/// <summary>
	/// Interaction logic for AddGlazingUC.xaml
	/// </summary>
	public partial class AddGlazingUC : UserControl
	{
		private AddGlazingVM MyDataContext => (AddGlazingVM)DataContext;
		public AddGlazingUC()
		{
			InitializeComponent();

			DataContextChanged += AddGlazingUC_DataContextChanged;
		}

		private void AddGlazingUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is AddGlazingVM oldVm)
			{
				oldVm.OnSelectionChanged -= OnSurfacesSelectionChanged;
				oldVm.OnCancel -= OnCancel;
			}
			if (MyDataContext == null) return;

			glazingSldr.Value = MyDataContext.PercentageGlazing;
			// These subscriptions are added each time DataContext changes to a view model.
			MyDataContext.OnSelectionChanged += OnSurfacesSelectionChanged;
			MyDataContext.OnCancel += OnCancel;
		}

		private void OnCancel()
		{
			glazingSldr.Value = MyDataContext.CurrrentPercentageGlazing;
		}

		private void OnSurfacesSelectionChanged(List<FPMeshElementModel> surfaces)
		{
			glazingSldr.Value = MyDataContext.CurrrentPercentageGlazing;
		}

		private void glazingSldr_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Writing only on mouse release, and only when the value differs, keeps a drag from
			// setting the percentage at every step.
			if (MyDataContext == null || MyDataContext.PercentageGlazing == glazingSldr.Value) return;
			MyDataContext.PercentageGlazing = glazingSldr.Value;
		}

		private void percGlazingValueTb_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Text equal to the slider's own string form, such as "40" for 40, is skipped, and
				// text that fails to parse is ignored.
				if (glazingSldr.Value.ToString() != percGlazingValueTb.Text)
				{
					var result = double.TryParse(percGlazingValueTb.Text, out var percent);
					if (result)
					{
						glazingSldr.Value = percent;
						MyDataContext.PercentageGlazing = percent;
					}
				}
			}
		}
	}
}

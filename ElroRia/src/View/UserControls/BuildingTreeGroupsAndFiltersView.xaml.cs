/*
 * Pushes the four range text boxes into the filter model when Enter is pressed in any of them.
 * Every such press reads all four boxes and parses each as a double. A value is written to the
 * model only when it parses and differs from the stored one. The surfaces-filtered callback then
 * fires once if at least one value changed.
 */
using System.Windows.Controls;
using System.Windows.Input;
using ElroRia.ViewModel;

namespace ElroRia.View.UserControls
{
    public partial class BuildingTreeGroupsAndFiltersView : UserControl
    {
        /// <summary>
        /// Null when the data context is missing or of another type, in which case the key handler
        /// does nothing.
        /// </summary>
        private BuildingTreeGroupsAndFiltersVM MyDataContext => DataContext as BuildingTreeGroupsAndFiltersVM;
        public BuildingTreeGroupsAndFiltersView()
        {
            InitializeComponent();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (MyDataContext is null
                || e.Key != Key.Enter)
            {
                return;
            }

            // A box counts only if its text parses and differs from the model, so unparseable or
            // unchanged text leaves that bound alone. For example, with the stored upper glazing
            // bound at 40, typing 50 sets it, while retyping 40 does not.
            bool isGlazingFromTextBoxValid = double.TryParse(glazingFromTb.Text,
                                                out double glazingFrom)
                                                && MyDataContext.Model.PercentageGlazingFrom != glazingFrom;
            bool isGlazingToTextBoxValid = double.TryParse(glazingToTb.Text,
                                                out double glazingTo)
                                                && MyDataContext.Model.PercentageGlazingTo != glazingTo;

            bool isAreaGlazingFromTextBoxValid = double.TryParse(areaFromFilterTb.Text,
                                out double areaGlazingFrom)
                                && MyDataContext.Model.AreaFrom != areaGlazingFrom;
            bool isAreaGlazingToTextBoxValid = double.TryParse(areaToFilterTb.Text,
                                                out double areaGlazingTo)
                                                && MyDataContext.Model.AreaTo != areaGlazingTo;

            if (isGlazingFromTextBoxValid)
            {
                MyDataContext.Model.PercentageGlazingFrom = glazingFrom;
            }

            if (isGlazingToTextBoxValid)
            {
                MyDataContext.Model.PercentageGlazingTo = glazingTo;
            }

            if (isAreaGlazingFromTextBoxValid)
            {
                MyDataContext.Model.AreaFrom = areaGlazingFrom;
            }

            if (isAreaGlazingToTextBoxValid)
            {
                MyDataContext.Model.AreaTo = areaGlazingTo;
            }

            // One notification covers all changes from this press, and none is sent when nothing
            // changed, so pressing Enter again without edits does not filter again.
            if (isGlazingFromTextBoxValid
                || isGlazingToTextBoxValid
                || isAreaGlazingFromTextBoxValid
                || isAreaGlazingToTextBoxValid)
            {
                MyDataContext.SurfacesFiltered?.Invoke(MyDataContext.Model);
            }
        }
    }
}

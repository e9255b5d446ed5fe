/*
 * Code-behind for a window that edits surface groups and gets its state from a CustomGroupVM. It
 * passes the items checked in the tree control to the view model's SelectedSurfaces. When the view
 * model raises DataSaved, it shows either a success note or the returned error, then closes. The
 * tree handler is attached on Loaded and detached on Unloaded, so it only runs while the window is
 * shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DorneVex.Base;
using DorneVex.UserControls;
using DorneVex.UserControls.SurfaceTreeUC;
using DorneVex.Utils.Command;
using DorneVex.Utils.Extensions;
using ElroRia.Model;
using ElroRia.ViewModel;
using Binding = System.Windows.Data.Binding;
using ICommand = System.Windows.Input.ICommand;
using Matrix = System.Windows.Media.Matrix;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace ElroRia.View
{
    /// <summary>
    /// Interaction logic for CustomGroupView.xaml
    /// </summary>
    public partial class CustomGroupView : WindowBase
    {
        private CustomGroupVM MyDataContext => (CustomGroupVM)DataContext;
        public CustomGroupView()
        {
            InitializeComponent();

            DataContextChanged += CustomGroupView_DataContextChanged;
            Loaded += CustomGroupView_Loaded;
            Unloaded += CustomGroupView_Unloaded;
        }

        private void CustomGroupView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MyDataContext == null)
                return;
            // A non-null customGroups means the save worked; null means it failed, and
            // errorMessage is shown as a warning. The window closes in both cases.
            MyDataContext.DataSaved += (customGroups, errorMessage) =>
            {
                MessageBox.Show(customGroups != null ? "Data saved successfully" : errorMessage, customGroups != null ? "Info" : "Warning", MessageBoxButton.OK,
                    customGroups != null ? MessageBoxImage.Information : MessageBoxImage.Warning);
                Close();
            };
        }

        private void CustomGroupView_Loaded(object sender, RoutedEventArgs e)
        {
            existingGroupExpander.ItemsCheckChanged += ExistingGroupExpander_ItemsCheckChanged;
            // Reads the view model with no null check, so DataContext must already be a
            // CustomGroupVM when Loaded fires. The width is 300 when only adding a surface to a
            // group and 450 otherwise.
            Width = MyDataContext.AddSurfaceToGroup ? 300 : 450;
            UpdateLayout();
        }

        private void CustomGroupView_Unloaded(object sender, RoutedEventArgs e)
        {
            existingGroupExpander.ItemsCheckChanged -= ExistingGroupExpander_ItemsCheckChanged;
        }

        private void ExistingGroupExpander_ItemsCheckChanged(IEnumerable<object> items)
        {
            if (MyDataContext != null)
                MyDataContext.SelectedSurfaces = items.ToList();
        }

        private void EditGroupName_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the name only when the box is not yet focused, so clicks made while editing
            // keep the typed text.
            if (!groupNameTB.IsFocused)
                groupNameTB.Text = string.Empty;
        }

        /// <summary>
        /// A new command is built on each access. The parameter must be a CustomTextBoxUC. A box
        /// that already has focus keeps its text; any other box is cleared and focused.
        /// </summary>
        public ICommand EditTextCommand => new DelegateCommand(obj =>
        {
            if (obj is not CustomTextBoxUC textBox) return;
            if (textBox.IsFocused) return;
            textBox.Text = string.Empty;
            textBox.Focus();
        });

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

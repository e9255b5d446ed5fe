/*
 * Keeps a two-tab panel in step with its GlassDatabaseVM view model. The view model sends the
 * panel back to the first tab through its DeactivateSurfaceFix event, and each tab change reports
 * the newly shown tab's own view model back to it.
 */
using System.Windows;
using System.Windows.Controls;
using DorneVex.Base;
using DorneVex.UserControls;
using ElroRia.ViewModel;

namespace ElroRia.View.UserControls;

public partial class GlassDatabaseUC
{
    private GlassDatabaseVM? MyDataContext => DataContext as GlassDatabaseVM;

    public GlassDatabaseUC()
    {
        InitializeComponent();

        DataContextChanged += GlassDatabaseUC_DataContextChanged;
    }

    private void GlassDatabaseUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Detach from the previous GlassDatabaseVM, if any, and attach to the new one, if any.
        if (e.OldValue is GlassDatabaseVM oldVm)
            oldVm.DeactivateSurfaceFix -= OnDeactivateSurfaceFix;
        if (e.NewValue is GlassDatabaseVM newVm)
            newVm.DeactivateSurfaceFix += OnDeactivateSurfaceFix;
    }

    private void OnDeactivateSurfaceFix()
    {
        // Index 0 is the glass database tab.
        glassDbTabControl.SelectedIndex = 0;
    }

    private void GlassDbTabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (MyDataContext is not null)
        {
            //Wait for the tab to be displayed
            if (glassDbTabControl.SelectedItem is TabItem { Content: FrameworkElement fe } &&
                fe.DataContext is ViewModelBase vmBase)
            {
                // Only tabs whose content carries a ViewModelBase data context are reported.
                Dispatcher.BeginInvoke(() => MyDataContext.ViewModelActivated(vmBase));

            }
        }
    }
}

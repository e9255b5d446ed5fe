/*
 * Panel that keeps three creation-priority radio buttons in step with the view model's creation
 * model. It also fills a tab control with one item per calculated surface whenever the view model
 * reports that groups were created. Each data-context change subscribes to that event and checks
 * the button that matches the current priority. A flag stays set while it does so, and the Checked
 * handlers that fire as a result skip writing the priority back. Later, when the user checks a
 * button, the matching priority is written into the creation model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AddGlazingUtils = ElsaFen.Utils.AddGlazingUtils;
using ElsaFen.ViewModel;

namespace ElsaFen.View.UserControls;

public partial class AddCurtainWallsUC : UserControl
{
    private bool _initializing;
    private AddCurtainWallsVM MyDataContext => DataContext as AddCurtainWallsVM;
    public AddCurtainWallsUC()
    {
        InitializeComponent();
        DataContextChanged += AddCurtainWallsUC_DataContextChanged;
    }

    private void AddCurtainWallsUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
	    if (e.OldValue is AddCurtainWallsVM oldVm)
	    {
		    oldVm.OnGroupsCreated -= OnGroupsCreated;
	    }
	    if (MyDataContext == null)
	    {
		    return;
	    }
	    MyDataContext.OnGroupsCreated += OnGroupsCreated;
	    _initializing = true;
	    switch (MyDataContext.CreationModel.CreationPriority)
	    {
		    case AddGlazingUtils.CreationPriorityEnum.PercentageOpening:
			    percentageOpeningRb.IsChecked = true;
			    break;
		    case AddGlazingUtils.CreationPriorityEnum.SolarLoad:
			    solarLoadRb.IsChecked = true;
			    break;
		    // The cill and head priorities share the opening-size button, so either one shows that
		    // button as checked.
		    case AddGlazingUtils.CreationPriorityEnum.SpecificOpeningCill :
		    case AddGlazingUtils.CreationPriorityEnum.SpecificOpeningHead:
			    openingSizeRb.IsChecked = true;
			    break;
		    default:
			    break;
	    }

	    _initializing = false;
    }

    private void OnGroupsCreated()
    {
	    if (MyDataContext.CalculatedSurfaces == null) return;
	    var items = MyDataContext.CalculatedSurfaces.Select(i => new AddCurtainWallItemUC { DataContext = i })
		    .ToList();

	    curtainWallGroupsTc.ItemsSource = items;
	    // Selects the first tab, or nothing when the surface list is empty.
	    curtainWallGroupsTc.SelectedItem = curtainWallGroupsTc.ItemsSource.OfType<FrameworkElement>().FirstOrDefault();

    }

    #region RadioButton Methods

	private void PercentageOpeningRb_OnChecked(object sender, RoutedEventArgs e)
	{
		if (_initializing || MyDataContext == null) return;
		MyDataContext.CreationModel.CreationPriority = AddGlazingUtils.CreationPriorityEnum.PercentageOpening;
	}

	private void SolarLoadRb_OnChecked(object sender, RoutedEventArgs e)
	{
		if (_initializing || MyDataContext == null) return;
		MyDataContext.CreationModel.CreationPriority = AddGlazingUtils.CreationPriorityEnum.SolarLoad;
	}

	private void OpeningSizeRb_OnChecked(object sender, RoutedEventArgs e)
	{
		if (_initializing || MyDataContext == null) return;
		// Always writes the cill variant, so a head priority becomes cill as soon as the user
		// checks this button.
		MyDataContext.CreationModel.CreationPriority = AddGlazingUtils.CreationPriorityEnum.SpecificOpeningCill;
	}

	#endregion
}

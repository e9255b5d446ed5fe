/*
 * Editor for one calculated surface's window settings. Width, height, cill height and separation
 * are parsed from their boxes when each box loses focus, then passed to the matching setters on
 * the surface data. Checking the spread box calls its spread setter. The GroupName dependency
 * property exposes the surface's group name as a bindable value.
 */
using System.Windows;
using System.Windows.Controls;
using ElsaFen.Utils.AddGlazingUtils;

namespace ElsaFen.View.UserControls;

public partial class AddWindowItemUC : UserControl
{
    public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(AddWindowItemUC));
    private CalculatedSurfaceData MyDataContext => DataContext as CalculatedSurfaceData;

    public string GroupName
    {
	    get => (string)GetValue(GroupNameProperty);
	    set => SetValue(GroupNameProperty, value); 
    }
    
    public AddWindowItemUC()
    {
        InitializeComponent();
        DataContextChanged += AddWindowItemUC_DataContextChanged;
    }

    private void AddWindowItemUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
	    // Becomes null, which clears the name, when the new context isn't CalculatedSurfaceData.
	    GroupName = MyDataContext?.GroupName; 
    }

    private void WindowWidthTb_OnLostFocus(object sender, RoutedEventArgs e)
    {
	    // Text that fails to parse, such as an empty box, is ignored and the surface is left
	    // unchanged; parsing follows the current culture's number format.
	    if (double.TryParse(windowWidthTb.Text, out var val))
	    {
		    this.MyDataContext?.SetWindowWidth(val);
	    }
    }

    private void WindowHeightTb_OnLostFocus(object sender, RoutedEventArgs e)
    {
	    if (double.TryParse(windowHeightTb.Text, out var val))
	    {
		    this.MyDataContext?.SetWindowHeight(val);
	    }
    }

    private void CillHeightTb_OnLostFocus(object sender, RoutedEventArgs e)
    {
	    if (double.TryParse(cillHeightTb.Text, out var val))
	    {
		    this.MyDataContext?.SetCillHeight(val);
	    }
    }

    private void WindowsAreSpreadCb_OnChecked(object sender, RoutedEventArgs e)
    {
	    this.MyDataContext?.SetWindowsSpread();
    }

    private void SeparationDistanceTb_OnLostFocus(object sender, RoutedEventArgs e)
    {
	    if (double.TryParse(separationDistanceTb.Text, out var val))
	    {
		    this.MyDataContext?.SetWindowSeparation(val);
	    }
    }
}

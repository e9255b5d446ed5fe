/*
 * Window of glazing, wall, floor and roof messages, centred over StaticInit.MainView as its owner;
 * Done only closes it.
 */
using DorneVex;
using DorneVex.Base;

namespace ValviTro.View
{
	public partial class BuildingQuickFixView : WindowBase
	{
		public BuildingQuickFixView()
		{
			InitializeComponent();
			Owner = StaticInit.MainView;
			WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
		}
		
		private void DoneButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}
	}
}

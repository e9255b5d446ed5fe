/*
 * Pre-selects the location and terrain combo boxes to match the view model's building manager
 * whenever a data context is assigned, and sets the working-week flag when the five-day or
 * seven-day text is clicked.
 */
using ElroRia.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElroRia.View.UserControls
{
    /// <summary>
    /// Interaction logic for BuildingManagerUC.xaml
    /// </summary>
    public partial class BuildingManagerUC : UserControl
    {
        /// <summary>
        /// Every handler goes through this cast, so DataContext must be a BuildingManagerVM or the
        /// cast throws.
        /// </summary>
        private BuildingManagerVM MyDataContext => (BuildingManagerVM)DataContext;
        public BuildingManagerUC()
        {
            InitializeComponent();

            DataContextChanged += BuildingManagerUC_DataContextChanged;
        }

        private void BuildingManagerUC_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MyDataContext == null)
                return;

            // The combo boxes bind only ItemsSource, so the selection is matched by value here;
            // FirstOrDefault gives null when nothing matches, which leaves the box empty.
            terratinTipeCb.SelectedItem = MyDataContext.TerrainTypes.FirstOrDefault(i => i.TerrainType ==
                                          MyDataContext.BuildingManager.TerrainType.TerrainType);
            locationSiteCb.SelectedItem = MyDataContext.SiteLocations.FirstOrDefault(i => i.Location ==
                                          MyDataContext.BuildingManager.SiteLocation.Location);
        }

        private void FiveDaysTB_MouseUp(object sender, MouseButtonEventArgs e) => MyDataContext.BuildingManager.IsFiveDays = true;

        private void SevenDaysTB_MouseUp(object sender, MouseButtonEventArgs e) => MyDataContext.BuildingManager.IsFiveDays = false;

        private void AnalyzeBuilding_OnClick(object sender, RoutedEventArgs e)
        {
        }
    }

}

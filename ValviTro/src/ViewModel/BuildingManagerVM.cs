/*
 * Building manager page that keeps the base behaviour but swaps in the desktop BuildingCalculator.
 */
using ElroRia.Utils;
using ElroRia.ViewModel;
using ValviTro.Utils.BuildingAnalyze;

namespace ValviTro.ViewModel
{
    public class BuildingManagerVM : ElroRia.ViewModel.BuildingManagerVM
    {
        public BuildingManagerVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
            : base(buildingElements, navigatorEvents)
        {
            // Replaces the base calculator with the desktop one, which shares this view model's
            // Logger.
            _buildingCalculator = new BuildingCalculator(Logger);
        }
    }
}

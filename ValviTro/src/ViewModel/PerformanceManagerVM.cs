/*
 * Performance manager page that keeps the base behaviour but swaps in the desktop BuildingCalculator.
 */
using ElroRia.Utils;
using ElroRia.ViewModel;
using ValviTro.Utils.BuildingAnalyze;

namespace ValviTro.ViewModel
{
    public class PerformanceManagerVM : ElroRia.ViewModel.PerformanceManagerVM
    {
        public PerformanceManagerVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
            : base(buildingElements, navigatorEvents)
        {
            // The fix, apply and reset commands refresh the building through this calculator.
            _buildingCalculator = new BuildingCalculator(Logger);
        }
    }
}

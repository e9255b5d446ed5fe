/*
 * Uses the base performance manager view model unchanged, except that its building calculator
 * becomes a BuildingCalculator that logs through this view model's Logger.
 */
using DorneVex.Utils;
using DorneVex.Utils.Command;
using ElroRia.Utils;
using ElroRia.ViewModel;
using CyreNia.Utils.BuildingAnalyze;

namespace CyreNia.ViewModel;

public class PerformanceManagerVM : ElroRia.ViewModel.PerformanceManagerVM
{
    public PerformanceManagerVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents) : base(buildingElements, navigatorEvents)
    {
        _buildingCalculator = new BuildingCalculator(Logger);
    }
}

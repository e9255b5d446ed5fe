/*
 * Specialises the home view model so that it uses this program's glass-database view model.
 */
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.ViewModel;
using CyreNia.ViewModel;
using FPMenu = ElroRia.Utils.MenuNavigatorEvents;

namespace CyreNia.ViewModel;

public class HomeVM : ElroRia.ViewModel.HomeVM
{
    public HomeVM(BuildingViewer3DVM buildingElements, FPMenu navigatorEvents) : base(buildingElements, navigatorEvents)
    {
    }

    protected override void InitGlassDatabase()
    {
        // An existing instance is kept; a new one is created only when none exists.
        if (GlassDatabase is null)
        {
            GlassDatabase = new GlassDatabaseVM();
        }
    }
}

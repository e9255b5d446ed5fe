/*
 * Desktop home page that keeps the base home behaviour but skips setting up the glass database.
 */
using ElroRia.Utils;
using ElroRia.ViewModel;

namespace ValviTro.ViewModel
{
    public class HomeVM : ElroRia.ViewModel.HomeVM
    {
        public HomeVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
            : base(buildingElements, navigatorEvents)
        {

        }

        /// <summary>
        /// Empty override, so the base class's glass database initialisation does not run here.
        /// </summary>
        protected override void InitGlassDatabase()
        {
            return;
        }
    }
}

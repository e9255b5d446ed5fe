/*
 * Surroundings page with no behaviour of its own; everything comes from ActivatorBaseVM, which is
 * built with the viewer and the navigation events.
 */
using ElroRia.Utils;
using ElroRia.ViewModel;

namespace ValviTro.ViewModel
{
    public class AddSurroundingsVM : ActivatorBaseVM
    {
        public AddSurroundingsVM(BuildingViewer3DVM buildingElements, MenuNavigatorEvents navigatorEvents)
                : base(buildingElements, navigatorEvents)
        {
        }
    }
}

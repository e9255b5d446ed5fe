/*
 * A building element for floors, adding a level and the creation phase as text.
 */
using System.Net.NetworkInformation;

namespace ElroRia.Model
{
    public class FPFloorElementModel : FPBuildingElementModel
    {
        public FPLevelModel Level { get; set; }
        public string CreationPhase { get; set; }
    }
}

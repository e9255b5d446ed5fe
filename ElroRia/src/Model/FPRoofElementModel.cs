/*
 * A building element for roofs, adding a level and the creation phase as text.
 */
using System.Net.NetworkInformation;

namespace ElroRia.Model
{
    public class FPRoofElementModel : FPBuildingElementModel
    {
        public FPLevelModel Level { get; set; }
        public string CreationPhase { get; set; }
    }
}

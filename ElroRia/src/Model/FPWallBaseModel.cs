/*
 * Common base of the wall-like building elements (basic and curtain walls), adding a level and the
 * creation phase as text.
 */
namespace ElroRia.Model
{
    public class FPWallBaseModel : FPBuildingElementModel
    {
        public FPLevelModel Level { get; set; }
        public string CreationPhase { get; set; }
    }
}

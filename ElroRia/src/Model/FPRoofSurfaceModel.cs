/*
 * A roof surface, linked to its roof element through a property typed as FPBuildingElementModel.
 */
namespace ElroRia.Model
{
    public class FPRoofSurfaceModel : FPAnalyticalSurfaceModel
    {
        public FPBuildingElementModel Roof { get; set; }
    }
}

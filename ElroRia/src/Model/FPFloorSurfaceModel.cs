/*
 * A floor surface; IsGroundFloor is set independently of its level's IsGroundFloorLevel.
 */
namespace ElroRia.Model
{
    public class FPFloorSurfaceModel : FPAnalyticalSurfaceModel
    {
        public FPBuildingElementModel Floor { get; set; }
        public bool IsGroundFloor { get; set; }
    }
}

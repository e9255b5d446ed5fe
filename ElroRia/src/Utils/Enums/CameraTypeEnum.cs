/*
 * Names the two camera projections; Perspective is 0 and therefore the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum CameraTypeEnum
    {
        Perspective,
        Orthographic
    }
}

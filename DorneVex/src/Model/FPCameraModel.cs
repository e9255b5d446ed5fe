using SharpDX;

namespace DorneVex.Model;

/// <summary>
/// A saved camera of the 3D viewport, so that a view can be restored.
/// </summary>
public class FPCameraModel
{
    public Vector3 Position { get; set; }
    public Vector3 LookDirection { get; set; }
    public Vector3 UpDirection { get; set; }
}

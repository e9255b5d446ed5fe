using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX;
using ProjectionCamera = HelixToolkit.Wpf.SharpDX.ProjectionCamera;

namespace DorneVex.UserControls._3DViewport;

/// <summary>
/// Turns the camera of a viewport around the point it looks at, keeping its distance.
/// The scene has Y up and north towards -Z.
/// </summary>
public static class CameraController
{
    private static readonly Vector3D YUp = new(0, 1, 0);

    public static void SetCameraView(Viewport3DX viewport, CameraViewsEnum view, double animationTimeMs)
    {
        switch (view)
        {
            case CameraViewsEnum.Front: LookAlong(viewport, new Vector3D(0, 0, -1), YUp); break;
            case CameraViewsEnum.Back: LookAlong(viewport, new Vector3D(0, 0, 1), YUp); break;
            case CameraViewsEnum.Left: LookAlong(viewport, new Vector3D(1, 0, 0), YUp); break;
            case CameraViewsEnum.Right: LookAlong(viewport, new Vector3D(-1, 0, 0), YUp); break;
            case CameraViewsEnum.Top: LookAlong(viewport, new Vector3D(0, -1, 0), new Vector3D(0, 0, -1)); break;
            case CameraViewsEnum.Bottom: LookAlong(viewport, new Vector3D(0, 1, 0), new Vector3D(0, 0, 1)); break;
        }
    }

    /// <summary>Points the camera along the direction at the same target and distance.</summary>
    internal static void LookAlong(Viewport3DX viewport, Vector3D direction, Vector3D upDirection)
    {
        if (viewport.Camera is not ProjectionCamera camera || direction.Length == 0) return;

        var target = camera.Position + camera.LookDirection;
        var distance = camera.LookDirection.Length > 0 ? camera.LookDirection.Length : 100;
        direction.Normalize();
        camera.LookDirection = direction * distance;
        camera.Position = target - camera.LookDirection;
        camera.UpDirection = upDirection;
    }
}

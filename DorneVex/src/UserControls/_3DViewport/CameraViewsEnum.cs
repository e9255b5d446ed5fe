namespace DorneVex.UserControls._3DViewport;

/// <summary>
/// Named camera views; each looks at the face of the scene it is named after.
/// </summary>
public enum CameraViewsEnum
{
    Front,
    Back,
    Left,
    Right,
    Top,
    Bottom
}

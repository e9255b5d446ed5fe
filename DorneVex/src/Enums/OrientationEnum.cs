namespace DorneVex.Enums;

/// <summary>
/// Compass orientation of a surface in 16 sectors of 22.5° (the number is sent to the solar-load
/// service as an int), the two non-compass cases, and the vertical axis used to rotate the camera.
/// </summary>
public enum OrientationEnum
{
    N = 0, NNE, NE, ENE, E, ESE, SE, SSE, S, SSW, SW, WSW, W, WNW, NW, NNW,
    Zenith = 16,
    Undecided = 17,
    Z = 18
}

namespace ValviTro.Utils.Enums;

/// <summary>
/// Selects how the window/glazing size parameter is interpreted on walls
/// </summary>
public enum GlazingCreationEnum
{
    /// <summary>
    /// Window/glazing size is a percentage of the wall panel
    /// </summary>
    PercentageGlazing,

    /// <summary>
    /// Window/glazing size is the distance between the floor and the bottom of the glazing
    /// </summary>
    CillHeight,
}

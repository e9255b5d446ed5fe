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

    /// <summary>
    /// Window/glazing keeps the height the percentage asks for; the cill is lowered so that it fits under the top of the wall panel
    /// </summary>
    Height,
}

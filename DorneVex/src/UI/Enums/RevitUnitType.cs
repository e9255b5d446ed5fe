namespace DorneVex.UI.Enums;

/// <summary>
/// The kind of a Revit value converted from Revit's internal units (feet, square feet, cubic feet) to the model's metric units.
/// </summary>
public enum RevitUnitType
{
    SquareFeet,
    Inch,
    CubicFeet
}

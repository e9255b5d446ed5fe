namespace DorneVex.UI.Enums;

/// <summary>
/// Units a Revit value is converted to from Revit's internal units (feet, square feet, cubic feet).
/// </summary>
public enum RevitUnitType
{
    SquareFeet,
    Inch,
    CubicFeet
}

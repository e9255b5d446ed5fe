using DorneVex_22.Enums;
using DorneVex_22.Revit;

namespace Common_Revit
{
    /// <summary>
    /// Unit conversions of the Revit versions this add-in runs in (2022 and later: unit type ids).
    /// </summary>
    public static class RevitConvert
    {
        public static double ConvertToInternalUnits(double value, RevitUnitType unitType) =>
            RevitConvert2022.ConvertToInternalUnits(value, unitType);

        public static double ConvertFromInternalUnits(double value, RevitUnitType unitType) =>
            RevitConvert2022.ConvertFromInternalUnits(value, unitType);

        public static double Convert(double value, RevitUnitType fromUnits, RevitUnitType toUnits) =>
            RevitConvert2022.Convert(value, fromUnits, toUnits);
    }
}

// Stand-in for the Revit host's API (Autodesk.Revit.DB units): not Revit itself, only the members this code base calls.
// Values are held in Revit's internal units (feet, square feet, cubic feet, radians, ratios); conversions use the real factors.
namespace Autodesk.Revit.DB
{
    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }

        public string TypeId { get; }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
        public override string ToString() => TypeId;

        // How many display units make one internal unit.
        internal double Factor { get; private set; } = 1;

        internal static ForgeTypeId Unit(string id, double factor) => new ForgeTypeId("autodesk.unit.unit:" + id) { Factor = factor };
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId General { get; } = ForgeTypeId.Unit("general", 1);
        public static ForgeTypeId Meters { get; } = ForgeTypeId.Unit("meters", 0.3048);
        public static ForgeTypeId Millimeters { get; } = ForgeTypeId.Unit("millimeters", 304.8);
        public static ForgeTypeId SquareFeet { get; } = ForgeTypeId.Unit("squareFeet", 1);
        public static ForgeTypeId SquareMeters { get; } = ForgeTypeId.Unit("squareMeters", 0.3048 * 0.3048);
        public static ForgeTypeId CubicMeters { get; } = ForgeTypeId.Unit("cubicMeters", 0.3048 * 0.3048 * 0.3048);
        public static ForgeTypeId Degrees { get; } = ForgeTypeId.Unit("degrees", 180.0 / Math.PI);
        public static ForgeTypeId Radians { get; } = ForgeTypeId.Unit("radians", 1);
        public static ForgeTypeId Percentage { get; } = ForgeTypeId.Unit("percentage", 100);
        // Heat transfer and thermal resistance: Revit's internal unit equals the SI unit.
        public static ForgeTypeId WattsPerSquareMeterKelvin { get; } = ForgeTypeId.Unit("wattsPerSquareMeterKelvin", 1);
        public static ForgeTypeId SquareMeterKelvinsPerWatt { get; } = ForgeTypeId.Unit("squareMeterKelvinsPerWatt", 1);
        // Power: Revit's internal unit is kg·ft²/s³, so one watt is 1 / 0.3048² of it.
        public static ForgeTypeId Watts { get; } = ForgeTypeId.Unit("watts", 0.3048 * 0.3048);
        // 1 BTU/(h·ft²·°F) = 5.678263337 W/(m²·K)
        public static ForgeTypeId BritishThermalUnitsPerHourSquareFootDegreeFahrenheit { get; } =
            ForgeTypeId.Unit("britishThermalUnitsPerHourSquareFootDegreeFahrenheit", 1 / 5.678263337);
        // 1 m²·K/W = 5.678263337 h·ft²·°F/BTU
        public static ForgeTypeId HourSquareFootDegreesFahrenheitPerBritishThermalUnit { get; } =
            ForgeTypeId.Unit("hourSquareFootDegreesFahrenheitPerBritishThermalUnit", 5.678263337);
    }

    public enum DisplayUnit { IMPERIAL, METRIC }

    // The unit names of Revit 2021 and earlier.
    public enum DisplayUnitType { DUT_BTUS_PER_SQUARE_FOOT_DEGREE_FAHRENHEIT }

    public static class UnitUtils
    {
        // DisplayUnitType's one unit is BTU/(h·ft²·°F).
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) =>
            ConvertFromInternalUnits(value, UnitTypeId.BritishThermalUnitsPerHourSquareFootDegreeFahrenheit);

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.Factor;

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / unitTypeId.Factor;

        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId) =>
            ConvertFromInternalUnits(ConvertToInternalUnits(value, currentUnitTypeId), desiredUnitTypeId);
    }
}

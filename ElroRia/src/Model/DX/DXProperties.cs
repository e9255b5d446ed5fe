/*
 * The exported type and thermal values of an element. The numbers are nullable because a source
 * may not carry them; ElementFactory reads a missing value as 0.
 */
namespace ElroRia.Model.DX
{
    public class DXProperties
    {
        public string FamilyName { get; set; }
        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public string AnalyticalPropertiesName { get; set; }
        public double? Area { get; set; }
        public double? UValue { get; set; }
        public double? SolarHeatGainCoeff { get; set; }
        public double? VisualLightTransmittance { get; set; }
        public double? ThermalResistance { get; set; }
        public double? ThermalMass { get; set; }
        public double? Absorbtance { get; set; }
        public double? Roughness { get; set; }
    }
}

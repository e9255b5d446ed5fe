/*
 * Holds one type's thermal and optical values for an element; these are plain auto-properties, so
 * changing them raises no change notification.
 */
using DorneVex.Model;

namespace ElroRia.Model
{
    public class FPAnalyticalProperties : FPCloneableModel
    {
        public string FamilyName { get; set; }
        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public string AnalyticalPropertiesName { get; set; }
        public double UValue { get; set; }
        public double SolarHeatGainCoeff { get; set; }
        public double VisualLightTransmittance { get; set; }
        public double ThermalResistance { get; set; }
        public double ThermalMass { get; set; }
        public double Absorbtance { get; set; }
        public double Roughness { get; set; }
        /// <summary>
        /// A flag stored beside the values; nothing in this class reads it or chooses between
        /// values because of it.
        /// </summary>
        public bool UseSelectedPerformance { get; set; }
    }
}

/*
 * Describes one curtain-wall panel type by name, family symbol and thermal and optical figures;
 * Clone copies the figures and shares the symbol.
 */
using Autodesk.Revit.DB;
using System;

namespace ElsaFen.Utils.AddGlazingUtils
{
    public class PanelSpecification : ICloneable
    {
        public string Name { get; set; }

        public FamilySymbol Family { get; set; }

        public double UValue { get; set; }

        public double SolarTransmittance { get; set; }

        public double ThermalResistance { get; set; }

        public double DiffusedTransmittance { get; set; }

        /// <summary>
        /// Glazed needs diffused transmittance above zero; analytical properties need a U-value
        /// strictly between 0 and 1000, so a panel left with zeros is neither.
        /// </summary>
        public bool IsGlazed => DiffusedTransmittance > 0;

        public bool HaveAnalyticalProperties => UValue > 0 && UValue < 1000;

        public object Clone()
        {
            return new PanelSpecification
            {
                Name = Name,
                Family = Family,
                UValue = UValue,
                SolarTransmittance = SolarTransmittance,
                ThermalResistance = ThermalResistance,
                DiffusedTransmittance = DiffusedTransmittance
            };
        }
    }
}

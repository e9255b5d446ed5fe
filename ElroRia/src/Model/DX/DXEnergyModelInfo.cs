/*
 * The exported energy-model settings, field for field as FPEnergyModelInfo.
 */
using System.Collections.Generic;
using ElroRia.Utils.Objects;

namespace ElroRia.Model.DX
{
    public class DXEnergyModelInfo
    {
        public int EnergyModelId { get; set; }
        public string EnergyModelName { get; set; }
        public double ShadingDepth { get; set; }
        public double ShadingHeight { get; set; }
        public double PerimeterDepth { get; set; }
        public double PercentageGlazing { get; set; }
        /// <summary>
        /// Unlike the lists in the other DX classes, this one has no initializer, so it is null
        /// until assigned, and readers must handle null as well as an empty list.
        /// </summary>
        public List<EnergyModelWarningObject> EnergyModelWarnings { get; set; }
    }
}

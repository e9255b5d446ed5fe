/*
 * Carries the summary settings of an energy model: its id and name, shading and perimeter
 * dimensions, glazing percentage and warnings.
 */
using ElroRia.Utils.Objects;
using System.Collections.Generic;

namespace ElroRia.Model
{
    public class FPEnergyModelInfo
    {
        public int EnergyModelId { get; set; }
        public string EnergyModelName { get; set; }
        public double ShadingDepth { get; set; }
        public double ShadingHeight { get; set; }
        public double PerimeterDepth { get; set; }
        /// <summary>
        /// A double here, while FPCodeModel.PercentageGlazing is an int.
        /// </summary>
        public double PercentageGlazing { get; set; }

        public List<EnergyModelWarningObject> EnergyModelWarnings { get; set; }

    }
}

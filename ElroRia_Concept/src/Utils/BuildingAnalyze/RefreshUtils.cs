/*
 * Refresh policy for the concept add-in that treats any user change to the document as a full
 * rebuild of the building.
 */
using ElroRia.Model;
using ElroRia.Model.DX;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using CyreNia.Utils.BuildingAnalyze;
using CyreNia.Utils.Objects;
using System.Collections.Generic;
using System.Linq;

namespace ElroRia_Concept.Utils.BuildingAnalyze
{
    public class RefreshUtils : CyreNia.Utils.BuildingAnalyze.RefreshUtils
    {
        public override RefreshTypeEnum RefreshType()
        {
            // No changes means nothing to do. Any change at all, whatever its kind, selects the
            // hard refresh.
            if (!UserDocumentChanges().Any()) return RefreshTypeEnum.None;
            return RefreshTypeEnum.Hard;
        }

        protected override void BuildingHardRefresh(BuildingCalculator calculator)
        {
            // Recalculation runs inside the callback handed to export and extraction, so it comes
            // after extraction rather than beside it.
            calculator.ExportAndExtractBuilding((extracted) => { calculator.CalculateBuilding(); });
        }


        /// <summary>
        /// Left empty because RefreshType here only ever returns None or Hard, never a soft
        /// refresh.
        /// </summary>
        protected override void BuildingSoftRefresh(BuildingCalculator calculator, List<DocumentChangeObject> documentChanges)
        {

        }

    }
}

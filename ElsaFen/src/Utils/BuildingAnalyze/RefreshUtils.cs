/*
 * Chooses and performs a building refresh from the user's document changes, grouped by transaction
 * name. RefreshType returns None when there are no changes, Soft when every change comes from one
 * of three named transactions, and Hard otherwise. A hard refresh re-exports the building and
 * recalculates it. A soft refresh copies analytical properties from Revit family types onto the
 * existing building element models, then runs a quick calculation.
 */
using Autodesk.Revit.DB;
using DorneVex.Extensions;
using ElroRia.Model;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using CyreNia.Utils.Objects;
using System.Collections.Generic;
using System.Linq;

namespace ElsaFen.Utils.BuildingAnalyze
{
    public class RefreshUtils : CyreNia.Utils.BuildingAnalyze.RefreshUtils
    {
        /// <summary>
        /// This name is matched in RefreshType and again in BuildingSoftRefresh; the two other
        /// transaction names are repeated as literals, so renaming any of them means editing both
        /// places.
        /// </summary>
        private const string MODIFY_FILE_ATTRIBUTES_TRANSACION_NAME = "Modify type attributes";
        public override RefreshTypeEnum RefreshType()
        {
            List<DocumentChangeObject> userDocCahnges = UserDocumentChanges();
            if (!userDocCahnges.Any())
                return RefreshTypeEnum.None;

            // For example, changes from "Modify type attributes" and "Duplicate family type for
            // selected element" give Soft, but adding one change from any other transaction gives
            // Hard.
            if (userDocCahnges.Any(i => i.TransactionName != MODIFY_FILE_ATTRIBUTES_TRANSACION_NAME &&
                                        i.TransactionName != "Edit RenvoLin analytical parameter for family" &&
                                        i.TransactionName != "Duplicate family type for selected element")
            )
                return RefreshTypeEnum.Hard;

            return RefreshTypeEnum.Soft;
        }
        protected override void BuildingHardRefresh(CyreNia.Utils.BuildingAnalyze.BuildingCalculator calculator)
        {
            calculator.ExportAndExtractBuilding(extracted =>
            {
                // The calculation runs inside the callback, so it starts only after export and
                // extraction; the extracted argument is not used.
                calculator.CalculateBuilding();
            });
        }
        protected override void BuildingSoftRefresh(CyreNia.Utils.BuildingAnalyze.BuildingCalculator calculator, List<DocumentChangeObject> documentChanges)
        {
            Document doucment = Common_Revit.StaticRevitData.Application.ActiveUIDocument.Document;
            List<FPBuildingElementModel> existingElements = ElroRia.Utils.Extensions.GetAllElements(StaticBuildingData.Building.BuildingElements);
            // Changes are deduplicated by ElementId for this outer loop only; the inner loops
            // below walk the whole documentChanges list.
            foreach (var docChange in documentChanges.DistinctByItem(i => i.ElementId).ToList())
            {
                if (docChange.TransactionName == MODIFY_FILE_ATTRIBUTES_TRANSACION_NAME ||
                    docChange.TransactionName == "Edit RenvoLin analytical parameter for family")
                {
                    // Every change id is resolved and only FamilySymbol results are kept, so ids
                    // of instances or deleted elements drop out here.
                    var famType = documentChanges.Select(i => doucment.GetElement(new ElementId(i.ElementId)))
                        .OfType<FamilySymbol>().ToList();
                    foreach (var item in famType)
                    {
                        existingElements.OfType<FPGlazingElementModel>()
                            .Where(i => i.Properties.TypeId == item.Id.IntegerValue).ToList()
                            .ForEach(i =>
                            {
                                // Only glazing element models whose TypeId matches the changed
                                // type are updated; other element kinds keep their properties.
                                Extensions.SetAnalyticalProperties(i, item);
                            });
                    }
                    continue;
                }
                if (docChange.TransactionName == "Duplicate family type for selected element")
                {
                    foreach (var item in documentChanges)
                    {
                        FamilyInstance famIns = doucment.GetElement(new ElementId(item.ElementId)) as FamilyInstance;
                        FPBuildingElementModel existingElement = existingElements.FirstOrDefault(i => i.Id.ElementId == item.ElementId);
                        // Both lookups may fail, for an id that is not a family instance or that
                        // has no model yet, and such entries are skipped.
                        if (famIns != null && existingElement != null)
                            Extensions.SetAnalyticalProperties(existingElement, famIns.Symbol);
                    }
                }
            }
            calculator.QuickCalculateBuilding();
        }
    }
}

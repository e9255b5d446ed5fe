/*
 * Checks the loaded Revit documents for energy-analysis problems and reports them as warning items
 * under the Major category. GetEnergyModelWarnings scans every document's Revit warnings and keeps
 * those whose text GetEnergyModelWarningLevel rates at Warning or above. Each kept item goes into
 * the result and is also attached to the matching mesh elements, analytical spaces and surfaces
 * held in StaticBuildingData.Building. GetEnergyModelSettings looks only at the main document: it
 * compares the energy creation phase with the active view's phase and checks the analysis mode.
 * StaticBuildingData.Building is read directly, so it has to be loaded before
 * GetEnergyModelWarnings runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Common_Revit.Model;
using ElroRia.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using ElroRia.Utils;
using ElroRia.Utils.Enums;
using ElroRia.Utils.BuildingTests;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Objects;

namespace CyreNia.Utils.BuildingTests
{
    [WarningCategory(WarningCategory = WarningCategoryEnum.Major, Index = 2)]
    public class EnergyModelTest : TestBase
    {
        private const string ENERGY_MODEL_WARNINGS_HEADER = "Energy Model Warnings";
        private const string ENERGY_MODEL_SETTINGS_HEADER = "Energy Model Settings";

        private const string CREATION_PHASE_WARNING_CONTENT = "Creation Phase in Energy Model settings needs to be the same like Creation Phase in Active View";
        private const string ANALYSIS_TYPE_WARNING_CONTENT = "The recommended Analysis Type in Energy Model settings is Conceptual Masses and Building Elements";

        [WarningSubCategory]
        public FPElementTestModel GetEnergyModelWarnings()
        {
            var result = new FPElementTestModel()
            {
                WarningCategory = WarningCategoryEnum.Major,
                SubCategory = WarningSubCategoryEnum.EnergyModel_Warnings,
                HeaderText = ENERGY_MODEL_WARNINGS_HEADER,
                Warnings = new List<WarningItemObject>()
            };

            foreach (var document in GetTransactionManager.Instance.TransactionManager.Documents)
            {
                var errorMessages = document.Document.GetWarnings();
                foreach (var errorMessage in errorMessages)
                {
                    var errorMessageHeader = errorMessage.GetDescriptionText();
                    // Descriptions that GetEnergyModelWarningLevel rates as Ignore are skipped
                    // here. The check relies on Ignore sorting below Warning in the enum's numeric
                    // order.
                    var warningLevel = GetEnergyModelWarningLevel(errorMessageHeader);
                    if (warningLevel < WarningLevelEnum.Warning)
                        continue;

                    // The failing ids are kept as plain integers. They are used both for the
                    // item's AffectedElementsId and for matching the building elements below.
                    var failingElements = errorMessage.GetFailingElements().Select(i => i.IntegerValue).ToList();
                    // One instance is shared by the result and by every matched element, so the
                    // same object is reachable from both places.
                    var warningItemObj = new WarningItemObject
                    {
                        WarningId = ElroRia.Utils.BuildingTests.Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.EnergyModel_Warnings),
                        WarningLevel = warningLevel,
                        WarningSubCategory = WarningSubCategoryEnum.EnergyModel_Warnings,
                        WarningHeader = errorMessageHeader,
                        AffectedElementsId = failingElements.Select(i => new ElroRia.Utils.Objects.Id { ElementId = i, DocumentId = document.DocumentId }).ToList()
                    };

                    result.Warnings.Add(warningItemObj);

                    // Union also drops duplicates between the three collections. The matching uses
                    // only the integer element id, not the document id.
                    StaticBuildingData.Building.BuildingElements.GetAllElements().OfType<FPMeshElementModel>()
                        .Union(StaticBuildingData.Building.AnalyticalSpaces)
                        .Union(StaticBuildingData.Building.AnalyticalSurfaces).ToList()
                        .Where(i => failingElements.Contains(i.Id.ElementId)).ToList().ForEach(element =>
                        {
                            // Creates the element's Warnings list on first use so that the Add
                            // below has a list to append to.
                            if (element != null && element.Warnings == null)
                                element.Warnings = new List<WarningItemObjectBase>();

                            element?.Warnings.Add(warningItemObj);
                        });
                }
            }

            return result;
        }

        [WarningSubCategory]
        public FPElementTestModel GetEnergyModelSettings()
        {
            var result = new FPElementTestModel()
            {
                WarningCategory =WarningCategoryEnum.Major,
                SubCategory = WarningSubCategoryEnum.EnergyModel_Settings,
                HeaderText = ENERGY_MODEL_SETTINGS_HEADER,
                Warnings = new List<WarningItemObject>()
            };

            var energyPhase = string.Empty;
            var active = string.Empty;

            // First throws InvalidOperationException if no document is flagged as main.
            var mainDocument = GetTransactionManager.Instance.TransactionManager.Documents.First(i => i.IsMainDocument);
            var energysettings = EnergyDataSettings.GetFromDocument(mainDocument.Document);

            // energyPhase receives the active view's phase. The variable active receives the
            // energy settings' creation phase.
            var param = mainDocument.Document.ActiveView.get_Parameter(BuiltInParameter.PHASE);
            if (param != null)
                energyPhase = param.AsValueString();

            var param2 = energysettings.get_Parameter(BuiltInParameter.ANALYTICAL_ENERGY_MODEL_CREATE_PHASE);
            if (param2 != null)
                active = param2.AsValueString();

            // Both phases are compared as display strings. If one parameter is missing, its value
            // stays empty and the check reports a mismatch. If both are missing, the empty strings
            // are equal and nothing is reported.
            if (energyPhase != active)
            {
                var detailModel = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(mainDocument.Document);
                var affectedElements = new List<int>() { mainDocument.Document.ActiveView.Id.IntegerValue };
                // When an energy analysis detail model exists, its id is listed first, ahead of
                // the active view id.
                if (detailModel != null)
                    affectedElements.Insert(0, detailModel.Id.IntegerValue);
                result.Warnings.Add(new WarningItemObject
                {
                    WarningId = ElroRia.Utils.BuildingTests.Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.EnergyModel_Settings),
                    AffectedElementsId = affectedElements.Select(i => new ElroRia.Utils.Objects.Id { ElementId = i, DocumentId = mainDocument.DocumentId }).ToList(),
                    WarningLevel = WarningLevelEnum.Error,
                    WarningSubCategory = WarningSubCategoryEnum.EnergyModel_Settings,
                    WarningHeader = CREATION_PHASE_WARNING_CONTENT,
                });
            }

            // Any analysis mode other than ConceptualMassesAndBuildingElements is reported, but
            // only at Warning level rather than Error.
            if (energysettings.AnalysisType != AnalysisMode.ConceptualMassesAndBuildingElements)
            {
                var affectedElements = (new List<int>() { energysettings.Id.IntegerValue });
                result.Warnings.Add(new WarningItemObject
                {
                    WarningId = ElroRia.Utils.BuildingTests.Utils.Instance.GenerateWarningId(WarningSubCategoryEnum.EnergyModel_Settings),
                    AffectedElementsId = affectedElements.Select(i => new ElroRia.Utils.Objects.Id { ElementId = i, DocumentId = mainDocument.DocumentId }).ToList(),
                    WarningLevel = WarningLevelEnum.Warning,
                    WarningSubCategory = WarningSubCategoryEnum.EnergyModel_Settings,
                    WarningHeader = ANALYSIS_TYPE_WARNING_CONTENT,
                });
            }

            return result;
        }

        private WarningLevelEnum GetEnergyModelWarningLevel(string errorMessage)
        {
            // The match is a case-insensitive substring test. For example, "Surfaces overlap"
            // contains "overlap" and is rated Warning. "bound" also matches words such as
            // "boundary", and any text matching none of the three terms returns Ignore.
            var m = errorMessage.ToLower();

            if (m.Contains("gap") || m.Contains("overlap") || m.Contains("bound"))
                return WarningLevelEnum.Warning;

            return WarningLevelEnum.Ignore;
        }
    }
}

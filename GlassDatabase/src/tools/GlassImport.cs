/*
 * Applies a selected glass to Revit window family instances. The glass is first written into the
 * constructions XML, and then the instances' analytical construction is set, either directly or
 * through a duplicated or existing family type. Each public entry point calls ImportPrepare, which
 * resets the shared per-operation state, and passes OnAnalyticalDataSetCallback to the parameter
 * utilities. The callback produces one status per family type, stores types that need a Revit
 * restart in the properties JSON file, removes types that are already updated, and reports the
 * statuses through ItemsUpdated.
 */
using Autodesk.Revit.DB;
using DorneVex.Enums;
using DorneVex.Extensions;
using Common_Revit;
using Common_Revit.Enums;
using Common_Revit.Model;
using Common_Revit.Objects;
using DorneVex.UserControls;
using DorneVex.Utils.Attributes;
using DorneVex.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NLog;
using System;
using Common_Revit.Transactions;

namespace GlassDatabase.tools
{

    /// <summary>
    /// One instance keeps the state of the latest import. Whenever a callback runs, it uses the
    /// glass and lists that the most recent ImportPrepare stored.
    /// </summary>
    [Logger]
    public class GlassImport
    {
        private readonly Logger _log;
        private readonly ConstructionsXML _constructionsXml;
        private readonly RevitTransactionManager _transaction;


        /// <summary>
        /// Statuses gathered across callbacks since the last ImportPrepare; on each callback the
        /// whole list is applied to the JSON file and reported.
        /// </summary>
        private List<UpdateRevitStatusObject> _statusList;
        /// <summary>
        /// Types not yet reflected in Revit, whose glass properties are kept so they can be applied
        /// after a reload.
        /// </summary>
        private List<FPPropertyModel> _modelsToWriteToJsonFile;
        private GlassModel _selectedGlass;
        private List<FamilyInstance> _selectedFamilies;


        public Action<List<UpdateRevitStatusObject>> ItemsUpdated { get; set; }
        public Action<GlassModel> OnGlassApplying { get; set; }
        public Action<GlassModel> OnGlassApplied { get; set; }

        public GlassImport(RevitTransactionManager transaction)
        {
            _transaction = transaction;
            _log = LogManager.GetCurrentClassLogger();
            _constructionsXml = new ConstructionsXML(_log);
        }

        /// <summary>
        /// Returns false without touching any state when no glass is given. Otherwise it stores the
        /// glass, clears both lists and writes the glass into the constructions XML. An XML failure
        /// is shown and logged and also returns false, so callers apply nothing.
        /// </summary>
        private bool ImportPrepare(GlassModel selectedGlass)
        {
            if (selectedGlass == null)
            {
                CustomMessageBox.Show("Please select the glass type from the LINC list.",
                    "Warning", CustomMessageBoxTypeEnum.Warning);

                return false;
            }

            try
            {
                _selectedGlass = selectedGlass;
                _statusList = new List<UpdateRevitStatusObject>();
                _modelsToWriteToJsonFile = new List<FPPropertyModel>();

                var glassModels = new List<GlassModel> { selectedGlass };

                _constructionsXml.UpdateCXml(glassModels.GlassToWindowTypes());

                _log.Debug("Constructions.xml edits handled");

                return true;
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(ex.Message, "Error", CustomMessageBoxTypeEnum.Error);
                _log.Error(ex);

                return false;
            }
        }


        public void Import(GlassModel selectedGlass, Element selectedElement)
        {
            if (!ImportPrepare(selectedGlass)) return;

            try
            {
                // The `as` cast yields null for an element that is not a FamilyInstance; the
                // callback receives the single instance wrapped in a list.
                RevitParameterUtils.Instance.SetAnalyticalData_ConstructionName(selectedElement as FamilyInstance,
                    selectedGlass.name, _transaction, (canSet, instance) =>
                    {

                        OnAnalyticalDataSetCallback(canSet, new List<FamilyInstance> { instance });
                    });
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("The selected glazing can not be updated. Please check your logs",
                        "Error",
                        CustomMessageBoxTypeEnum.Error);

                _log.Error(ex);
            }

            // Raised after the request is handed over, including when the call above threw and was
            // reported.
            OnGlassApplying?.Invoke(selectedGlass);
        }

        public void ImportAndDuplicate(GlassModel selectedGlass, List<FamilyInstance> itemsToDuplicate)
        {
            if (!ImportPrepare(selectedGlass)) return;

            try
            {
                // The new type name is built only from the first item's type name; an empty list
                // makes First throw, which the catch reports.
                string currentTypeName = itemsToDuplicate
                    .First().Symbol.Name;

                var newTypeName =
                    RevitParameterUtils.Instance.GetNewFamilyTypeName(currentTypeName, selectedGlass.name);

                // Looks for an existing type with that name across every document the transaction
                // manager holds, so a repeated import reuses that type instead of duplicating
                // again.
                var familyType = RenvoLinFamilyLoadOptions.GetFamilyType(_transaction.Documents.Select(i => i.Document).ToList(), newTypeName);

                if (familyType == null)
                {
                    // No type with that name exists yet, so the instances are handed to
                    // duplication, and the callback reports their statuses.
                    RevitParameterUtils.Instance.SetAnalyticalData_DuplicateAndSetFamily(itemsToDuplicate.ToList(),
                        selectedGlass.name,
                        _transaction,
                        OnAnalyticalDataSetCallback);
                }
                else
                {
                    // A type with that name already exists: null items are skipped and every other
                    // instance is switched to that type.
                    foreach (var familyItem in itemsToDuplicate)
                    {
                        if (familyItem != null)
                        {
                            var instance = familyItem;

                            RevitParameterUtils.Instance.SetAnalyticalData_FamilyType(instance, familyType, _transaction);
                        }
                    }

                    // The type changes are queued, so the statuses are collected after they have run.
                    _transaction.AddToTransactionQueue(new RevitTransaction("Report the family type",
                        app => OnAnalyticalDataSetCallback(true, itemsToDuplicate)));
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("The selected glazing can not be updated. Please check your logs",
                        "Error",
                        CustomMessageBoxTypeEnum.Error);

                _log.Error(ex);
            }

            OnGlassApplying?.Invoke(selectedGlass);
        }


        public void MultiImport(GlassModel selectedGlass, List<Element> selectedFamilies)
        {
            if (ImportPrepare(selectedGlass))
            {
                try
                {
                    // Elements that are not a FamilyInstance become null entries; the list is kept
                    // in _selectedFamilies and passed whole to the utilities.
                    _selectedFamilies = selectedFamilies.Select(i => i as FamilyInstance).ToList();

                    RevitParameterUtils.Instance.SetAnalyticalData_ConstructionName(_selectedFamilies,
                        selectedGlass.name, _transaction, OnAnalyticalDataSetCallback);
                }
                catch (Exception ex)
                {
                    CustomMessageBox.Show("The selected glazing can not be updated. Please check your logs",
                        "Error",
                        CustomMessageBoxTypeEnum.Error);

                    _log.Error(ex);
                }
                // Raised only when preparation succeeded, whether or not the update threw.
                OnGlassApplying?.Invoke(selectedGlass);
            }
        }

        public void MultiImportAndDuplicate(GlassModel selectedGlass, List<Element> itemsToDuplicate)
        {
            if (ImportPrepare(selectedGlass))
            {
                try
                {
                    // Same cast as MultiImport: elements that are not a FamilyInstance become null
                    // entries before being handed to the duplication call.
                    var selectedFamilyInstances = itemsToDuplicate.Select(i => i as FamilyInstance);

                    RevitParameterUtils.Instance.SetAnalyticalData_DuplicateAndSetFamily(selectedFamilyInstances.ToList(),
                        selectedGlass.name,
                        _transaction,
                        OnAnalyticalDataSetCallback);
                }
                catch (Exception ex)
                {
                    CustomMessageBox.Show("The selected glazing can not be updated. Please check your logs",
                        "Error",
                        CustomMessageBoxTypeEnum.Error);

                    _log.Error(ex);
                }
            }

            // ImportPrepare has already shown a message for a null glass; this only adds a log
            // warning.
            if (selectedGlass == null)
            {
                _log.Warn("Please select the glass type from the list.");
            }
        }

        /// <summary>
        /// Builds one status per family type by reducing the instances to distinct symbol ids; for
        /// example, five instances of two types yield two statuses. Types that need a reload also
        /// get an FPPropertyModel built from the current _selectedGlass, using its first SHGC
        /// entry. OnGlassApplied fires before the JSON file is updated and ItemsUpdated is raised.
        /// </summary>
        private void OnAnalyticalDataSetCallback(bool canSet, List<FamilyInstance> items)
        {

            var distinctSymbols = items.DistinctByItem(i => i.Symbol.Id.IntegerValue);

            foreach (var item in distinctSymbols)
            {
                var status = GetStatus(item, canSet, out string message);

                _statusList.Add(new UpdateRevitStatusObject
                {
                    SymbolId = item.Symbol.Id.IntegerValue,
                    FamilyName = item.Symbol.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString(),
                    FamilyTypeName = item.Symbol.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM).AsString(),
                    Status = status,
                    Message = message
                });


                if (status == UpdateRevitEnum.SuccessAndRequiredReload)
                {
                    _modelsToWriteToJsonFile.Add(new FPPropertyModel
                    {
                        SymbolId = item.Symbol.Id.IntegerValue,
                        ElementId = item.Id.IntegerValue,
                        Name = _selectedGlass.name,
                        Description = _selectedGlass.description,
                        UValue = _selectedGlass.uv,
                        Transmittance = _selectedGlass.vlt,
                        SolarHeatGainCoeff = _selectedGlass.shgc.First().value
                    });
                }
            }

            OnGlassApplied?.Invoke(_selectedGlass);

            OnStatusAndUpdateRevitFileSet();
        }


        /// <summary>
        /// Brings the properties JSON file in line with the statuses: types confirmed as updated in
        /// Revit are removed, and pending models are added. Because _statusList accumulates,
        /// statuses from earlier callbacks of the same import are applied again.
        /// </summary>
        private void OnStatusAndUpdateRevitFileSet()
        {
            var updateRevit = new PropertiesJsonFile();

            foreach (var item in _statusList)
            {
                if (item.Status == UpdateRevitEnum.SuccessAndRemoveFromJsonFile)
                {
                    updateRevit.RemoveObject(item.SymbolId);
                }
            }

            if (_modelsToWriteToJsonFile.Any())
            {
                updateRevit.AddObjects(_modelsToWriteToJsonFile);
            }

            ItemsUpdated?.Invoke(_statusList);
        }

        /// <summary>
        /// A false canSet means the utility could not set the value, and the result is Fail.
        /// Otherwise the result of IsAnalyticalPropertyUpdated for the glass name decides: true
        /// gives SuccessAndRemoveFromJsonFile, and false gives SuccessAndRequiredReload with a
        /// restart message.
        /// </summary>
        private UpdateRevitEnum GetStatus(FamilyInstance f, bool canSet, out string message)
        {
            if (!canSet)
            {
                message =
                    "Analytical property can not be updated. Please chgeck your logs for more information.";

                return UpdateRevitEnum.Fail;
            }

            var isAnalyticalGlazUpdated =
                RevitParameterUtils.Instance.IsAnalyticalPropertyUpdated(f, _selectedGlass.name);

            message = isAnalyticalGlazUpdated
                ? "Family updated successfully."
                : "Constructions.xml file has been updated but not loaded in Revit. You will be able to see your changes when you save your work and restart Revit.";



            _log.Debug(f.Name + " " + message);

            return isAnalyticalGlazUpdated
                ? UpdateRevitEnum.SuccessAndRemoveFromJsonFile
                : UpdateRevitEnum.SuccessAndRequiredReload;
        }
    }
}

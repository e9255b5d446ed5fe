/*
 * Builds a Revit detailed energy analysis model for the active document and hands it to a
 * callback. CreateEnergyModel first checks the document's energy settings and passes null if they
 * do not match. Otherwise it queues a transaction that replaces any existing main energy model,
 * stores the new model's integer id in a static field, and passes the model to the callback, or
 * null if creation throws.
 */
using Autodesk.Revit.DB.Analysis;
using Common_Revit;
using Common_Revit.Transactions;
using Newtonsoft.Json;
using NLog;
using System;
using System.IO;
using Autodesk.Revit.UI;
using ElroRia.Model;
using ElroRia.Properties;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.Utils.Enums;
using ElroRia.Utils.SessionLogging;
using System.Windows;

namespace CyreNia.Utils.BuildingAnalyze
{
    public class BuildingWriter<T> : ElroRia.Utils.BuildingAnalyze.BuildingWriter<T> where T : DataExporterBase, new()
    {
        private readonly RevitTransactionManager _transaction;

        public BuildingWriter(Common_Revit.Transactions.RevitTransactionManager transaction, NLog.Logger logger) : base(logger)
        {
            _transaction = transaction;
        }

        public void CreateEnergyModel(Action<EnergyAnalysisDetailModel> callback)
        {
            var mainDocument = StaticRevitData.Application.ActiveUIDocument.Document;
            if (!CheckEnergyModelSettings())
            {
                callback?.Invoke(null);
                return;
            }

            // The existing model is fetched before queuing, and the delegate both reads and
            // reassigns this captured variable.
            EnergyAnalysisDetailModel energyModel = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(mainDocument);

            _transaction.AddToTransactionQueue(new RevitTransaction("Create a detailed Energy Model",
            delegate (UIApplication uIApplication)
            {
                // Deletion is skipped when there is no prior model or the fetched object is no
                // longer valid.
                if (energyModel != null && energyModel.IsValidObject)
                {
                    mainDocument.Delete(energyModel.Id);
                }

                var options = new EnergyAnalysisDetailModelOptions
                {
                    Tier = EnergyAnalysisDetailModelTier.SecondLevelBoundaries,
                    EnergyModelType = EnergyModelType.BuildingElement,
                    SimplifyCurtainSystems = true,
                    ExportMullions = false,
                    IncludeShadingSurfaces = true
                };

                try
                {
                    energyModel = EnergyAnalysisDetailModel.Create(mainDocument, options);
                    // The static id is set only after Create succeeds, so a failed creation leaves
                    // it unchanged.
                    DorneVex.StaticInit.EnergyModelID = energyModel.Id.IntegerValue;
                } catch (Exception e)
                {
                    _logger.Error(e);
                    callback(null);
                    return;
                }
                callback(energyModel);
            }));
        }

        /// <summary>
        /// Returns true only when the analysis mode is ConceptualMassesAndBuildingElements; any
        /// other mode makes CreateEnergyModel report null without queuing anything.
        /// </summary>
        private bool CheckEnergyModelSettings()
        {
            return EnergyDataSettings.GetFromDocument(StaticRevitData.Application.ActiveUIDocument.Document).AnalysisType == 
                AnalysisMode.ConceptualMassesAndBuildingElements;
        }
    }
}

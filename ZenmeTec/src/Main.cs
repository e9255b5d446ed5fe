/*
 * Starts the add-in command in Revit: prepares cache folders and logging, checks licence and
 * trial, then shows the analysis window and hands further work to Revit's Idling event. Model
 * changes go through the queue that RevitTransactionManager provides: code adds RevitTransaction
 * objects with AddToTransactionQueue, and OnIdling runs them one per idle call. Execute has to run
 * before Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common_Revit.Transactions;
using Common_Revit.Utils.TrialLicence;
using DorneVex.Utils;
using NLog;
using ZenmeTec.Model;
using ZenmeTec.Persistance;
using ZenmeTec.Revit;
using ZenmeTec.Utils.AppSettings;
using ZenmeTec.View;
using ZenmeTec.ViewModels;

namespace ZenmeTec
{
    /// <summary>
    /// The Thermal Analysis command. Behind the licence check it opens the analysis window over the
    /// active document; while the window is open, each time Revit is idle it runs the next queued
    /// transaction and reports a changed selection. Dispose (on closing the window) stops that.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class Main : RevitTransactionManager, IExternalCommand
    {
        private const string TAB_NAME = "ElroRia";

        private UIApplication _application;
        private List<ElementId> _selection = new List<ElementId>();

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _application = commandData.Application;
            Document document = _application.ActiveUIDocument.Document;
            // Logging.Configure below reads AppInit.Instance.CacheFolderName, so the instance must
            // be set first.
            DorneVex.AppInit.Instance = new AppInit();
            Directory.CreateDirectory(PersistenceSettings.RENVOLIN_GLAZING_CACHE_FOLDER);
            Directory.CreateDirectory(Path.GetDirectoryName(PersistenceSettings.RENVOLIN_GLAZING_ANALYSIS_OVERALL_U_VALUES));
            Logging.Configure(AppInit.Instance.CacheFolderName, "ZenmeTec", GAOptions.Instance.Options.DebugLevelLogging ? LogLevel.Debug : LogLevel.Info,
                new List<Assembly> { Assembly.GetExecutingAssembly() });
            Logger log = LogManager.GetCurrentClassLogger();

            try
            {
                Common_Revit.StaticRevitData.Application = _application;
                DorneVex.StaticInit.CurrentVendor = FPModelConstants.VendorNames.ElroRia.ToString();
                // Because of the short-circuit, the trial is checked only once the licence check
                // passes; both must pass to continue.
                if (!new LicenseUtils().CheckForLicense(document.Application.VersionBuild, log) || !Trial.CheckForTrial(log))
                {
                    return Result.Cancelled;
                }

                Constants.ModelName = document.Title;
                Constants.SetCameraInfoDisplay(GAOptions.Instance.Options.ShowCameraInformation);
                FPConvert.IsMetric = document.DisplayUnitSystem == DisplayUnit.METRIC;
                // The panel is null when the tab has no panel with that name; otherwise it stays
                // disabled until Dispose re-enables it.
                RibbonPanel = _application.GetRibbonPanels(TAB_NAME).FirstOrDefault(p => p.Name == AppInit.Instance.RibbonPanelName);
                if (RibbonPanel != null) RibbonPanel.Enabled = false;

                // Queued rather than run here; it runs on the first idle call after the handler
                // below is attached.
                AddToTransactionQueue(new RevitTransaction("Zone display style", app =>
                {
                    GARevitDisplayStyles.Instance.CreateAndAssignAVFGAZones(app);
                    GARevitDisplayStyles.Instance.SelectActiveDisplay(app);
                }));
                var mainWindowVM = new MainWindowVM(_application, this, log, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                new MainWindow(mainWindowVM).Show();
                // Attached last, so idle processing starts only when every earlier step succeeded.
                _application.Idling += OnIdling;
            }
            catch (Exception e)
            {
                log.Error(e);
                message = e.Message;
                return Result.Failed;
            }

            return Result.Succeeded;
        }

        public void Dispose()
        {
            // Uses the application saved in Execute, so Dispose must come after a successful
            // Execute.
            _application.Idling -= OnIdling;
            if (RibbonPanel != null) RibbonPanel.Enabled = true;
        }

        private void OnIdling(object sender, IdlingEventArgs e)
        {
            // At most one transaction runs per idle call, so a queue of three needs three idle
            // events to drain.
            if (TransactionQueue.Count > 0)
            {
                RunSingleTransaction(_application, TransactionQueue.Dequeue());
            }

            // With no active document the selection counts as empty. Order matters: going from [5,
            // 7] to [7, 5] fails SequenceEqual and raises the event.
            var selection = _application.ActiveUIDocument?.Selection.GetElementIds().ToList() ?? new List<ElementId>();
            if (!selection.SequenceEqual(_selection))
            {
                _selection = selection;
                RevitSelectedElementsChanged?.Invoke(selection);
            }
        }
    }
}

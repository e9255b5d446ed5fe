/*
 * Starts the add-in as a Revit external command and keeps it running until its window closes. It
 * sets the app-wide singletons, the logger, the unit system and the culture, collects the host and
 * linked documents, and checks the licence and then the trial. It then opens a splash screen and
 * hooks four Revit events. After the splash succeeds, the main view model opens on the UI
 * dispatcher and building-calculation events start toggling a flag. The Idling handler runs queued
 * transactions and tracks selection changes while that flag is clear, and closing or disposal
 * unhooks the handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using DorneVex;
using DorneVex.Base;
using DorneVex.Model.CacheModels;
using DorneVex.Utils;
using DorneVex.Utils.Attributes;
using DorneVex.Utils.CacheUtils;
using Common_Revit;
using Common_Revit.Enums;
using Common_Revit.Model;
using Common_Revit.Transactions;
using Common_Revit.Utils.TrialLicence;
using CyreNia.Utils.BuildingAnalyze;
using CyreNia.ViewModel;
using NLog;
using CyreNia.Utils;
using LoggerAttribute = DorneVex.Utils.Attributes.LoggerAttribute;
using ElroRia.Utils;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.ViewModel;

namespace CyreNia
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command; model changes go
    /// through TransactionManager's queue, which Application_Idling drains.
    /// </summary>
    [Transaction(TransactionMode.Manual),
     Regeneration(RegenerationOption.Manual),
     Logger]
    public class Main : IExternalCommand
    {
        #region PROPERTIES

        /// <summary>
        /// Assigned only in ConfigureLogger, so anything that logs must run after that call.
        /// </summary>
        private static Logger _logger;

        /// <summary>
        /// Created in SetInit, so an override of SetInit must also create it before Execute checks
        /// the licence.
        /// </summary>
        protected LicenseUtils LicenseUtils;


        private ViewModel.SplashscreenVM _splashscreen;
        private ViewModel.MainVM _mainVM;

        /// <summary>
        /// Snapshot of the Revit selection, taken each time SelectionEnum is set;
        /// Application_Idling diffs the live selection against it to detect changes.
        /// </summary>
        private List<ElementId> _selectionList = new List<ElementId>();
        /// <summary>
        /// TabName and PanelName locate the ribbon panel in Execute; if no such panel exists, First
        /// throws, the catch runs and Execute returns Cancelled.
        /// </summary>
        protected virtual string TabName { get; } = "ElroRia";
        protected virtual string PanelName { get; } = "Analysis";

        private bool _mainWindowInitialized;
        /// <summary>
        /// True between the calculation-started and calculated events; while it is set, Idling and
        /// DocumentChanged skip their work.
        /// </summary>
        private bool _calculatingBuilding;

        /// <summary>
        /// Set by OnDisposed; the next Idling tick unhooks the Revit events and clears it, because
        /// OnDisposed has no UIApplication to unhook from.
        /// </summary>
        private bool _appClosing;

        private RevitSelectionEnum _selectionEnum;

        public RevitTransactionManager TransactionManager { get; set; }

        public RevitSelectionEnum SelectionEnum
        {
            get => _selectionEnum;
            // Every assignment, even of the same value, re-snapshots the selection and raises
            // RevitSelectedElementsChanged; it needs TransactionManager and
            // StaticRevitData.Application already set, as Execute does before hooking Idling.
            set
            {
                _selectionEnum = value;
                _selectionList = StaticRevitData.Application.ActiveUIDocument?.Selection.GetElementIds().ToList() ?? new List<ElementId>();
                TransactionManager.RevitSelectedElementsChanged?.Invoke(_selectionList);
            }
        }

        #endregion

        #region METHODS

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                // Must run first, because AppInit.Instance supplies CachePath just below.
                SetInit();

                SetNavigationAssemblies();
                if (!Directory.Exists(AppInit.Instance.CachePath))
                    Directory.CreateDirectory(AppInit.Instance.CachePath);

                // Needs NavigationService.Instance.LocalAssembly, which SetNavigationAssemblies
                // has just set.
                ConfigureLogger();
                var activeView3d = RevitUtils.GetActiveView3D(commandData.Application.ActiveUIDocument.Document);
                if (activeView3d == null)
                {
                    MessageBox.Show(Properties.Resources.PleaseSelect3dView, Properties.Resources.ActiveViewIsNot3D, MessageBoxButton.OK, MessageBoxImage.Error);
                    return Result.Failed;
                }

                // The saved setting wins; when it is null, the document's display unit system
                // decides, so a METRIC document gives IsMetric true.
                FPConvert.IsMetric = ApplicationSettingsVM.FirstAppSettingsInit().IsMetric ?? commandData.Application.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC;
                
                SetUiCulture(commandData.Application);

                // Must be set before the Idling handler and the SelectionEnum setter read it.
                StaticRevitData.Application = commandData.Application;
                TransactionManager = new RevitTransactionManager
                {
                    RibbonPanel = commandData.Application.GetRibbonPanels(TabName).First(i =>
                       i.Name == PanelName),
                    Documents = GetFpDocuments(commandData)
                };

                // The trial check runs only if the licence check passes; either failing returns
                // Cancelled before any window opens or event is hooked.
                var validLicence = LicenseUtils.CheckForLicense(commandData.Application.ActiveUIDocument.Document.Application.VersionBuild, _logger);

                if (validLicence)
                {
                    validLicence = Trial.CheckForTrial(_logger);
                }

                if (!validLicence)
                {
                    return Result.Cancelled;
                }

                if (!Directory.Exists(AppInit.Instance.CachePath))
                    Directory.CreateDirectory(AppInit.Instance.CachePath);

                StaticInit.DocumentTitle = commandData.Application.ActiveUIDocument.Document.Title;
                // Stays -1 when the document has no main energy analysis detail model.
                StaticInit.EnergyModelID = EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(commandData.Application.ActiveUIDocument.Document)?.Id.IntegerValue ?? -1;
                // int.Parse throws on a non-numeric version string, which the catch turns into
                // Cancelled.
                StaticInit.RevitApiVersion = int.Parse(commandData.Application.Application.VersionNumber);
                if (StaticInit.DocumentTitle != null) _logger.Info($"Document title: {StaticInit.DocumentTitle}");
                
                if (File.Exists(RefreshUtils.RefreshFileName))
                    File.Delete(RefreshUtils.RefreshFileName);

                // Handlers are attached right after navigation; OnSplashscreenDone detaches them
                // again.
                _splashscreen = NavigationService.Instance.Navigate<ViewModel.SplashscreenVM>(TransactionManager);

                _splashscreen.Disposed += OnDisposed;
                _splashscreen.ProcessDone += OnSplashscreenDone;

                // All four handlers are removed together, either in Idling after disposal or in
                // ViewActivated when the document changes.
                commandData.Application.Idling += Application_Idling;
                commandData.Application.Application.DocumentChanged += Application_DocumentChanged;
                commandData.Application.Application.DocumentClosing += Application_DocumentClosing;
                commandData.Application.ViewActivated += Application_ViewActivated;
                // Disables the add-in's ribbon panel for as long as this session runs.
                TransactionManager.RibbonPanel.Enabled = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                _logger.Error(e);
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Virtual, so a derived command can install a different AppInit, vendor and LicenseUtils
        /// before Execute uses them.
        /// </summary>
        protected virtual void SetInit()
        {
            DorneVex.AppInit.Instance = new ElroRia.AppInit();
            NavigationService.Instance.VersionType = " RC";
            StaticInit.CurrentVendor = FPModelConstants.VendorNames.ElroRia.ToString();
            LicenseUtils = new LicenseUtils();
        }
        
        /// <summary>
        /// The host document gets id 1 and IsMainDocument. Every RevitLinkInstance uses up the next
        /// id even when its document is not loaded and is skipped. For example, the host plus links
        /// A (loaded), B (unloaded) and C (loaded) gives ids 1, 2 and 4. Two instances of the same
        /// link add that document twice.
        /// </summary>
        private List<FPDocument> GetFpDocuments(ExternalCommandData commandData)
        {
            var counter = 1;
            var docs = commandData.Application.ActiveUIDocument.Document;
            var fpDocs = new List<FPDocument>
            {
                new()
                {
                    DocumentId = counter,
                    IsMainDocument = true,
                    Document = docs
                }
            };
            counter++;
            var linkInsFec = new FilteredElementCollector(docs);
            linkInsFec.OfClass(typeof(RevitLinkInstance));

            foreach (var item in linkInsFec)
            {
                if (item is RevitLinkInstance li)
                {
                    // Get the link document from the link instance
                    Document linkedDoc = li.GetLinkDocument();
                    if (linkedDoc != null)
                    {
                        fpDocs.Add(new()
                        {
                            DocumentId = counter,
                            Document = linkedDoc
                        });
                    }
                    counter++;
                }
            }
            return fpDocs.ToList();

        }

        /// <summary>
        /// LocalAssembly comes from the runtime type, so for a subclass in another assembly it
        /// differs from GlobalAssembly, which contains Main. OverallAssembly is loaded only if
        /// LocalAssembly references an assembly named ElroRia.
        /// </summary>
        private void SetNavigationAssemblies()
        {
            NavigationService.Instance.LocalAssembly = Assembly.GetAssembly(GetType());
            NavigationService.Instance.GlobalAssembly = Assembly.GetExecutingAssembly();

            var assembly = NavigationService.Instance.LocalAssembly.GetReferencedAssemblies().FirstOrDefault(i =>
                i.Name == "ElroRia");
            if (assembly != null)
                NavigationService.Instance.OverallAssembly = Assembly.Load(assembly);
        }

        /// <summary>
        /// Detaches from the splash first, so a later splash dispose does not reach OnDisposed. On
        /// failure no main window opens and the Revit handlers stay hooked.
        /// </summary>
        private void OnSplashscreenDone(bool success)
        {
            if (_splashscreen != null)
            {
                _splashscreen.Disposed -= OnDisposed;
                _splashscreen.ProcessDone -= OnSplashscreenDone;
            }

            if (!success) return;

            try
            {
                // Navigation is dispatched to the current window's UI thread; the catch covers
                // only the scheduling, not exceptions raised later inside the lambda.
                NavigationService.Instance.CurrentWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _mainVM = NavigationService.Instance.Navigate<ViewModel.MainVM>(TransactionManager);
                    _mainVM.Disposed += OnDisposed;
                    StaticBuildingData.OnBuildingCalculationStarted += OnCalculationStarted;
                    StaticBuildingData.OnBuildingCalculated += OnDataCalculated;
                    _mainWindowInitialized = true;
                }));
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        private void OnCalculationStarted()
        {
            _calculatingBuilding = true;
        }

        /// <summary>
        /// The success flag is ignored; any finish clears the flag.
        /// </summary>
        private void OnDataCalculated(bool success)
        {
            _calculatingBuilding = false;
        }

        /// <summary>
        /// When closing, this first unhooks the Revit events but still finishes the current tick.
        /// While a calculation runs it does nothing else. Otherwise it runs at most one queued
        /// operation per Idling call, so a backlog spreads over several ticks.
        /// </summary>
        private void Application_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if (_appClosing)
            {
                if (sender is UIApplication uiApp)
                {
                    _appClosing = false;
                    uiApp.Idling -= Application_Idling;
                    uiApp.Application.DocumentChanged -= Application_DocumentChanged;
                    uiApp.Application.DocumentClosing -= Application_DocumentClosing;
                    uiApp.ViewActivated -= Application_ViewActivated;
                }
            }

            if (_calculatingBuilding)
            {
                return;
            }

            if (TransactionManager.TransactionQueue.Count > 0)
            {
                var uiApp = sender as UIApplication;
                var operation = TransactionManager.TransactionQueue.Dequeue();

                if (operation != null)
                {
                    TransactionManager.RunSingleTransaction(uiApp, operation);
                    FpSessionLoggingUtils.Instance.AddSessionOperation(operation.Name);
                }
            }

            // Selection handling: newly added ids reclassify the selection from the added elements
            // alone; removals alone reclassify from what remains. For example, snapshot {1,2} and
            // live {1,2,3} classify from element 3, while live {1} classifies from element 1.
            ICollection<ElementId> elementIds = new List<ElementId>();
            if (StaticRevitData.Application.ActiveUIDocument != null)
                elementIds = StaticRevitData.Application.ActiveUIDocument.Selection.GetElementIds();

            if (elementIds.Count > 0)
            {
                if (StaticRevitData.Application.ActiveUIDocument != null)
                {
                    var elementHashSet = StaticRevitData.Application.ActiveUIDocument.Selection.GetElementIds()
                        .Except(_selectionList).Select(i => StaticRevitData.Application.ActiveUIDocument.Document.GetElement(i));

                    // Materialises the query once so Any and All below do not rerun GetElement.
                    var elementEnumerable = elementHashSet as Element[] ?? elementHashSet.ToArray();
                    if (elementEnumerable.Any())
                    {
                        // FamilyInstance only when every examined element is a FamilyInstance; a
                        // mixed selection becomes Element.
                        SelectionEnum = elementEnumerable.All(i => i is FamilyInstance)
                            ? RevitSelectionEnum.FamilyInstance
                            : RevitSelectionEnum.Element;
                        return;
                    }

                    if (_selectionList.Except(elementIds).Any())
                        SelectionEnum = elementIds.Select(i => StaticRevitData.Application.ActiveUIDocument.Document.GetElement(i)).All(i => i is FamilyInstance)
                            ? RevitSelectionEnum.FamilyInstance
                            : RevitSelectionEnum.Element;
                }
            }
            else if (SelectionEnum != RevitSelectionEnum.NotSelected)
            {
                SelectionEnum = RevitSelectionEnum.NotSelected;
            }
        }

        private void Application_DocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            // Subscribers hear every change, even during a calculation; only activity saving is
            // gated.
            TransactionManager.RevitDocumentChanged?.Invoke(e);
            
            if (_calculatingBuilding)
            {
                return;
            }

            // Saves activity only after the main window has opened and when no calculation is
            // running.
            if(_mainWindowInitialized)
                RefreshUtils.SaveUsersActivity(e);
        }

        /// <summary>
        /// Closes whichever window is open; the main window takes precedence over the splash.
        /// </summary>
        private void Application_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            if (_mainVM != null)
            {
                _mainVM.CloseAddin();
            }
            else
                _splashscreen?.CloseAddin();
        }

        private void Application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                // Compares against the title captured at startup, so activating a view of the same
                // document does nothing.
                if (StaticInit.DocumentTitle != e.Document.Title)
                {
                    // Handlers are removed at once, before the modal prompt, so no further events
                    // reach this instance.
                    uiApp.Idling -= Application_Idling;
                    uiApp.Application.DocumentChanged -= Application_DocumentChanged;
                    uiApp.Application.DocumentClosing -= Application_DocumentClosing;
                    uiApp.ViewActivated -= Application_ViewActivated;


                    var mes = MessageBox.Show(Properties.Resources.ReloadAppQuestion, Properties.Resources.RevitDocumentChanged, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (mes == MessageBoxResult.Yes)
                    {
                        try
                        {
                            // PostCommand queues the reload; Revit runs it after this handler
                            // returns, and the window is closed below whatever the answer.
                            RevitCommandId commandId = RevitCommandId.LookupCommandId(AppInit.Instance.AddinReloadId);
                            uiApp.PostCommand(commandId);
                        }
                        catch (Exception exception)
                        {
                            _logger.Error(exception);
                        }
                    }

                    if (_mainVM != null)
                    {
                        _mainVM.CloseAddin();
                    }
                    else
                        _splashscreen?.CloseAddin();
                }
            }
        }

        /// <summary>
        /// Runs when either view model is disposed. It cannot unhook the Revit events itself, so it
        /// sets _appClosing and the next Idling tick removes them.
        /// </summary>
        private void OnDisposed()
        {
            _appClosing = true;

            if (_splashscreen != null) _splashscreen.Disposed -= OnDisposed;
            if (_mainVM != null)
                _mainVM.Disposed -= OnDisposed;
            
            StaticBuildingData.OnBuildingCalculationStarted -= OnCalculationStarted;
            StaticBuildingData.OnBuildingCalculated -= OnDataCalculated;
            StaticInit.MainView = null;
        }

        private void ConfigureLogger()
        {
            // Logging covers the local assembly plus any referenced assemblies among the four
            // listed names.
            var referencedAssemblies = NavigationService.Instance.LocalAssembly.GetReferencedAssemblies()
                .Where(i => new[] { "DorneVex", "DorneVex_22", "ElroRia", "GlassDatabase" }.Contains(i.Name))
                .ToList();
            
            var assemblyToAdd = new List<Assembly>{ NavigationService.Instance.LocalAssembly };

            foreach (var referencedAssembly in referencedAssemblies)
                assemblyToAdd.Add(Assembly.Load(referencedAssembly));

            var appSettings = CacheBase<ApplicationSettingsCacheManager, ApplicationSettingsCacheModel>.Instance.GetCache();
            // Defaults to Info; Debug is used only when cached settings exist and request Debug.
            var logLevel = LogLevel.Info;
            if (appSettings != null)
            {
                logLevel = appSettings.LoggerSettings == DorneVex.Enums.LoggerSettingsEnum.Debug
                    ? LogLevel.Debug
                    : LogLevel.Info;
            }

            Logging.Configure(AppInit.Instance.CacheFolderName, "ZallaTia", logLevel, assemblyToAdd);
            _logger = LogManager.GetCurrentClassLogger();
            _logger.Info("Logging config complete.");
        }

        private void SetUiCulture(UIApplication application)
        {
            // GetCultureInfo throws on an unrecognised code; Execute's catch then returns
            // Cancelled.
            var languageCode = application.ActiveUIDocument.Document.Application.Language.ToLanguageCode();
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
        }

        #endregion
    }
}

/*
 * Tests the CyreNia command's idling-driven work: energy settings written back through the
 * transaction queue, selection changes passed to the transaction manager, and energy models
 * created and recorded for a soft refresh. The constructor empties the cache folder, makes a
 * document active with masses and building elements analysed, and makes it the manager's main
 * document; StartCommand then wires the command's private handlers to the host events, so each
 * RaiseIdling drives them.
 */
using System.IO;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common_Revit;
using Common_Revit.Model;
using Common_Revit.Transactions;
using CyreNia.Utils.BuildingAnalyze;
using CyreNia.Utils.Objects;
using CyreNia.ViewModel;
using DorneVex;
using ElroRia.Utils.Enums;
using Xunit;

namespace Tests.CyreNia;

public class CyreNiaTests
{
    /// <summary>
    /// Cache folder under the temp path; the constructor deletes and recreates it, so each test
    /// starts without files left by an earlier run.
    /// </summary>
    static readonly string Folder = Path.Combine(Path.GetTempPath(), "CyreNiaTests");

    class TestAppInit : AppInit
    {
        public override string CachePath => Folder;
    }

    // An add-in's refresh (the concept and detailed add-ins derive theirs): soft by default, keeps what it is handed.
    class SoftRefreshUtils : RefreshUtils
    {
        public List<DocumentChangeObject> Changes;
        /// <summary>
        /// Answering Soft means the test's Refresh call with RefreshTypeEnum.Default ends in
        /// BuildingSoftRefresh, which keeps the changes it is handed in Changes; Changes stays null
        /// until then.
        /// </summary>
        public override RefreshTypeEnum RefreshType() => RefreshTypeEnum.Soft;
        protected override void BuildingHardRefresh(BuildingCalculator calculator) { }
        protected override void BuildingSoftRefresh(BuildingCalculator calculator, List<DocumentChangeObject> changes) => Changes = changes;
    }

    readonly Application _application = new Application();
    readonly Document _document;
    readonly UIApplication _uiApplication;
    readonly RevitTransactionManager _transactions;

    public CyreNiaTests()
    {
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        Directory.CreateDirectory(Folder);
        AppInit.Instance = new TestAppInit();
        _document = new Document(_application, "Tower");
        _uiApplication = new UIApplication(_application) { ActiveUIDocument = new UIDocument(_document) };
        StaticRevitData.Application = _uiApplication;
        // Building elements must be part of the analysis for the writer to queue an energy model;
        // the last test switches this to ConceptualMasses to check the opposite.
        EnergyDataSettings.GetFromDocument(_document).AnalysisType = AnalysisMode.ConceptualMassesAndBuildingElements;
        _transactions = new RevitTransactionManager
        {
            Documents = new List<FPDocument> { new() { DocumentId = 1, IsMainDocument = true, Document = _document } }
        };
    }

    // The command as Main.Execute leaves it once the licence gates let it through and the main window is open:
    // its own handlers of the host's idling and document changed events (WPF opens the window, which Mono can't).
    global::CyreNia.Main StartCommand()
    {
        var main = new global::CyreNia.Main { TransactionManager = _transactions };
        // Binds a private instance method of Main to this main object as a delegate of type T, so
        // the host's events call the command's own handler.
        T Handler<T>(string name) where T : Delegate =>
            (T)typeof(global::CyreNia.Main).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).CreateDelegate(typeof(T), main);
        _uiApplication.Idling += Handler<EventHandler<IdlingEventArgs>>("Application_Idling");
        _application.DocumentChanged += Handler<EventHandler<DocumentChangedEventArgs>>("Application_DocumentChanged");
        typeof(global::CyreNia.Main).GetField("_mainWindowInitialized", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, true);
        return main;
    }

    [Fact]
    public void EnergyModelSettingsAreWrittenBackByATransactionCommittedOnIdlingThatAlsoFollowsTheSelection()
    {
        // The resolution is stored as 1.0 and shown by the view model as 304.8, one foot in
        // millimetres; 609.6 must therefore be written back as 2.0.
        var resolution = EnergyDataSettings.GetFromDocument(_document)
            .AddParameter(BuiltInParameter.ENERGY_SETTINGS_ANALYTICAL_SURFACE_RESOLUTION, 1.0);
        var wall = _document.Add(new Wall());
        StartCommand();
        List<ElementId> selected = null;
        _transactions.RevitSelectedElementsChanged = ids => selected = ids;

        var settings = new EnergyModelSettingsVM(_transactions);
        Assert.Equal(304.8, settings.CurrentResolution, 6);
        settings.CurrentResolution = 609.6;
        settings.OkCommand.Execute(null);
        // OkCommand only queues the change: the parameter keeps 1.0 until the next idle.
        Assert.Equal(1.0, resolution.AsDouble());

        _uiApplication.ActiveUIDocument.Selection.SetElementIds(new[] { wall.Id });
        // One idle both commits the queued settings transaction and reports the selection just
        // set.
        _uiApplication.RaiseIdling();

        Assert.Equal(2.0, resolution.AsDouble(), 9);
        Assert.Empty(_transactions.TransactionQueue);
        Assert.Equal(new[] { wall.Id }, selected);
    }

    [Fact]
    public void ASelectionThatLosesSomeOfItsElementsIsFollowedOnIdling()
    {
        var wall = _document.Add(new Wall());
        var other = _document.Add(new Wall());
        StartCommand();
        List<ElementId> selected = null;
        _transactions.RevitSelectedElementsChanged = ids => selected = ids;

        _uiApplication.ActiveUIDocument.Selection.SetElementIds(new[] { wall.Id, other.Id });
        _uiApplication.RaiseIdling();
        // The first idle reports both walls; a selection that only loses an element must still
        // count as changed on the second idle.
        _uiApplication.ActiveUIDocument.Selection.SetElementIds(new[] { wall.Id });
        _uiApplication.RaiseIdling();

        Assert.Equal(new[] { wall.Id }, selected);
    }

    [Fact]
    public void EnergyModelQueuedByTheWriterIsCreatedOnIdlingAndRecordedForTheSoftRefresh()
    {
        StartCommand();
        bool? refreshAvailable = null;
        RefreshUtils.RefreshAvailabilityChanged = available => refreshAvailable = available;
        var writer = new BuildingWriter<RevitExporter>(_transactions, NLog.LogManager.GetCurrentClassLogger());
        var models = new List<EnergyAnalysisDetailModel>();

        // Each call queues one transaction that hands its model to models.Add when an idle runs
        // it; creating the second model deletes the first, which is why models[0] is no longer
        // valid.
        writer.CreateEnergyModel(models.Add);
        _uiApplication.RaiseIdling();
        writer.CreateEnergyModel(models.Add);
        _uiApplication.RaiseIdling();

        Assert.Equal(2, models.Count);
        Assert.False(models[0].IsValidObject);
        Assert.Same(models[1], EnergyAnalysisDetailModel.GetMainEnergyAnalysisDetailModel(_document));
        Assert.Equal(models[1].Id.IntegerValue, StaticInit.EnergyModelID);
        Assert.True(refreshAvailable);

        var refresh = new SoftRefreshUtils();
        refresh.Refresh(null, RefreshTypeEnum.Default);
        // Changes come in the order they happened: first model added, second added, then the first
        // deleted, all under the committed "Create a detailed Energy Model" transaction.
        Assert.Equal(new[]
            {
                (models[0].Id.IntegerValue, UserOperationTypeEnum.Added),
                (models[1].Id.IntegerValue, UserOperationTypeEnum.Added),
                (models[0].Id.IntegerValue, UserOperationTypeEnum.Deleted)
            },
            refresh.Changes.Select(i => (i.ElementId, i.UserOperationType)));
        Assert.All(refresh.Changes, i => Assert.Equal(("Create a detailed Energy Model", UndoOperation.TransactionCommitted), (i.TransactionName, i.TransactionType)));

        refresh.ClearRefreshFileData();
        Assert.False(refreshAvailable);
        Assert.Empty(refresh.UserDocumentChanges());
    }

    [Fact]
    public void WriterQueuesNoEnergyModelWhenTheSettingsLeaveOutBuildingElements()
    {
        EnergyDataSettings.GetFromDocument(_document).AnalysisType = AnalysisMode.ConceptualMasses;
        var answered = false;

        // With masses only, CreateEnergyModel answers null at once, before any idle, and queues
        // nothing.
        new BuildingWriter<RevitExporter>(_transactions, NLog.LogManager.GetCurrentClassLogger())
            .CreateEnergyModel(model => answered = model == null);

        Assert.True(answered);
        Assert.Empty(_transactions.TransactionQueue);
    }
}

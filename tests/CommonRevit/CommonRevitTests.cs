/*
 * Tests shared Revit helpers against documents built in memory: a transaction manager that runs
 * its queued transactions from the host's idling event, the trial check against licence data, and
 * reads of levels, the active 3D view, compass angles and a window type's glass values. Open makes
 * a test's document active and sets the static StaticRevitData.Application before the code under
 * test runs.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common_Revit;
using Common_Revit.Transactions;
using Common_Revit.Utils.TrialLicence;
using DorneVex.UserManagement;
using NLog;
using Xunit;

namespace Tests.CommonRevit;

public class CommonRevitTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own Application and no
    /// DocumentChanged handler carries over to another test.
    /// </summary>
    readonly Application _application = new Application();

    UIApplication Open(Document document)
    {
        var uiApplication = new UIApplication(_application) { ActiveUIDocument = new UIDocument(document) };
        StaticRevitData.Application = uiApplication;
        return uiApplication;
    }

    [Fact]
    public void QueuedOperationsRunOnePerIdleInsideATransactionAndReportBack()
    {
        var document = new Document(_application, "Queue");
        // The wall's base offset starts at 0.0, so reading 1.5 after the first idle shows that the
        // action ran and was committed.
        var offset = document.Add(new Wall()).AddParameter(BuiltInParameter.WALL_BASE_OFFSET, 0.0);
        var uiApplication = Open(document);
        var manager = new RevitTransactionManager();
        var reports = new List<string>();
        var changes = new List<string>();
        manager.TransactionStarted = name => reports.Add("started " + name);
        manager.TransactionCommited = name => reports.Add("committed " + name);
        manager.TransactionRolledBack = name => reports.Add("rolled back " + name);
        _application.DocumentChanged += (s, e) => changes.AddRange(e.GetTransactionNames());
        // What the add-ins' commands do each time Revit is idle.
        uiApplication.Idling += (s, e) =>
        {
            // At most one transaction is dequeued per idling event, so the two queued items need
            // two RaiseIdling calls.
            if (manager.TransactionQueue.Count > 0)
                manager.RunSingleTransaction((UIApplication)s, manager.TransactionQueue.Dequeue());
        };

        manager.AddToTransactionQueue(new RevitTransaction("Raise the wall", app => offset.Set(1.5)));
        manager.AddToTransactionQueue(new RevitTransaction("Fail", app => throw new InvalidOperationException()));
        Assert.Empty(reports);

        uiApplication.RaiseIdling();
        Assert.Equal(new[] { "started Raise the wall", "committed Raise the wall" }, reports);
        Assert.Equal(1.5, offset.AsDouble());
        // DocumentChanged names only the committed transaction, and the failing one is still
        // waiting in the queue.
        Assert.Equal(new[] { "Raise the wall" }, changes);
        Assert.Single(manager.TransactionQueue);

        uiApplication.RaiseIdling();
        // The exception thrown by the second action does not escape RaiseIdling: it is reported as
        // a rollback, and IsTransactionRunning is false again afterwards.
        Assert.Equal("rolled back Fail", reports.Last());
        Assert.Empty(manager.TransactionQueue);
        Assert.False(manager.IsTransactionRunning);
    }

    [Fact]
    public void TrialRefusesAModelItDoesNotListAndEverythingWithoutLicenceData()
    {
        var log = LogManager.GetLogger("trial");
        var sample = new Document(_application, "Sample");
        var marker = Guid.NewGuid();
        Open(sample);
        Assert.Equal(marker, ProjectMarker.Get(marker, create: true));
        var offers = 0;
        Trial.OfferSampleModels = () => { offers++; return false; };
        try
        {
            UserInfoUtility.Instance.Clear();
            // With no licence data the check fails before any offer of sample models is made.
            Assert.False(Trial.CheckForTrial(log));
            Assert.Equal(0, offers);

            // A trial licence whose only test-model Guid is a fresh random one, which cannot match
            // the marker just set on the sample, so the check offers the sample models once and
            // still fails.
            UserInfoUtility.Instance.LicenseData = new LicenseDataObject
            {
                trial = true,
                test_models = new TestModelsObject { guids = { Guid.NewGuid().ToString() }, download_link = "https://samples.example" }
            };
            Assert.False(Trial.CheckForTrial(log));
            Assert.Equal(1, offers);
        }
        finally
        {
            // UserInfoUtility.Instance is shared by the whole process, so its licence data is
            // cleared even when an assert fails.
            UserInfoUtility.Instance.Clear();
        }
    }

    [Fact]
    public void ABuiltDocumentIsReadForLevelsItsActiveViewOrientationsAndAWindowTypeAsGlass()
    {
        var document = new Document(_application, "Tower");
        // Levels are added out of order (20, 0, 4); FindAndSortLevels must return them by
        // elevation: Ground 0, First 4, Roof 20.
        document.Add(new Level { Name = "Roof", Elevation = 20 });
        document.Add(new Level { Name = "Ground", Elevation = 0 });
        document.Add(new Level { Name = "First", Elevation = 4 });
        var type = document.Add(new FamilySymbol { Name = "Fixed 1200", FamilyName = "Window" });
        type.AddParameter(BuiltInParameter.ANALYTIC_CONSTRUCTION_LOOKUP_TABLE, "Clear double");
        type.AddParameter(BuiltInParameter.ANALYTICAL_HEAT_TRANSFER_COEFFICIENT, 2.8);
        type.AddParameter(BuiltInParameter.ANALYTICAL_SOLAR_HEAT_GAIN_COEFFICIENT, 0.76);
        type.AddParameter(BuiltInParameter.ANALYTICAL_VISUAL_LIGHT_TRANSMITTANCE, 0.81);
        var window = document.Add(new FamilyInstance { Symbol = type });

        Assert.Equal(new[] { "Ground", "First", "Roof" }, RevitUtils.FindAndSortLevels(document).Select(i => i.Name));
        Assert.Null(RevitUtils.FindAndSortLevels(new Document(_application, "Empty")));
        Assert.Same(document.ActiveView, RevitUtils.GetActiveView3D(document));
        // Angles run clockwise from north (+Y): +X gives 90 and (-1, -1) gives 225, with the Z
        // part of 0.5 not changing it; a vertical vector gives 0.
        Assert.Equal(90, RevitUtils.GetAngleToNorth(new XYZ(1, 0, 0)), 6);
        Assert.Equal(225, RevitUtils.GetAngleToNorth(new XYZ(-1, -1, 0.5)), 6);
        Assert.Equal(0, RevitUtils.GetAngleToNorth(XYZ.BasisZ));

        var glass = Common_Revit.Extensions.FamilyInstanceToGlass(window);
        Assert.Equal("Clear double", glass.name);
        Assert.Equal(2.8, glass.uv);
        Assert.Equal(0.76, glass.shgc.Single().value);
        Assert.Equal(0.81, glass.vlt);
    }
}

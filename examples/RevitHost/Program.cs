// Does the Revit host's part, with the Revit stand-in (stubs/RevitAPI): starts the ribbon application as Revit does
// at start-up, then starts each command on a small document as Revit does when its button is pressed, idling between.
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

namespace RevitHost;

internal static class Program
{
    private static void Main()
    {
        var application = new Application();
        var document = BuildDocument(application);
        var uiApplication = new UIApplication(application) { ActiveUIDocument = new UIDocument(document) };

        Start("SyriVo.AppRB.OnStartup", () =>
        {
            var ribbon = new SyriVo.AppRB();
            try
            {
                return ribbon.OnStartup(new UIControlledApplication(uiApplication)).ToString();
            }
            finally
            {
                foreach (var panel in uiApplication.GetRibbonPanels(ribbon.TabName))
                {
                    Console.WriteLine($"  tab {ribbon.TabName}, panel {panel.Name}");
                    foreach (var button in panel.GetItems().OfType<PushButton>())
                        Console.WriteLine($"    button {button.Name} \"{button.ItemText}\": {button.ClassName} in {button.AssemblyName}");
                }
            }
        });

        Execute("CyreNia.Main", () => new CyreNia.Main(), uiApplication);
        Execute("ElroRia_Concept.Main", () => new ElroRia_Concept.Main(), uiApplication);
        Execute("ElsaFen.Main", () => new ElsaFen.Main(), uiApplication);
        Execute("ZenmeTec.Main", () => new ZenmeTec.Main(), uiApplication);
        Execute("ObnoNix.Main", () => new ObnoNix.Main(), uiApplication);

        Start("closing the document", () =>
        {
            document.Close();
            return "closed";
        });
    }

    // A command started by its button, then Revit idles.
    private static void Execute(string name, Func<IExternalCommand> create, UIApplication uiApplication)
    {
        Start(name + ".Execute", () =>
        {
            var message = "";
            var result = create().Execute(new ExternalCommandData { Application = uiApplication }, ref message, new ElementSet());
            return $"{result}, message \"{message}\"";
        });
        Start("idling after " + name, () =>
        {
            uiApplication.RaiseIdling();
            return "done";
        });
    }

    private static void Start(string step, Func<string> run)
    {
        Console.WriteLine(step);
        try
        {
            Console.WriteLine("  " + run());
        }
        catch (Exception e)
        {
            Console.WriteLine($"  stopped at {step}: {e.GetType().FullName}: {e.Message}");
            // Where it was thrown, unless it is this program's own call (the add-in's method did not even load).
            var frame = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => !l.StartsWith("at RevitHost."));
            if (frame != null) Console.WriteLine("  " + frame.Split(new[] { " [" }, 2, StringSplitOptions.None)[0]);
        }
    }

    // A project with its active 3D view, a level, four 10 ft high walls around a 30 ft x 20 ft room, a window in
    // each long wall, and the energy model Revit derives from them: one space, its surfaces and the two openings.
    private static Document BuildDocument(Application application)
    {
        var document = new Document(application, "Example house");
        var level = document.Add(new Level { Name = "Level 1", Elevation = 0 });
        document.Add(new WallType { Name = "Exterior - 300mm", Kind = WallKind.Basic, Function = WallFunction.Exterior });
        var windowType = document.Add(new FamilySymbol { FamilyName = "Fixed", Name = "1200 x 1500", Category = new Category(BuiltInCategory.OST_Windows) });

        var corners = new[] { new XYZ(0, 0, 0), new XYZ(30, 0, 0), new XYZ(30, 20, 0), new XYZ(0, 20, 0) };
        var energyModel = EnergyAnalysisDetailModel.Create(document, new EnergyAnalysisDetailModelOptions { EnergyModelType = EnergyModelType.BuildingElement });
        var space = document.Add(new EnergyAnalysisSpace { Name = "Room 1", Volume = 30 * 20 * 10, Boundary = new[] { new Polyloop(corners) } });
        for (var i = 0; i < corners.Length; i++)
        {
            var start = corners[i];
            var end = corners[(i + 1) % corners.Length];
            var wall = Wall.Create(document, Line.CreateBound(start, end), level.Id, false);
            wall.AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, 10.0);
            var surface = document.Add(new EnergyAnalysisSurface { Name = $"Wall {i + 1}", Type = gbXMLSurfaceType.ExteriorWall, Space = space });
            if (i % 2 == 1) continue;

            var window = document.Add(new FamilyInstance { Host = wall, Symbol = windowType, LevelId = level.Id, Location = new LocationPoint(0.5 * (start + end)) });
            window.AddParameter(BuiltInParameter.FAMILY_WIDTH_PARAM, 4.0);
            window.AddParameter(BuiltInParameter.FAMILY_HEIGHT_PARAM, 5.0);
            window.AddParameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, 3.0);
            document.Add(new EnergyAnalysisOpening { Name = $"Window {i / 2 + 1}", OpeningType = EnergyAnalysisOpeningType.Window, Surface = surface });
        }
        document.Add(new EnergyAnalysisSurface { Name = "Roof", Type = gbXMLSurfaceType.Roof, Space = space });
        document.Add(new EnergyAnalysisSurface { Name = "Floor", Type = gbXMLSurfaceType.SlabOnGrade, Space = space });
        return document;
    }
}

/*
 * Checks the DorneVex model layer: JSON mapping of glass and code-limit records, depth-limited
 * cloning of checkable models, compass orientation arithmetic, tri-state checking through surface
 * tree groups, LiteDB storage of overall U-values and the session log stage aliases. The nested
 * Element class is a small checkable tree that the clone and tree tests build fresh each time, so
 * no test shares state with another.
 */
using System.ComponentModel;
using System.IO;
using DorneVex.Enums;
using DorneVex.Model;
using DorneVex.Model.Persistence;
using DorneVex.Objects;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.DorneVex;

public class ModelTests
{
    /// <summary>
    /// Minimal FPCheckableModel with a child list and a back-reference to its parent, so cloning
    /// meets both a nested list and a parent cycle.
    /// </summary>
    class Element : FPCheckableModel
    {
        public string Name { get; set; }
        public Orientation Orientation { get; set; }
        public List<Element> Children { get; set; } = [];
        public Element Parent { get; set; }
    }

    [Fact]
    public void GlassModelReadsAndWritesTheGlassServiceNames()
    {
        const string json = """
            {"_id":"g1","_v":2,"name":"Low-e","uv":1.1,"vlt":0.7,"epd":false,"custom_data":true,"source":"api",
             "shgc":[{"angle":0,"value":0.39},{"angle":60,"value":0.3}],
             "vendor":[{"_id":"v1","name":"Generic"}],"product_url":[{"url":"https://glass.example/1"}]}
            """;

        var glass = JsonConvert.DeserializeObject<GlassModel>(json);

        Assert.Equal(("g1", 1.1, 0.7, true), (glass._id, glass.uv, glass.vlt, glass.custom_data));
        Assert.Equal(0.39, glass.shgc.First(i => i.angle == 0).value);
        Assert.Equal(("v1", "Generic", "https://glass.example/1"), (glass.vendor[0]._id, glass.vendor[0].name, glass.product_url[0].url));
        // Serializing back with nulls skipped must reproduce the input token for token, which
        // holds only if every key, including _id and _v, maps to a property of the same name and
        // back.
        Assert.True(JToken.DeepEquals(JObject.Parse(json), JObject.Parse(JsonConvert.SerializeObject(glass, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }))));
    }

    [Fact]
    public void CodeThermalModelKeepsALimitTheCodeDoesNotSetAsNull()
    {
        var code = JsonConvert.DeserializeObject<CodeThermalModel>("""{"type":"t","name":"ASHRAE","year":"2019","usage":"office","roof":0.18,"floor":null,"wall":0.26,"glass":1.6,"percent_glazing":40}""");

        // floor arrives as JSON null and must stay null rather than become 0, so a limit the code
        // does not set stays distinct from a zero limit.
        Assert.Equal((0.18, null, 40), (code.roof, code.floor, code.percent_glazing));
    }

    [Fact]
    public void CloneCopiesDownToTheDepthAndKeepsTheShape()
    {
        var root = new Element { Name = "wall", Orientation = new Orientation(90) };
        var child = new Element { Name = "window", Parent = root };
        child.Children.Add(new Element { Name = "pane" });
        root.Children.Add(child);
        // The handler throws on any notification, so setting IsChecked on the copy below fails the
        // test if the clone carried this subscriber over.
        root.PropertyChanged += (_, _) => throw new InvalidOperationException("the copy kept a subscriber");

        // Depth 2 copies the root and its direct children only: the grandchild is expected to be
        // the same instance in both trees, and the copied child's Parent must point at the new
        // root, not the original.
        var copy = root.Clone<Element>(2);
        copy.Children[0].Name = "door";
        copy.Orientation.Number = OrientationEnum.S;
        copy.IsChecked = true;

        Assert.Equal(("window", OrientationEnum.E), (root.Children[0].Name, root.Orientation.Number));
        Assert.NotSame(root.Children, copy.Children);
        Assert.Same(copy, copy.Children[0].Parent);
        Assert.Same(root.Children[0].Children[0], copy.Children[0].Children[0]);
    }

    [Fact]
    public void OrientationFollowsTheCompassAndTurnsWithTheTrueNorth()
    {
        // Worked cases: 50° lies in the north-east sector; 350 + 20 wraps to 10, which is north;
        // 10 − 80 wraps from −70 to 290, west-north-west; a Zenith orientation keeps Zenith
        // whatever the turn.
        var northEast = new Orientation(50);
        var turned = new Orientation(350) + 20;
        var roof = new Orientation { Number = OrientationEnum.Zenith } - 30;

        Assert.Equal((OrientationEnum.NE, "North East", "NE"), (northEast.Number, northEast.Name, northEast.ShortString));
        Assert.Equal((10d, OrientationEnum.N), (turned.AngleToNorth, turned.Number));
        Assert.Equal((OrientationEnum.WNW, 290d), ((new Orientation(10) - 80).Number, (new Orientation(10) - 80).AngleToNorth));
        Assert.Equal(OrientationEnum.Zenith, roof.Number);
    }

    [Fact]
    public void SurfaceTreeGroupChecksItsItemsAndShowsTheirState()
    {
        var walls = new[] { new Element(), new Element() };
        var group = new SurfaceTreeObject { Items = [new SurfaceTreeObject { Items = walls }] };
        var changes = new List<string>();
        group.PropertyChanged += (_, e) => changes.Add(e.PropertyName);

        // Checking the outer group is expected to pass the value down through the inner group to
        // both walls.
        group.IsChecked = true;
        Assert.True(walls.All(i => i.IsChecked == true));

        changes.Clear();
        // With one wall unchecked the group turns indeterminate (null) and must raise IsChecked so
        // a bound checkbox updates; once both walls are unchecked it reads false.
        walls[0].IsChecked = false;
        Assert.Null(group.IsChecked);
        Assert.Contains(nameof(SurfaceTreeObject.IsChecked), changes);

        walls[1].IsChecked = false;
        Assert.False(group.IsChecked);
    }

    [Fact]
    public void OverallUValuesAreFoundByTheModelNameInLiteDb()
    {
        using var db = new LiteDatabase(new MemoryStream());
        var col = db.GetCollection<OverallUValues>("OverallUValuesCollection");
        // ModelId serves as the document id, which is why FindById and Update take the model name;
        // UValues is keyed by an integer panel id.
        col.Insert(new OverallUValues { ModelId = "tower.rvt", UValues = new() { [42] = new PanelData { UValue = 1.4, SHGC = 0.3 } } });

        var stored = col.FindById("tower.rvt");
        stored.UValues[42].UValue = 1.2;
        Assert.True(col.Update("tower.rvt", stored));

        Assert.Equal((1.2, 0.3), (col.FindById("tower.rvt").UValues[42].UValue, col.FindById("tower.rvt").UValues[42].SHGC));
    }

    [Fact]
    public void InstanceStagesAreTheSessionStartAndEnd()
    {
        // The start and end stages of an instance are aliases of Initialize and Finish, so either
        // name logs the same value.
        Assert.Equal(SessionLogStage.Initialize, SessionLogStage.InstanceCreateionStart);
        Assert.Equal(SessionLogStage.Finish, SessionLogStage.InstanceDispose);
    }
}

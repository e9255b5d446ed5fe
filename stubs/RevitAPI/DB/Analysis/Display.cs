// Stand-in for the Revit host's API (Autodesk.Revit.DB.Analysis, analysis visualization): not Revit itself, only the
// members this code base calls. Nothing is drawn: a view keeps its result schemas and the handles of its primitives.
namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayColoredSurfaceSettings { }

    public class AnalysisDisplayColorEntry
    {
        public AnalysisDisplayColorEntry(Color c, double value) { }
    }

    public class AnalysisDisplayColorSettings
    {
        public Color MaxColor { get; set; }
        public Color MinColor { get; set; }

        public void SetIntermediateColors(IList<AnalysisDisplayColorEntry> m) { }
    }

    public class AnalysisDisplayLegendSettings
    {
        public int NumberOfSteps { get; set; }
        public bool ShowLegend { get; set; }
    }

    public class AnalysisDisplayStyle : Element
    {
        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document d, string name, AnalysisDisplayColoredSurfaceSettings s,
            AnalysisDisplayColorSettings c, AnalysisDisplayLegendSettings l) => d.Add(new AnalysisDisplayStyle { Name = name });

        public static ElementId FindByName(Document d, string name) =>
            d.Elements.OfType<AnalysisDisplayStyle>().FirstOrDefault(s => s.Name == name)?.Id ?? ElementId.InvalidElementId;
    }

    public class AnalysisResultSchema
    {
        public AnalysisResultSchema(string name, string description) { Name = name; }

        public string Name { get; }
    }

    public class FieldDomainPoints { }

    public class FieldDomainPointsByUV : FieldDomainPoints
    {
        public FieldDomainPointsByUV(IList<UV> points) { }
    }

    public class ValueAtPoint : IDisposable
    {
        public ValueAtPoint(IList<double> values) { }
        public void Dispose() { }
    }

    public class FieldValues : IDisposable
    {
        public FieldValues(IList<ValueAtPoint> values) { }
        public void Dispose() { }
    }

    public class SpatialFieldManager : Element
    {
        private readonly List<AnalysisResultSchema> _results = new List<AnalysisResultSchema>();
        private readonly HashSet<int> _primitives = new HashSet<int>();
        private int _nextPrimitive;

        public bool ResultsVisibleInView { get; set; }

        public static SpatialFieldManager CreateSpatialFieldManager(View v, int numberOfMeasurements) =>
            v.SpatialFieldManager = v.Document.Add(new SpatialFieldManager());

        public static SpatialFieldManager GetSpatialFieldManager(View v) => v?.SpatialFieldManager;

        public IList<int> GetRegisteredResults() => Enumerable.Range(0, _results.Count).ToList();

        public bool IsResultSchemaNameUnique(string name, int resultIndexToSkip) =>
            !_results.Where((s, i) => i != resultIndexToSkip).Any(s => s.Name == name);

        public int RegisterResult(AnalysisResultSchema s)
        {
            _results.Add(s);
            return _results.Count - 1;
        }

        public void SetResultSchema(int idx, AnalysisResultSchema s) => _results[idx] = s;

        public int AddSpatialFieldPrimitive(Face f, Transform t)
        {
            _primitives.Add(_nextPrimitive);
            return _nextPrimitive++;
        }

        public void RemoveSpatialFieldPrimitive(int idx) => _primitives.Remove(idx);

        public void UpdateSpatialFieldPrimitive(int idx, FieldDomainPoints pts, FieldValues vals, int resultIndex)
        {
            if (!_primitives.Contains(idx)) throw new ArgumentException("No such primitive.", nameof(idx));
        }
    }
}

// Stand-in for the Revit host's API (Autodesk.Revit.DB.ExtensibleStorage): not Revit itself, only the members this
// code base calls. Schemas live for the session, as in Revit; entities are kept on their elements.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema : IDisposable
    {
        private static readonly Dictionary<Guid, Schema> Schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid) { GUID = guid; Schemas[guid] = this; }

        internal Guid GUID { get; }

        public static Schema Lookup(Guid g) => Schemas.TryGetValue(g, out var s) ? s : null;

        public void Dispose() { }
    }

    public class SchemaBuilder : IDisposable
    {
        private readonly Guid _guid;

        public SchemaBuilder(Guid g) { _guid = g; }

        public SchemaBuilder SetSchemaName(string n) => this;

        public FieldBuilder AddSimpleField(string name, Type t) => new FieldBuilder();

        public Schema Finish() => new Schema(_guid);

        public void Dispose() { }
    }

    public class FieldBuilder { }

    public class Entity : IDisposable
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Entity(Schema s) { Schema = s; }

        internal Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public T Get<T>(string fieldName) => _values.TryGetValue(fieldName, out var v) ? (T)v : default;

        public void Set<T>(string fieldName, T value) => _values[fieldName] = value;

        public void Dispose() { }
    }

    public class DataStorage : Element
    {
        public static DataStorage Create(Document d) => d.Add(new DataStorage());
    }

    // Elements holding an entity of the schema.
    public class ExtensibleStorageFilter : ElementFilter
    {
        private readonly Guid _schema;

        public ExtensibleStorageFilter(Guid schemaGuid) { _schema = schemaGuid; }

        internal override bool Passes(Element e) => e.HasEntity(_schema);
    }
}

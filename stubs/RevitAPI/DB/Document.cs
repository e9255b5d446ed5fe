// Stand-in for the Revit host's API (Autodesk.Revit.DB document, transactions, collectors): not Revit itself, only the
// members this code base calls. The document is an in-memory list of elements that the host fills.
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    internal enum DocumentChange { Added, Modified, Deleted }

    public class Document : IDisposable
    {
        private readonly Dictionary<ElementId, Element> _elements = new Dictionary<ElementId, Element>();
        private readonly List<FailureMessage> _warnings = new List<FailureMessage>();
        private readonly Dictionary<DocumentChange, List<ElementId>> _changes = new Dictionary<DocumentChange, List<ElementId>>();
        private int _nextId = 1;
        private bool _inTransaction;

        // The host's side: a new project of the application, with its project information, site and an active 3D view.
        public Document(Application application, string title)
        {
            Application = application;
            Title = title;
            Create = new Creation.Document(this);
            ProjectInformation = Add(new ProjectInfo());
            SiteLocation = Add(new SiteLocation());
            ActiveView = Add(new View3D { Name = "{3D}" });
            ActiveView.SunAndShadowSettings = Add(new SunAndShadowSettings());
        }

        // The host's side: puts an element in the document and gives it a new id.
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(_nextId++);
            element.Document = this;
            _elements.Add(element.Id, element);
            Track(element, DocumentChange.Added);
            return element;
        }

        // The host's side: closes the document, telling the application first.
        public void Close() => Application.OnDocumentClosing();

        // In the order of their ids, as Revit's collectors give them.
        internal IEnumerable<Element> Elements => _elements.Values.OrderBy(e => e.Id);

        public View ActiveView { get; set; }
        public Application Application { get; }
        public Creation.Document Create { get; }
        public DisplayUnit DisplayUnitSystem { get; set; }
        public bool IsFamilyDocument { get; set; }
        public string PathName { get; set; } = "";
        public ProjectInfo ProjectInformation { get; }
        public SiteLocation SiteLocation { get; }
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();

        public bool LoadFamily(string filename, IFamilyLoadOptions options, out Family family)
        {
            family = System.IO.File.Exists(filename) ? Add(new Family { Name = System.IO.Path.GetFileNameWithoutExtension(filename) }) : null;
            return family != null;
        }
        public string Title { get; set; }

        // Deletes the element and the elements that depend on it (the instances it hosts).
        public ICollection<ElementId> Delete(ElementId id)
        {
            var element = GetElement(id);
            if (element == null) return new List<ElementId>();
            var ids = element.GetDependentElements(null);
            foreach (var e in ids.Select(GetElement).ToList())
            {
                _elements.Remove(e.Id);
                e.Deleted = true;
                Track(e, DocumentChange.Deleted);
            }
            return ids;
        }

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id, out var e) ? e : null;

        public Element GetElement(Reference r) => GetElement(r.ElementId);

        // The host adds the document's warnings to this list.
        public IList<FailureMessage> GetWarnings() => _warnings;

        public void Regenerate() { }

        public void Dispose() { }

        internal void Begin()
        {
            _inTransaction = true;
            foreach (DocumentChange c in Enum.GetValues(typeof(DocumentChange))) _changes[c] = new List<ElementId>();
        }

        internal void Track(Element e, DocumentChange change)
        {
            if (!_inTransaction || _changes[change].Contains(e.Id)) return;
            if (change == DocumentChange.Modified && _changes[DocumentChange.Added].Contains(e.Id)) return;
            _changes[change].Add(e.Id);
        }

        // A committed transaction that changed something raises Application.DocumentChanged.
        internal void End(string name, bool committed)
        {
            _inTransaction = false;
            if (committed && _changes.Values.Any(c => c.Any()))
                Application.OnDocumentChanged(new DocumentChangedEventArgs(UndoOperation.TransactionCommitted, new[] { name },
                    _changes[DocumentChange.Added], _changes[DocumentChange.Modified], _changes[DocumentChange.Deleted]));
        }
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class Transaction : IDisposable
    {
        private readonly Document _document;
        private readonly string _name;
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document d, string name) { _document = d; _name = name; }

        public TransactionStatus Start()
        {
            _document.Begin();
            return _status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            _status = TransactionStatus.Committed;
            _document.End(_name, true);
            return _status;
        }

        // Ends the transaction; changes already made stay (the stand-in keeps no undo record).
        public TransactionStatus RollBack()
        {
            _status = TransactionStatus.RolledBack;
            _document.End(_name, false);
            return _status;
        }

        public bool HasStarted() => _status != TransactionStatus.Uninitialized;

        public bool HasEnded() => _status == TransactionStatus.Committed || _status == TransactionStatus.RolledBack;

        public void Dispose()
        {
            if (HasStarted() && !HasEnded()) RollBack();
        }
    }

    // OfClass, OfCategory and WherePasses narrow this collector and return it.
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document _document;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document d) { _document = d; }

        // The elements seen in a view: no types.
        public FilteredElementCollector(Document d, ElementId viewId) : this(d) => _filters.Add(e => e is not ElementType);

        public FilteredElementCollector OfClass(Type t) => Where(t.IsInstanceOfType);

        public FilteredElementCollector OfCategory(BuiltInCategory c) => Where(e => e.Category?.Id.IntegerValue == (int)c);

        public FilteredElementCollector WherePasses(ElementFilter f) => Where(f.Passes);

        private FilteredElementCollector Where(Func<Element, bool> filter)
        {
            _filters.Add(filter);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => _document.Elements.Where(e => _filters.All(f => f(e))).ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public abstract class ElementFilter : IDisposable
    {
        internal abstract bool Passes(Element e);
        public void Dispose() { }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory _category;

        public ElementCategoryFilter(BuiltInCategory c) { _category = c; }

        internal override bool Passes(Element e) => e.Category?.Id.IntegerValue == (int)_category;
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;

        public ElementClassFilter(Type t) { _type = t; }

        internal override bool Passes(Element e) => _type.IsInstanceOfType(e);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> _filters;

        public LogicalOrFilter(IList<ElementFilter> filters) { _filters = filters.ToList(); }

        internal override bool Passes(Element e) => _filters.Any(f => f.Passes(e));
    }
}

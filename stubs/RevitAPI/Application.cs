// Stand-in for the Revit host's API (Autodesk.Revit.ApplicationServices, .Creation, .Attributes, .Exceptions):
// not Revit itself, only the members this code base calls.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown = -1, English_USA, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional,
        Japanese, Korean, Russian, Czech, Polish, Hungarian, Brazilian_Portuguese, English_GB
    }

    // The host creates the application and sets its language and version.
    public class Application : IDisposable
    {
        public Creation.Application Create { get; } = new Creation.Application();
        /// <summary>
        /// Language, VersionBuild and VersionNumber can be set in this stub so the host can choose
        /// them. In Revit they are read-only and report the running session.
        /// </summary>
        public LanguageType Language { get; set; } = LanguageType.English_USA;
        public string VersionBuild { get; set; } = "";
        public string VersionNumber { get; set; } = "2024";

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        internal void OnDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(this, e);
        internal void OnDocumentClosing() => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs());

        public void Dispose() { }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CurveArray NewCurveArray() => new CurveArray();
        public Options NewGeometryOptions() => new Options();
    }

    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document) { _document = document; }

        // A hosted instance gets a sill height parameter; its level is the host's when none is given.
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, DB.Structure.StructuralType st)
        {
            var instance = _document.Add(new FamilyInstance
            {
                Symbol = symbol, Host = host, Location = new LocationPoint(location),
                LevelId = level?.Id ?? host?.LevelId ?? ElementId.InvalidElementId
            });
            if (host != null) instance.AddParameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM, 0.0);
            return instance;
        }

        /// <summary>
        /// This stub ignores the sketch plane and never checks the curve against it. Revit draws
        /// the model curve on that plane and throws when the curve does not lie in it.
        /// </summary>
        public ModelCurve NewModelCurve(Curve c, SketchPlane sp) => _document.Add(new ModelCurve { Location = new LocationCurve(c) });

        public ModelCurveArray NewModelCurveArray(CurveArray ca, SketchPlane sp)
        {
            var array = new ModelCurveArray();
            foreach (Curve c in ca) array.Items.Add(NewModelCurve(c, sp));
            return array;
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        /// <summary>
        /// This stub drops the mode. Revit's attribute keeps it in its Mode property.
        /// </summary>
        public TransactionAttribute(TransactionMode mode) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}

namespace Autodesk.Revit.Exceptions
{
    // What Revit throws when the user cancels a pick.
    public class OperationCanceledException : System.OperationCanceledException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation { TransactionCommitted, TransactionUndone, TransactionRedone }

    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly IList<string> _names;
        private readonly ICollection<ElementId> _added, _modified, _deleted;

        internal DocumentChangedEventArgs(UndoOperation operation, IList<string> names,
            ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            Operation = operation; _names = names; _added = added; _modified = modified; _deleted = deleted;
        }

        public UndoOperation Operation { get; }
        public ICollection<ElementId> GetAddedElementIds() => _added.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => _modified.ToList();
        public ICollection<ElementId> GetDeletedElementIds() => _deleted.ToList();
        public IList<string> GetTransactionNames() => _names.ToList();
    }

    public class DocumentClosingEventArgs : EventArgs { }
}

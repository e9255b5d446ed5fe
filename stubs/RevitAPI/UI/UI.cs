// Stand-in for the Revit host's API (Autodesk.Revit.UI, .UI.Events, .UI.Selection): not Revit itself, only the members
// this code base calls. The ribbon keeps what is set on it; the host raises Idling and ViewActivated.
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication : IDisposable
    {
        internal readonly List<RibbonPanel> Panels = new List<RibbonPanel>();

        // The host's side: the running application, with the document the user works on.
        public UIApplication(ApplicationServices.Application application) { Application = application; }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        // The host's side: Revit is idle.
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());

        // The host's side: the user has activated a view of the document.
        public void RaiseViewActivated(Document document) => ViewActivated?.Invoke(this, new ViewActivatedEventArgs(document));

        // Panels of the Add-Ins tab.
        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels(RibbonPanel.AddInsTab);

        public List<RibbonPanel> GetRibbonPanels(string tab) => Panels.Where(p => p.Tab == tab).ToList();

        /// <summary>
        /// This stub lets any non-null id be posted. Revit also returns false when the command
        /// cannot be posted at that moment.
        /// </summary>
        public bool CanPostCommand(RevitCommandId id) => id != null;

        /// <summary>
        /// This stub does nothing here. Revit queues the command to run after the current command
        /// or event handler returns.
        /// </summary>
        public void PostCommand(RevitCommandId id) { }

        public void Dispose() { }
    }

    public class UIControlledApplication
    {
        private readonly UIApplication _application;

        // The host's side: the application at start-up; its ribbon is the UIApplication's.
        public UIControlledApplication(UIApplication application) { _application = application; }

        /// <summary>
        /// This stub adds no tab and keeps no tab name. Revit creates the tab and throws if the
        /// name is already in use.
        /// </summary>
        public void CreateRibbonTab(string tabName) { }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel(tabName, panelName);
            _application.Panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => _application.GetRibbonPanels(tabName);
    }

    public class UIDocument : IDisposable
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public View ActiveView => Document.ActiveView;
        public Selection.Selection Selection { get; }

        /// <summary>
        /// This stub draws nothing, while Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }

        /// <summary>
        /// This stub ignores the ids. Revit changes the view so that the given elements are shown.
        /// </summary>
        public void ShowElements(ICollection<ElementId> ids) { }

        public void Dispose() { }
    }

    public enum PostableCommand { ElementProperties }

    public class RevitCommandId
    {
        private RevitCommandId(string name) { Name = name; }

        public string Name { get; }

        public static RevitCommandId LookupCommandId(string name) => new RevitCommandId(name);

        public static RevitCommandId LookupPostableCommandId(PostableCommand c) => new RevitCommandId(c.ToString());
    }

    public class RibbonPanel
    {
        internal const string AddInsTab = "Add-Ins";
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string tab, string name) { Tab = tab; Name = name; }

        internal string Tab { get; }
        public string Name { get; }
        public bool Enabled { get; set; } = true;

        public RibbonItem AddItem(RibbonItemData d)
        {
            var item = new PushButton((PushButtonData)d);
            _items.Add(item);
            return item;
        }

        public void AddSeparator() { }

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    public abstract class RibbonItemData
    {
        private protected RibbonItemData(string name, string text) { Name = name; Text = text; }

        public string Name { get; }
        public string Text { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public abstract class RibbonItem
    {
        private protected RibbonItem(string name, string text) { Name = name; ItemText = text; }

        public string Name { get; }
        public string ItemText { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }

        public void SetContextualHelp(ContextualHelp h) { }
    }

    public abstract class RibbonButton : RibbonItem
    {
        // Kept as object so that this type loads where there is no WPF.
        private object _largeImage;

        private protected RibbonButton(string name, string text) : base(name, text) { }

        public ImageSource LargeImage { get => (ImageSource)_largeImage; set => _largeImage = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData d) : base(d.Name, d.Text)
        {
            AssemblyName = d.AssemblyName;
            ClassName = d.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public enum ContextualHelpType { Url }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType t, string helpPath) { }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }

    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection : IDisposable
    {
        private readonly Document _document;
        private List<ElementId> _ids = new List<ElementId>();

        internal Selection(Document document) { _document = document; }

        public ICollection<ElementId> GetElementIds() => _ids.ToList();

        public void SetElementIds(ICollection<ElementId> ids) => _ids = ids.ToList();

        // No user to ask: the pick is the first selected element the filter allows (the host selects it first);
        // with none, the pick is cancelled as when the user presses Escape.
        public Reference PickObject(ObjectType t, ISelectionFilter f, string statusPrompt)
        {
            var element = _ids.Select(_document.GetElement).FirstOrDefault(e => e != null && (f == null || f.AllowElement(e)));
            return element != null ? new Reference(element) : throw new Exceptions.OperationCanceledException("The pick was cancelled.");
        }

        public void Dispose() { }
    }
}

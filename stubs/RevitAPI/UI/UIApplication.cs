// Stand-in for the Revit 2026 host API (RevitAPIUI.dll): UI applications, documents, commands, external events and attributes.
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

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

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        public UIDocument ActiveUIDocument => Application?.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument);
        // Revit runs a posted command after the current one returns; nothing runs it here.
        public void PostCommand(RevitCommandId commandId) { }
    }

    public class UIDocument
    {
        private static readonly ConditionalWeakTable<Document, Selection.Selection> selections = new();
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        // One selection per document, so every UIDocument over the same document sees the same ids.
        public Selection.Selection Selection => selections.GetValue(Document, d => new Selection.Selection());
        public View ActiveView { get => Document.ActiveView; set => Document.ActiveView = value; }
        public View ActiveGraphicalView => Document.ActiveView;
        /// <summary>
        /// Does nothing in this stub, whereas Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }
        // The user places nothing here: the prompt ends as on Escape.
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol) => throw new Autodesk.Revit.Exceptions.OperationCanceledException();
    }

    public class PromptForFamilyInstancePlacementOptions { }

    public class UIControlledApplication
    {
        private readonly Application application;
        private readonly Dictionary<DockablePaneId, DockablePane> panes = new();
        public UIControlledApplication(string versionNumber, Application application = null)
        {
            this.application = application ?? new Application();
            ControlledApplication = new ControlledApplication(this.application, versionNumber);
        }
        public ControlledApplication ControlledApplication { get; }
        /// <summary>
        /// This stub makes a fresh random id for each instance, whereas Revit gives the id that the
        /// add-in's manifest declares.
        /// </summary>
        public AddInId ActiveAddInId { get; } = new AddInId(Guid.NewGuid());
        public List<IExternalApplication> LoadedApplications { get; } = new();

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        // Host side: makes the document active and raises ViewActivated.
        public void RaiseViewActivated(Document document)
        {
            application.ActiveDocument = document;
            ViewActivated?.Invoke(new UIApplication(application), new ViewActivatedEventArgs(document));
        }

        // Host side: Revit runs raised external events when it is idle, then raises Idling.
        public void RaiseIdling()
        {
            var uiApplication = new UIApplication(application);
            ExternalEvent.RunPending(uiApplication);
            Idling?.Invoke(uiApplication, new IdlingEventArgs());
        }

        public void CreateRibbonTab(string tabName)
        {
            // The AdWindows ribbon is one per process: a second start with the same tab reuses it.
            if (!Autodesk.Windows.ComponentManager.Ribbon.Tabs.Any(t => t.Id == tabName)) Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, AutomationName = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var tab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabName) ?? throw new ArgumentException("No tab with this name.", nameof(tabName));
            tab.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = new Autodesk.Windows.RibbonPanelSource { Name = panelName } });
            // This panel is not tied to the AdWindows panel added above, so buttons added to it
            // never show up in ComponentManager.Ribbon, unlike in Revit.
            return new RibbonPanel();
        }

        // Revit asks the provider for the pane's content and state when the pane is registered.
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            panes[id] = new DockablePane(data.VisibleByDefault);
        }

        public DockablePane GetDockablePane(DockablePaneId id) => panes.TryGetValue(id, out var pane) ? pane : null;
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted = 0, Pending = 2 }

    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> pending = new();
        private readonly IExternalEventHandler handler;
        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);
        public bool IsPending { get; private set; }

        public ExternalEventRequest Raise()
        {
            if (IsPending) return ExternalEventRequest.Pending;
            IsPending = true;
            pending.Add(this);
            return ExternalEventRequest.Accepted;
        }

        internal static void RunPending(UIApplication application)
        {
            var raised = pending.ToList();
            pending.Clear();
            foreach (var e in raised) { e.IsPending = false; e.handler.Execute(application); }
        }
    }

    public enum PostableCommand { AlignedDimension, ExportReportsSchedule, Filters }

    public class RevitCommandId
    {
        private RevitCommandId() { }
        /// <summary>
        /// This stub ignores the argument, and each call gives a fresh id that names no command,
        /// whereas Revit returns the id of the command asked for.
        /// </summary>
        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new RevitCommandId();
    }
}

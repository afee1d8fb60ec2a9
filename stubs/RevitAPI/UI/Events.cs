// Stand-in for the Revit 2026 host API (RevitAPI.dll, RevitAPIUI.dll): the event arguments of the application and UI events.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs { }
    public class DocumentChangedEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class IdlingEventArgs : EventArgs { }

    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }
}

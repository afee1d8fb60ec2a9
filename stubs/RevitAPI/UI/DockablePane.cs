// Stand-in for the Revit 2026 host API (RevitAPIUI.dll): dockable panes.
using System.Windows;

namespace Autodesk.Revit.UI
{
    public class DockablePaneId
    {
        public DockablePaneId(Guid value) { Guid = value; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is DockablePaneId other && other.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(DockablePaneId a, DockablePaneId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(DockablePaneId a, DockablePaneId b) => !(a == b);
    }

    public class DockablePanes
    {
        public class BuiltInDockablePanes
        {
            // The stand-in's own id for Revit's Properties palette.
        public static DockablePaneId PropertiesPalette { get; } = new DockablePaneId(new Guid("00000000-0000-0000-0000-000000000001"));
        }
    }

    public class DockablePane
    {
        private bool shown;
        internal DockablePane(bool shown) { this.shown = shown; }
        public bool IsShown() => shown;
        /// <summary>
        /// Show and Hide only flip this flag; Revit also shows or hides the pane's window.
        /// </summary>
        public void Show() { shown = true; }
        public void Hide() { shown = false; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public enum DockPosition { Tabbed }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public enum EditorInteractionType { KeepAlive }

    public class EditorInteraction
    {
        public EditorInteractionType InteractionType { get; set; }
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
        public bool VisibleByDefault { get; set; }
        public EditorInteraction EditorInteraction { get; } = new EditorInteraction();
    }
}

// Stand-in for the Revit 2026 host API (RevitAPIUI.dll): Selection, its filter interface and pick options.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element = 1 }

    [Flags]
    public enum ObjectSnapTypes { None = 0 }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private List<ElementId> ids = new();
        // Host side: what the user picks, in order: a Reference for PickObject, an IList<Reference>
        // for PickObjects, an XYZ for PickPoint. A pick with nothing queued is an Escape.
        public Queue<object> Picks { get; } = new();

        public ICollection<ElementId> GetElementIds() => ids.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) { ids = elementIds.ToList(); }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => Next<Reference>();
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => Next<IList<Reference>>();
        public XYZ PickPoint(string statusPrompt) => Next<XYZ>();
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt) => Next<XYZ>();

        private T Next<T>()
        {
            if (Picks.Count == 0 || Picks.Peek() is not T) throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            return (T)Picks.Dequeue();
        }
    }
}

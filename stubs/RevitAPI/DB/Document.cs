// Stand-in for the Revit 2026 host API (RevitAPI.dll): Document and Settings.
namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        private long nextId = 1;
        internal int OpenTransactions;
        public Document() { Settings = new Settings(); ParameterBindings = new BindingMap(this); }
        public string PathName { get; set; } = "";
        public bool IsWorkshared { get; }
        public bool IsFamilyDocument { get; }
        private bool closed;
        public bool IsValidObject => !closed;
        public bool IsModifiable => OpenTransactions > 0;
        public Settings Settings { get; }
        public View ActiveView { get; set; }
        public Autodesk.Revit.ApplicationServices.Application Application { get; set; }
        public BindingMap ParameterBindings { get; }
        public FamilyManager FamilyManager { get; }
        private readonly Units units = new Units();
        private readonly WorksetTable worksetTable = new WorksetTable();
        public IEnumerable<Element> Elements => elements.Values;
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            elements[element.Id] = element;
            ParameterBindings.Attach(element);
            return element;
        }
        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id, out var e) ? e : null;
        /// <summary>
        /// Unlike Revit, this needs no open transaction and removes only this one element, not the
        /// elements that depend on it.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (elementId == null || !elements.Remove(elementId, out var e)) return new List<ElementId>();
            e.Deleted = true;
            return new List<ElementId> { elementId };
        }
        /// <summary>
        /// Does nothing, unlike Revit, which brings the document's elements up to date.
        /// </summary>
        public void Regenerate() { }
        /// <summary>
        /// saveModified is ignored and nothing is saved; Revit saves the changes first when it is
        /// true.
        /// </summary>
        public bool Close(bool saveModified) { closed = true; return true; }
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();
        internal BasePoint ProjectBasePoint { get; } = new BasePoint();
        public Units GetUnits() => units;
        public WorksetTable GetWorksetTable() => worksetTable;
    }

    public class ProjectLocation : Element
    {
        // Host side: the shared coordinates of the project, as the survey point places them.
        public Transform TotalTransform { get; set; } = Transform.Identity;
        public Transform GetTotalTransform() => TotalTransform;
    }

    public class BasePoint : Element
    {
        public XYZ Position { get; set; } = XYZ.Zero;
        public static BasePoint GetProjectBasePoint(Document document) => document.ProjectBasePoint;
    }

    public static class NamingUtils
    {
        public static bool IsValidName(string name) => !string.IsNullOrEmpty(name) && name.IndexOfAny("\\:{}[]|;<>?`~".ToCharArray()) < 0 && !name.Any(char.IsControl);
    }

    public class Settings
    {
        internal Settings() { Categories = new Categories(); }
        public Categories Categories { get; }
    }
}

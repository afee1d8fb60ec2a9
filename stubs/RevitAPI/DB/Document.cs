// Stand-in for the Revit 2026 host API (RevitAPI.dll): Document and Settings.
namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        private long nextId = 1;
        internal int OpenTransactions;
        public Document() { Settings = new Settings(this); ParameterBindings = new BindingMap(this); }
        public string Title { get; set; } = "";
        public string PathName { get; set; } = "";
        public bool IsWorkshared { get; set; }
        public bool IsFamilyDocument { get; set; }
        public bool IsValidObject => true;
        public bool IsModifiable => OpenTransactions > 0;
        public Settings Settings { get; }
        public View ActiveView { get; set; }
        public Autodesk.Revit.ApplicationServices.Application Application { get; set; }
        public BindingMap ParameterBindings { get; }
        public FamilyManager FamilyManager { get; set; }
        public Units Units { get; set; } = new Units();
        public WorksetTable WorksetTable { get; } = new WorksetTable();
        public IEnumerable<Element> Elements => elements.Values;
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.Value.ToString("x8");
            elements[element.Id] = element;
            ParameterBindings.Attach(element);
            return element;
        }
        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id, out var e) ? e : null;
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (elementId == null || !elements.Remove(elementId, out var e)) return new List<ElementId>();
            e.Deleted = true;
            return new List<ElementId> { elementId };
        }
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.ToList().SelectMany(Delete).ToList();
        public void Regenerate() { }
        public bool Close(bool saveModified) => true;
        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation();
        internal BasePoint ProjectBasePoint { get; } = new BasePoint();
        public Units GetUnits() => Units;
        public WorksetTable GetWorksetTable() => WorksetTable;
    }

    public class ProjectLocation : Element
    {
        public Transform GetTotalTransform() => Transform.Identity;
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
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }
}

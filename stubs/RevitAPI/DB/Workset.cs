// Stand-in for the Revit 2026 host API (RevitAPI.dll): worksets.
namespace Autodesk.Revit.DB
{
    public class WorksetId : IEquatable<WorksetId>
    {
        public static WorksetId InvalidWorksetId { get; } = new WorksetId(-1);
        private readonly int value;
        public WorksetId(int id) { value = id; }
        public bool Equals(WorksetId other) => other is not null && other.value == value;
        public override bool Equals(object obj) => Equals(obj as WorksetId);
        public override int GetHashCode() => value;
        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public class Workset
    {
        internal Workset(string name) { Name = name; }
        public string Name { get; set; }
    }

    public class WorksetTable
    {
        private readonly Dictionary<WorksetId, Workset> worksets = new Dictionary<WorksetId, Workset>();
        private WorksetId active = WorksetId.InvalidWorksetId;
        /// <summary>
        /// Revit creates worksets through Workset.Create; this stub adds them here instead and
        /// numbers each new id as the table's count plus one.
        /// </summary>
        public WorksetId AddWorkset(string name) { var id = new WorksetId(worksets.Count + 1); worksets[id] = new Workset(name); return id; }
        public Workset GetWorkset(WorksetId id) => worksets.TryGetValue(id, out var w) ? w : null;
        public WorksetId GetActiveWorksetId() => active;
        public void SetActiveWorksetId(WorksetId id) { active = id; }
    }
}

// Stand-in for the Revit 2026 host API (RevitAPI.dll): worksets.
namespace Autodesk.Revit.DB
{
    public class WorksetId : IEquatable<WorksetId>
    {
        public static WorksetId InvalidWorksetId { get; } = new WorksetId(-1);
        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public bool Equals(WorksetId other) => other is not null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as WorksetId);
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public class Workset
    {
        public Workset(WorksetId id, string name) { Id = id; Name = name; }
        public WorksetId Id { get; }
        public string Name { get; set; }
    }

    public class WorksetTable
    {
        private readonly Dictionary<WorksetId, Workset> worksets = new Dictionary<WorksetId, Workset>();
        private WorksetId active = WorksetId.InvalidWorksetId;
        public Workset AddWorkset(string name) { var w = new Workset(new WorksetId(worksets.Count + 1), name); worksets[w.Id] = w; return w; }
        public Workset GetWorkset(WorksetId id) => worksets.TryGetValue(id, out var w) ? w : null;
        public WorksetId GetActiveWorksetId() => active;
        public void SetActiveWorksetId(WorksetId id) { active = id; }
    }
}

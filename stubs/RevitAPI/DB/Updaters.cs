// Stand-in for the Revit 2026 host API (RevitAPI.dll): dynamic model updaters.
namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        /// <summary>
        /// The GUID is dropped, so the add-in takes no part in UpdaterId equality here, which
        /// compares only the updater GUID.
        /// </summary>
        public AddInId(Guid value) { }
    }

    public class UpdaterId : IEquatable<UpdaterId>
    {
        private readonly Guid UpdaterGuid;
        public UpdaterId(AddInId addInId, Guid updaterGuid) { UpdaterGuid = updaterGuid; }
        public bool Equals(UpdaterId other) => other is not null && other.UpdaterGuid == UpdaterGuid;
        public override bool Equals(object obj) => Equals(obj as UpdaterId);
        public override int GetHashCode() => UpdaterGuid.GetHashCode();
    }

    public enum ChangePriority { FabricationPart }

    public class ChangeType
    {
        internal ChangeType(string kind, ElementId parameterId = null) { Kind = kind; ParameterId = parameterId; }
        internal string Kind { get; }
        internal ElementId ParameterId { get; }
        public override bool Equals(object obj) => obj is ChangeType c && c.Kind == Kind && c.ParameterId == ParameterId;
        public override int GetHashCode() => Kind.GetHashCode();
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeAny() => new ChangeType("Any");
        public static ChangeType GetChangeTypeElementAddition() => new ChangeType("Addition");
        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => new ChangeType("Parameter", parameterId);
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class UpdaterData
    {
        private readonly ICollection<ElementId> added, modified;
        private readonly Dictionary<ElementId, List<ChangeType>> changes;
        public UpdaterData(ICollection<ElementId> added, ICollection<ElementId> modified, Dictionary<ElementId, List<ChangeType>> changes = null)
        {
            this.added = added ?? new List<ElementId>(); this.modified = modified ?? new List<ElementId>();
            this.changes = changes ?? new Dictionary<ElementId, List<ChangeType>>();
        }
        public ICollection<ElementId> GetAddedElementIds() => added;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
        public bool IsChangeTriggered(ElementId id, ChangeType type) => changes.TryGetValue(id, out var list) && list.Contains(type);
    }

    public static class UpdaterRegistry
    {
        private static readonly Dictionary<UpdaterId, IUpdater> updaters = new Dictionary<UpdaterId, IUpdater>();
        private static readonly HashSet<UpdaterId> disabled = new HashSet<UpdaterId>();
        public static void RegisterUpdater(IUpdater updater)
        {
            var id = updater.GetUpdaterId();
            if (updaters.ContainsKey(id)) throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
            updaters[id] = updater;
        }
        /// <summary>
        /// Nothing is stored, so no updater's Execute is ever called here, whereas Revit runs
        /// registered updaters when triggered changes happen.
        /// </summary>
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) { }
        public static void EnableUpdater(UpdaterId id) => disabled.Remove(id);
        public static void DisableUpdater(UpdaterId id) => disabled.Add(id);
    }
}

// Stand-in for the Revit 2026 host API (RevitAPI.dll): ElementId.
namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1L);
        public long Value { get; }
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInParameter parameterId) { Value = (long)parameterId; }
        public ElementId(BuiltInCategory categoryId) { Value = (long)categoryId; }
        public bool Equals(ElementId other) => other is not null && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }
}

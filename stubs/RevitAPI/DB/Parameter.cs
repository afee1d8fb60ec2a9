// Stand-in for the Revit 2026 host API (RevitAPI.dll): Parameter, ParameterSet and definitions.
namespace Autodesk.Revit.DB
{
    public enum StorageType { Integer, Double, String, ElementId }

    public class Parameter
    {
        private object value;
        public Parameter(Definition definition, StorageType storageType) { Definition = definition; StorageType = storageType; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public Element Element { get; internal set; }
        private ElementId id;
        public ElementId Id
        {
            get => id ?? (Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID ? new ElementId(d.BuiltInParameter) : ElementId.InvalidElementId);
            set => id = value;
        }
        /// <summary>
        /// Nothing sets this, so it is always false here and every Set call with the right storage
        /// type succeeds, unlike Revit's read-only built-in parameters.
        /// </summary>
        public bool IsReadOnly { get; }
        public bool IsShared { get; set; }
        public Guid GUID { get; set; }
        public bool HasValue => value != null;
        /// <summary>
        /// Nothing sets this, so AsValueString returns the raw value's ToString without unit
        /// formatting, unlike Revit.
        /// </summary>
        public string ValueString { get; }
        public bool Set(double v) { if (IsReadOnly || StorageType != StorageType.Double) return false; value = v; return true; }
        public bool Set(int v) { if (IsReadOnly || StorageType != StorageType.Integer) return false; value = v; return true; }
        public bool Set(string v) { if (IsReadOnly || StorageType != StorageType.String) return false; value = v; return true; }
        public bool Set(ElementId v) { if (IsReadOnly || StorageType != StorageType.ElementId) return false; value = v; return true; }
        public double AsDouble() => value is double d ? d : 0.0;
        public int AsInteger() => value is int i ? i : 0;
        public string AsString() => value as string;
        internal Parameter Copy() => (Parameter)MemberwiseClone();
        public string AsValueString() => ValueString ?? (StorageType == StorageType.String ? AsString() : value?.ToString());
    }

    public class ParameterSet : IEnumerable<Parameter>
    {
        private readonly List<Parameter> items = new List<Parameter>();
        public bool Insert(Parameter item) { if (items.Contains(item)) return false; items.Add(item); return true; }
        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Definition
    {
        public string Name { get; set; } = "";
        internal ForgeTypeId DataType { get; set; } = new ForgeTypeId();
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter = BuiltInParameter.INVALID) { Name = name; BuiltInParameter = builtInParameter; }
        public BuiltInParameter BuiltInParameter { get; }
        public ElementId Id { get; set; } = ElementId.InvalidElementId;
    }

    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name, Guid guid) { Name = name; GUID = guid; }
        public Guid GUID { get; }
    }
}

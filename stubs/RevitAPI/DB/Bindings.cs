// Stand-in for the Revit 2026 host API (RevitAPI.dll): shared parameter files, bindings and parameter elements.
namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        /// <summary>
        /// Unlike Revit, which reads the shared parameter file, this stub ignores filename and
        /// starts with no groups, so no group or definition is ever read from or written to a file.
        /// </summary>
        public DefinitionFile(string filename) { }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public class DefinitionGroups
    {
        private readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
        public DefinitionGroup Create(string name)
        {
            if (items.Any(g => g.Name == name)) throw new Autodesk.Revit.Exceptions.ArgumentException("A group with this name already exists.");
            var g = new DefinitionGroup(name); items.Add(g); return g;
        }
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions
    {
        /// <summary>
        /// The new definition is returned but not kept in this collection, and the description,
        /// modifiability and hide-when-empty options are dropped; Revit stores it in the group's
        /// file.
        /// </summary>
        public Definition Create(ExternalDefinitionCreationOptions options) =>
            new ExternalDefinition(options.Name, options.GUID == Guid.Empty ? Guid.NewGuid() : options.GUID) { DataType = options.Type };
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { Name = name; Type = dataType; }
        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid GUID { get; set; }
        public bool UserModifiable { get; set; } = true;
        public bool HideWhenNoValue { get; set; }
        public string Description { get; set; } = "";
    }

    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class BindingMap
    {
        private readonly Document document;
        private readonly List<KeyValuePair<Definition, Binding>> items = new List<KeyValuePair<Definition, Binding>>();
        internal BindingMap(Document document) { this.document = document; }
        public bool Insert(Definition key, Binding item, ForgeTypeId groupId)
        {
            if (key is ExternalDefinition ext)
            {
                var spe = document.Elements.OfType<SharedParameterElement>().FirstOrDefault(e => e.GuidValue == ext.GUID)
                    ?? document.AddElement(new SharedParameterElement(ext));
                key = spe.GetDefinition();
            }
            if (items.Any(p => p.Key == key)) return false;
            items.Add(new KeyValuePair<Definition, Binding>(key, item));
            foreach (var e in document.Elements.ToList()) Attach(e);
            return true;
        }
        public bool ReInsert(Definition key, Binding item)
        {
            int i = items.FindIndex(p => p.Key == key);
            if (i < 0) return false;
            items[i] = new KeyValuePair<Definition, Binding>(key, item);
            foreach (var e in document.Elements.ToList()) Attach(e);
            return true;
        }
        internal void Attach(Element element)
        {
            foreach (var p in items)
                if (p.Value is ElementBinding b && element.Category != null && b.Categories.Contains(element.Category)
                    && document.GetElement(((InternalDefinition)p.Key).Id) is SharedParameterElement spe && element.get_Parameter(spe.GuidValue) == null)
                    element.AddParameter(new Parameter(p.Key, spe.StorageType) { IsShared = true, GUID = spe.GuidValue, Id = spe.Id });
        }
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(items.ToList());
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, Binding>> items;
        private int index = -1;
        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { this.items = items; }
        public bool MoveNext() => ++index < items.Count;
        public Definition Key => items[index].Key;
        public object Current => items[index].Value;
    }

    public class ParameterElement : Element
    {
        private readonly InternalDefinition definition;
        public ParameterElement(InternalDefinition definition) { this.definition = definition; Name = definition.Name; }
        public InternalDefinition GetDefinition() { definition.Id = Id; return definition; }
    }

    public class SharedParameterElement : ParameterElement
    {
        public SharedParameterElement(ExternalDefinition definition)
            : base(new InternalDefinition(definition.Name) { DataType = definition.DataType }) { GuidValue = definition.GUID; }
        public Guid GuidValue { get; }
        internal StorageType StorageType
        {
            get
            {
                // Only text, integer and material specs are mapped; every other spec, Yes/No
                // included, gets Double storage here, whereas Revit stores Yes/No values as
                // Integer.
                var t = GetDefinition().DataType;
                return t == SpecTypeId.String.Text ? StorageType.String : t == SpecTypeId.Int.Integer ? StorageType.Integer
                    : t == SpecTypeId.Reference.Material ? StorageType.ElementId : StorageType.Double;
            }
        }
    }

    public class FamilyParameter
    {
        public ElementId Id { get; }
    }

    public class FamilyManager
    {
        public List<FamilyParameter> Parameters { get; } = new List<FamilyParameter>();
    }
}

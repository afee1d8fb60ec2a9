// Stand-in for the Revit 2026 host API (RevitAPI.dll): Category, Categories and CategorySet.
namespace Autodesk.Revit.DB
{
    public class Category
    {
        public Category(ElementId id, string name) { Id = id; Name = name; }
        public ElementId Id { get; }
        public string Name { get; set; }
        public Category Parent { get; }
        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.Settings.Categories.get_Item(categoryId);
        public static Category GetCategory(Document document, ElementId categoryId) => document.Settings.Categories.Find(categoryId);
        public override bool Equals(object obj) => obj is Category c && c.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
    }

    public class Categories
    {
        private readonly Dictionary<ElementId, Category> items = new Dictionary<ElementId, Category>();
        internal Categories()
        {
            // Names are the enum name minus its four-letter prefix, so OST_StructuralFraming
            // becomes StructuralFraming rather than Revit's display name Structural Framing;
            // Parent is never set.
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                if (bic != BuiltInCategory.INVALID) items[new ElementId(bic)] = new Category(new ElementId(bic), bic.ToString().Substring(4));
        }
        public Category get_Item(BuiltInCategory categoryId) => Find(new ElementId(categoryId));
        internal Category Find(ElementId id) => id != null && items.TryGetValue(id, out var c) ? c : null;
    }

    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> items = new List<Category>();
        public bool Insert(Category item) { if (item == null || items.Contains(item)) return false; items.Add(item); return true; }
        public bool Contains(Category item) => items.Contains(item);
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

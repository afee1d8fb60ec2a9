// Stand-in for the Revit 2026 host API (RevitAPI.dll): FilteredElementCollector, element filters and filter rules.
namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;
        /// <summary>
        /// Iterating this collector with no filter applied returns every element, whereas Revit
        /// throws until some filter is applied.
        /// </summary>
        public FilteredElementCollector(Document document) { elements = document.Elements; }
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            // Only owner view and kind are checked here, so hidden, cropped or out-of-range
            // elements still pass, whereas Revit collects what is visible in the view.
            elements = document.Elements.Where(e => !(e is ElementType) && !(e is View) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId));
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            if (elementIds == null || elementIds.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("The input element id collection is empty.");
            var ids = new HashSet<ElementId>(elementIds);
            elements = document.Elements.Where(e => ids.Contains(e.Id));
        }
        public FilteredElementCollector WherePasses(ElementFilter filter) { var current = elements; elements = current.Where(filter.PassesFilter); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsNotElementType() { var current = elements; elements = current.Where(e => !(e is ElementType)); return this; }
        public IList<Element> ToElements() => elements.ToList();
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
        public IEnumerator<Element> GetEnumerator() => elements.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        private readonly bool inverted;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) { this.type = type; this.inverted = inverted; }
        public override bool PassesFilter(Element element) => type.IsInstanceOfType(element) != inverted;
    }

    public class ElementMulticlassFilter : ElementFilter
    {
        private readonly List<Type> types;
        public ElementMulticlassFilter(IList<Type> types) { this.types = types.ToList(); }
        public override bool PassesFilter(Element element) => types.Any(t => t.IsInstanceOfType(element));
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category)) { }
        public ElementCategoryFilter(ElementId categoryId) { this.categoryId = categoryId; }
        public override bool PassesFilter(Element element) => element.Category?.Id == categoryId;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<ElementId> categoryIds;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { categoryIds = new HashSet<ElementId>(categories.Select(c => new ElementId(c))); }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) { this.categoryIds = new HashSet<ElementId>(categoryIds); }
        public override bool PassesFilter(Element element) => element.Category != null && categoryIds.Contains(element.Category.Id);
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
        public override bool PassesFilter(Element element) => filters.Any(f => f.PassesFilter(element));
    }

    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule rule;
        public ElementParameterFilter(FilterRule rule) { this.rule = rule; }
        public override bool PassesFilter(Element element) => rule.ElementPasses(element);
    }

    public abstract class FilterRule
    {
        internal abstract bool ElementPasses(Element element);
    }

    public abstract class FilterableValueProvider { }

    public class ParameterValueProvider : FilterableValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; }
    }

    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string ruleString);
    }

    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string value, string ruleString) => string.Equals(value, ruleString, StringComparison.OrdinalIgnoreCase);
    }

    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider provider;
        private readonly FilterStringRuleEvaluator evaluator;
        private readonly string ruleString;
        internal bool Negated;
        public FilterStringRule(FilterableValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
        {
            provider = (ParameterValueProvider)valueProvider; this.evaluator = evaluator; this.ruleString = ruleString;
        }
        internal override bool ElementPasses(Element element)
        {
            var p = element.GetOrderedParameters().FirstOrDefault(x => x.Id == provider.Parameter);
            return p != null && evaluator.Evaluate(p.AsString() ?? p.AsValueString() ?? "", ruleString) != Negated;
        }
    }

    public static class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, string value) => new FilterStringRule(new ParameterValueProvider(parameter), new FilterStringEquals(), value);
        public static FilterRule CreateNotEqualsRule(ElementId parameter, string value) => new FilterStringRule(new ParameterValueProvider(parameter), new FilterStringEquals(), value) { Negated = true };
    }

    public class ParameterFilterElement : Element
    {
        private List<ElementId> categories = new List<ElementId>();
        private ElementFilter filter;
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter elementFilter)
        {
            // Neither the name's uniqueness nor the categories are checked, whereas Revit throws
            // for a filter name already used in the document.
            var e = new ParameterFilterElement { Name = name, categories = categories.ToList(), filter = elementFilter };
            return document.AddElement(e);
        }
        public ICollection<ElementId> GetCategories() => categories.ToList();
        public void SetCategories(ICollection<ElementId> categories) { this.categories = categories.ToList(); }
        public ElementFilter GetElementFilter() => filter;
        /// <summary>
        /// Always accepts the filter and returns true, whereas Revit can reject a filter that does
        /// not suit the filter element's categories.
        /// </summary>
        public bool SetElementFilter(ElementFilter elementFilter) { filter = elementFilter; return true; }
    }
}

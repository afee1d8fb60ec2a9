// Stand-in for the Revit 2026 host API (RevitAPI.dll): Element and ElementType.
namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private List<Parameter> parameters = new List<Parameter>();
        public Element() { }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public virtual string Name { get; set; } = "";
        public Category Category { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public WorksetId WorksetId { get; set; } = WorksetId.InvalidWorksetId;
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;
        public virtual Location Location { get; set; }
        // Host side: the box Revit works out from the element's geometry; none unless set.
        public BoundingBoxXYZ BoundingBox { get; set; }
        /// <summary>
        /// The view argument is ignored and the stored box comes back for every view, whereas Revit
        /// gives the box as seen in the given view.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;
        /// <summary>
        /// Always null here, whereas Revit builds the element's geometry from the given options.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options) => null;
        public bool IsHidden(View view) => view != null && view.IsElementHidden(Id);
        internal bool Deleted;
        public bool IsValidObject => !Deleted;
        public ParameterSet Parameters { get { var s = new ParameterSet(); foreach (var p in parameters) s.Insert(p); return s; } }
        public Parameter AddParameter(Parameter parameter) { parameter.Element = this; parameters.Add(parameter); return parameter; }
        public Parameter get_Parameter(BuiltInParameter parameterId) => parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);
        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);
        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition?.Name == name);
        public IList<Parameter> GetOrderedParameters() => parameters.ToList();
        public ElementId GetTypeId() => TypeId;
        public ElementId ChangeTypeId(ElementId typeId) { TypeId = typeId; return typeId; }
        // A copy for ElementTransformUtils; subclasses holding more state copy it in an override.
        protected internal virtual Element Copy()
        {
            var copy = (Element)MemberwiseClone();
            copy.Id = ElementId.InvalidElementId; copy.Document = null; copy.Deleted = false;
            copy.parameters = new List<Parameter>();
            foreach (var p in parameters) copy.AddParameter(p.Copy());
            copy.Location = Location?.Copy();
            return copy;
        }
    }

    public class Location
    {
        public virtual bool Move(XYZ translation) => false;
        public virtual bool Rotate(Line axis, double angle) => false;
        internal Location Copy() => (Location)MemberwiseClone();
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
        public override bool Move(XYZ translation) { Point += translation; return true; }
        public override bool Rotate(Line axis, double angle) { Point = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin).OfPoint(Point); return true; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
        public override bool Move(XYZ translation) => Apply(Transform.CreateTranslation(translation));
        public override bool Rotate(Line axis, double angle) => Apply(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        private bool Apply(Transform transform)
        {
            // Only a straight line is moved or rotated; any other curve is left where it is and
            // false comes back, whereas Revit transforms any location curve.
            if (Curve is not Line line) return false;
            Curve = Line.CreateBound(transform.OfPoint(line.GetEndPoint(0)), transform.OfPoint(line.GetEndPoint(1)));
            return true;
        }
    }

    public class ElementType : Element
    {
        public string FamilyName { get; set; } = "";
    }

    public class ElementSet
    {
    }
}

// Stand-in for the Revit 2026 host API (RevitAPI.dll): references, reference planes and ray intersection (finds nothing).
namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; } = ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; set; }
    }

    public class ReferenceWithContext
    {
        public ReferenceWithContext(Reference reference, double proximity) { this.reference = reference; Proximity = proximity; }
        private readonly Reference reference;
        public double Proximity { get; }
        public Reference GetReference() => reference;
    }

    public enum FindReferenceTarget { Face }

    public class ReferenceIntersector
    {
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d) { }
        public bool FindReferencesInRevitLinks { get; set; }
        /// <summary>
        /// This stub returns an empty list for every ray, whereas Revit returns the references the
        /// ray hits, each with its proximity.
        /// </summary>
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction) => new List<ReferenceWithContext>();
    }

    public class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; } = XYZ.Zero;
        public XYZ FreeEnd { get; set; } = XYZ.BasisX;
        public XYZ Normal { get; set; } = XYZ.BasisY;
        public Plane GetPlane() => Plane.CreateByOriginAndBasis(BubbleEnd, (FreeEnd - BubbleEnd).Normalize(), Normal.CrossProduct(FreeEnd - BubbleEnd).Normalize());
    }
}

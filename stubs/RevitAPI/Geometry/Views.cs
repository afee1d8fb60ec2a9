// Stand-in for the Revit 2026 host API (RevitAPI.dll): views, sheets, viewports, sketch planes and graphic overrides (views keep their settings; nothing is drawn).
namespace Autodesk.Revit.DB
{
    public enum ViewFamily { ThreeDimensional, Section, Detail, FloorPlan }
    public enum DisplayStyle { }

    public class View : Element
    {
        private readonly List<ElementId> filters = new List<ElementId>();
        private readonly HashSet<ElementId> hidden = new HashSet<ElementId>(), temporaryHidden = new HashSet<ElementId>();
        private HashSet<ElementId> temporaryIsolated;
        private readonly Dictionary<ElementId, OverrideGraphicSettings> elementOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        public bool IsTemplate { get; set; }
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssociatedAssemblyInstanceId { get; set; } = ElementId.InvalidElementId;
        public int Scale { get; set; } = 96;
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
        public XYZ UpDirection { get; set; } = XYZ.BasisY;
        public XYZ RightDirection => UpDirection.CrossProduct(ViewDirection);
        public SketchPlane SketchPlane { get; set; }

        protected static T Add<T>(Document document, T view, ElementId typeId) where T : View
        {
            view.TypeId = typeId ?? ElementId.InvalidElementId;
            return document.AddElement(view);
        }

        public ICollection<ElementId> GetFilters()
        {
            if (this is ViewSchedule || this is ViewSheet) throw new InvalidOperationException("The view does not support filters.");
            return filters.ToList();
        }
        // A template controls every setting but those set as not controlled, as a new one does.
        private List<ElementId> nonControlledTemplateParameterIds = new List<ElementId>();
        public ICollection<ElementId> GetNonControlledTemplateParameterIds() => nonControlledTemplateParameterIds.ToList();
        public void SetNonControlledTemplateParameterIds(ICollection<ElementId> parameterIds) => nonControlledTemplateParameterIds = parameterIds.ToList();
        public void AddFilter(ElementId filterElementId)
        {
            if (Document?.GetElement(ViewTemplateId) is View template && !template.nonControlledTemplateParameterIds.Contains(new ElementId(BuiltInParameter.VIS_GRAPHICS_FILTERS)))
                throw new InvalidOperationException("The view's template controls its filters.");
            if (!filters.Contains(filterElementId)) filters.Add(filterElementId);
        }
        public void RemoveFilter(ElementId filterElementId) => filters.Remove(filterElementId);
        /// <summary>
        /// This stub keeps no filter visibility or filter overrides: both calls do nothing, while
        /// Revit's View stores them per filter for the view.
        /// </summary>
        public void SetFilterVisibility(ElementId filterElementId, bool visibility) { }
        public void SetFilterOverrides(ElementId filterElementId, OverrideGraphicSettings overrides) { }
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrides) => elementOverrides[elementId] = overrides;
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => elementOverrides.TryGetValue(elementId, out var o) ? o : new OverrideGraphicSettings();

        public void HideElements(ICollection<ElementId> elementIds) => hidden.UnionWith(elementIds);
        public void UnhideElements(ICollection<ElementId> elementIds) => hidden.ExceptWith(elementIds);
        public void HideElementsTemporary(ICollection<ElementId> elementIds) => temporaryHidden.UnionWith(elementIds);
        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) => temporaryIsolated = new HashSet<ElementId>(elementIds);
        public void ConvertTemporaryHideIsolateToPermanent()
        {
            hidden.UnionWith(temporaryHidden);
            if (temporaryIsolated != null && Document != null)
                hidden.UnionWith(Document.Elements.Where(e => e is not ElementType && e != this && !temporaryIsolated.Contains(e.Id)).Select(e => e.Id));
            temporaryHidden.Clear();
            temporaryIsolated = null;
        }
        internal bool IsElementHidden(ElementId elementId) => hidden.Contains(elementId);
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection) { UpDirection = upDirection; ForwardDirection = forwardDirection; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public class View3D : View
    {
        public bool IsLocked { get; set; }
        public bool IsPerspective { get; }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) =>
            Add(document, new View3D { ViewDirection = new XYZ(-1, 1, 1).Normalize(), UpDirection = new XYZ(1, -1, 2).Normalize() }, viewFamilyTypeId);
        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            ViewDirection = newViewOrientation3D.ForwardDirection.Negate();
            UpDirection = newViewOrientation3D.UpDirection;
        }
        public void SaveOrientationAndLock() => IsLocked = true;
    }

    public enum PlanViewPlane { CutPlane, TopClipPlane }

    public class PlanViewRange
    {
        private readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>();
        public static ElementId LevelAbove { get; } = new ElementId(-4L);
        /// <summary>
        /// The level is ignored here, so a range only holds offsets; Revit's PlanViewRange records
        /// which level each plane is measured from.
        /// </summary>
        public void SetLevelId(PlanViewPlane planViewPlane, ElementId levelId) { }
        public double GetOffset(PlanViewPlane planViewPlane) => offsets.TryGetValue(planViewPlane, out double offset) ? offset : 0;
        public void SetOffset(PlanViewPlane planViewPlane, double offset) => offsets[planViewPlane] = offset;
    }

    public class ViewPlan : View
    {
        private PlanViewRange viewRange = new PlanViewRange();
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId) =>
            Add(document, new ViewPlan { LevelId = levelId }, viewFamilyTypeId);
        public PlanViewRange GetViewRange() => viewRange;
        public void SetViewRange(PlanViewRange newViewRange) => viewRange = newViewRange;
    }

    public class ViewSection : View
    {
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox) =>
            Add(document, new ViewSection { ViewDirection = sectionBox.Transform.BasisZ, UpDirection = sectionBox.Transform.BasisY }, viewFamilyTypeId);
        public static ViewSection CreateDetail(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox) =>
            CreateSection(document, viewFamilyTypeId, sectionBox);
    }

    public class ViewSheet : View
    {
        public string SheetNumber { get; set; } = "";
        public BoundingBoxUV Outline { get; set; } = new BoundingBoxUV();
        /// <summary>
        /// The title block type is ignored and no title block is placed, unlike Revit, which
        /// creates the sheet with that title block.
        /// </summary>
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId) => Add(document, new ViewSheet(), ElementId.InvalidElementId);
    }

    public class Viewport : Element
    {
        /// <summary>
        /// The sheet and view ids are ignored, so the viewport ties no view to any sheet; Revit
        /// places the given view on that sheet. The box outline below is a single point at the
        /// location, with no size.
        /// </summary>
        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point) =>
            document.AddElement(new Viewport { Location = new LocationPoint(point) });
        public Outline GetBoxOutline() { XYZ c = (Location as LocationPoint)?.Point ?? XYZ.Zero; return new Outline(c, c); }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; }
    }

    public class SketchPlane : Element
    {
        private Plane plane;
        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { plane = plane });
        public Plane GetPlane() => plane;
    }

    public class OverrideGraphicSettings
    {
        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        /// <summary>
        /// Line weight, pattern color and pattern id are accepted and dropped: only the projection
        /// line color is kept, while Revit stores every one of these overrides.
        /// </summary>
        public OverrideGraphicSettings SetProjectionLineWeight(int lineWeight) => this;
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) => this;
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) => this;
    }

    public class FillPattern
    {
        /// <summary>
        /// This is false for every pattern in this stub; Revit's FillPattern gives true for a solid
        /// fill.
        /// </summary>
        public bool IsSolidFill { get; }
    }

    public class FillPatternElement : Element
    {
        public FillPattern FillPattern { get; } = new FillPattern();
        public FillPattern GetFillPattern() => FillPattern;
    }

    public enum TagOrientation { Horizontal, AnyModelDirection }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public ElementId HostElementId { get; }
    }

    public class IndependentTag : Element
    {
        private readonly List<LinkElementId> tagged = new List<LinkElementId>();
        public ICollection<LinkElementId> GetTaggedElementIds() => tagged.ToList();
        // The head is the tag's location, so moving the tag moves its head.
        public XYZ TagHeadPosition { get => (Location as LocationPoint)?.Point; set => Location = new LocationPoint(value); }
        public TagOrientation TagOrientation { get; set; }
        public double RotationAngle { get; set; }
        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            var tag = new IndependentTag { TypeId = symbolId, OwnerViewId = ownerDBViewId, TagHeadPosition = pnt, TagOrientation = tagOrientation };
            tag.tagged.Add(new LinkElementId(referenceToTag.ElementId));
            return document.AddElement(tag);
        }
    }
}

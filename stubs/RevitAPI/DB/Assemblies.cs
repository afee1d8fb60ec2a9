// Stand-in for the Revit 2026 host API (RevitAPI.dll): assemblies.
namespace Autodesk.Revit.DB
{
    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> memberIds = new List<ElementId>();
        public string AssemblyTypeName { get; set; } = "";
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
        {
            if (assemblyMemberIds == null || assemblyMemberIds.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("The assembly needs at least one member.");
            var assembly = document.AddElement(new AssemblyInstance { Category = Category.GetCategory(document, BuiltInCategory.OST_Assemblies) });
            assembly.AssemblyTypeName = "Assembly " + assembly.Id.Value;
            assembly.Name = assembly.AssemblyTypeName;
            assembly.AddMemberIds(assemblyMemberIds);
            return assembly;
        }
        public ICollection<ElementId> Disassemble()
        {
            var members = GetMemberIds();
            RemoveMemberIds(members);
            Document?.Delete(Id);
            return members;
        }
        public ICollection<ElementId> GetMemberIds() => memberIds.ToList();
        public void AddMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (var id in memberIds)
            {
                if (this.memberIds.Contains(id)) continue;
                this.memberIds.Add(id);
                var e = Document?.GetElement(id);
                if (e != null) e.AssemblyInstanceId = Id;
            }
        }
        public void RemoveMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (var id in memberIds)
            {
                if (!this.memberIds.Remove(id)) continue;
                var e = Document?.GetElement(id);
                if (e != null) e.AssemblyInstanceId = ElementId.InvalidElementId;
            }
        }
    }

    public enum AssemblyDetailViewOrientation { ElevationTop, ElevationBottom, ElevationLeft, ElevationRight, ElevationFront, ElevationBack, DetailSectionA, DetailSectionB, HorizontalDetail }

    // Views of an assembly: the views are made and tied to the assembly; nothing is drawn.
    public static class AssemblyViewUtils
    {
        private static T Add<T>(Document document, ElementId assemblyInstanceId, T view) where T : View
        {
            view.AssociatedAssemblyInstanceId = assemblyInstanceId;
            return document.AddElement(view);
        }
        public static View3D Create3DOrthographic(Document document, ElementId assemblyInstanceId)
            => Add(document, assemblyInstanceId, new View3D { ViewDirection = new XYZ(-1, 1, 1).Normalize(), UpDirection = new XYZ(1, -1, 2).Normalize() });
        /// <summary>
        /// Unlike Revit, which places the given title block on the new sheet, this stub ignores
        /// titleBlockId and returns an empty sheet.
        /// </summary>
        public static ViewSheet CreateSheet(Document document, ElementId assemblyInstanceId, ElementId titleBlockId)
            => Add(document, assemblyInstanceId, new ViewSheet());
        public static ViewSection CreateDetailSection(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation direction)
        {
            // Directions are fixed world axes, so the assembly's own orientation has no effect,
            // unlike Revit, which orients assembly views to the assembly; ElevationTop and
            // HorizontalDetail both get +Z.
            XYZ view = direction switch
            {
                AssemblyDetailViewOrientation.ElevationBottom => -XYZ.BasisZ,
                AssemblyDetailViewOrientation.ElevationLeft => -XYZ.BasisX,
                AssemblyDetailViewOrientation.ElevationRight => XYZ.BasisX,
                AssemblyDetailViewOrientation.ElevationFront or AssemblyDetailViewOrientation.DetailSectionA => -XYZ.BasisY,
                AssemblyDetailViewOrientation.ElevationBack or AssemblyDetailViewOrientation.DetailSectionB => XYZ.BasisY,
                _ => XYZ.BasisZ,
            };
            XYZ up = Math.Abs(view.Z) > 0.5 ? XYZ.BasisY : XYZ.BasisZ;
            return Add(document, assemblyInstanceId, new ViewSection { ViewDirection = view, UpDirection = up });
        }
        public static ViewSchedule CreateSingleCategorySchedule(Document document, ElementId assemblyInstanceId, ElementId scheduleCategoryId, ElementId viewTemplateId, bool isAssigned)
        {
            var schedule = ViewSchedule.CreateSchedule(document, scheduleCategoryId);
            schedule.AssociatedAssemblyInstanceId = assemblyInstanceId;
            if (isAssigned) schedule.ViewTemplateId = viewTemplateId;
            return schedule;
        }
    }
}

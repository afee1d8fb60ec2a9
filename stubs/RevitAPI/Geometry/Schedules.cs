// Stand-in for the Revit 2026 host API (RevitAPI.dll): schedules, their definitions, fields, filters and sheet instances.
namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldType { Instance }
    public enum ScheduleFilterType { Contains, BeginsWith }
    public enum ScheduleHorizontalAlignment { Center }
    public enum SectionType { Header }

    public class ScheduleFieldId { }

    public class ScheduleField
    {
        public ScheduleFieldId FieldId { get; } = new ScheduleFieldId();
        public ElementId ParameterId { get; set; } = ElementId.InvalidElementId;
        public bool IsHidden { get; set; }
        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }
    }

    public class ScheduleFilter
    {
        public ScheduleFieldId FieldId { get; set; }
        public ScheduleFilterType FilterType { get; set; }
        /// <summary>
        /// This stub drops the value, whereas in Revit it becomes the value the filter compares
        /// against.
        /// </summary>
        public void SetValue(string value) { }
    }

    public class ScheduleDefinition
    {
        private readonly List<ScheduleField> fields = new List<ScheduleField>();
        private readonly List<ScheduleFilter> filters = new List<ScheduleFilter>();
        public ElementId CategoryId { get; set; } = ElementId.InvalidElementId;
        public bool IsMaterialTakeoff { get; }
        public bool IsKeySchedule { get; }
        public int GetFieldCount() => fields.Count;
        public ScheduleField GetField(int index) => fields[index];
        public ScheduleField AddField(ScheduleFieldType fieldType, ElementId parameterId)
        {
            var field = new ScheduleField { ParameterId = parameterId };
            fields.Add(field);
            return field;
        }
        public int GetFilterCount() => filters.Count;
        public IList<ScheduleFilter> GetFilters() => filters.ToList();
        public void AddFilter(ScheduleFilter filter) => filters.Add(filter);
    }

    public class TableSectionData
    {
        /// <summary>
        /// This stub drops the text, unlike Revit, which writes it into the cell.
        /// </summary>
        public void SetCellText(int nRow, int nCol, string text) { }
    }

    public class TableData
    {
        public TableSectionData GetSectionData(SectionType sectionType) => new TableSectionData();
    }

    public class ViewSchedule : View
    {
        public ScheduleDefinition Definition { get; } = new ScheduleDefinition();
        public TableData GetTableData() => new TableData();
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            var schedule = new ViewSchedule();
            schedule.Definition.CategoryId = categoryId;
            return document.AddElement(schedule);
        }
    }

    public class ScheduleSheetInstance : Element
    {
        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin) =>
            document.AddElement(new ScheduleSheetInstance { OwnerViewId = viewSheetId, Location = new LocationPoint(origin) });
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            XYZ p = (Location as LocationPoint)?.Point ?? XYZ.Zero;
            // This stub gives a zero-size box at the placement point, where Revit gives the extent
            // the schedule takes up on the sheet.
            return new BoundingBoxXYZ { Min = p, Max = p };
        }
    }
}

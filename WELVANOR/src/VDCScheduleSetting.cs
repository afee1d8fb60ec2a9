/*
 * Holds the serializable settings for one schedule placed on a sheet: title, offsets, location
 * keyword, template name and parameter values. GetScheduleTemplate turns the stored template name
 * into a schedule template from the document held by VMREVIT.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WELVANOR {

    [Serializable()]
    public class VDCScheduleSetting {
        public VDCScheduleSetting() { }
        public string Title { get; set; } = "SCHEDULE";
        public double XOffset { get; set; } = 0;
        public double YOffset { get; set; } = 0;
        public string Template { get; set; } = "";
        public string Location { get; set; } = "CENTER";
        public List<EditableParameter> Parameters { get; set; } = new List<EditableParameter>();


        public ViewSchedule GetScheduleTemplate() {
            if (Template == "NONE") { return null; }
            // Template "NONE" short-circuits to null. Otherwise only category-based templates that
            // are neither material takeoffs nor key schedules are searched, names are compared
            // case-insensitively, and no match gives null.
            List<ViewSchedule> Scheds = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(x => x.IsTemplate && x.Definition.CategoryId != ElementId.InvalidElementId && x.Definition.IsMaterialTakeoff == false && x.Definition.IsKeySchedule == false).ToList();
            return Scheds.FirstOrDefault(x => x.Name.ToUpper() == Template.ToUpper());
        }

        /// <summary>
        /// Runs after deserialization, so data lacking Parameters still yields an empty list
        /// instead of null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializing(StreamingContext sc) {
            if (Parameters == null) { Parameters = new List<EditableParameter>(); }
        }
    }
}

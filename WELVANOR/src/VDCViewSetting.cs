/*
 * Holds the serializable settings for one view placed on a sheet: title, offsets, view type,
 * template name and whether to assign it, viewport type name, location keyword and parameter
 * values. The two lookup methods resolve the stored names to a view template and a viewport type
 * in the document held by VMREVIT.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WELVANOR {

    [Serializable()]
    public class VDCViewSetting {
        public VDCViewSetting() { }
        public string Title { get; set; } = "VIEW";
        public double XOffset { get; set; } = 0;
        public double YOffset { get; set; } = 0;
        public string Type { get; set; } = "3D";
        public string Template { get; set; } = "";
        public bool AssignTemplate { get; set; } = false;
        public string Viewport { get; set; } = "DEFAULT";
        public string Location { get; set; } = "CENTER";
        public List<EditableParameter> Parameters { get; set; } = new List<EditableParameter>();


        public View GetViewTemplate() {
            // Template "NONE" returns null without searching, and any other name with no
            // case-insensitive match also returns null.
            if (Template == "NONE") { return null; }
            List<View> Views3D = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(Autodesk.Revit.DB.View3D)).Cast<View>().Where(x => x.IsTemplate == true).ToList();
            List<View> ViewPlans = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(Autodesk.Revit.DB.ViewPlan)).Cast<View>().Where(x => x.IsTemplate == true).ToList();
            List<View> Sections = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(Autodesk.Revit.DB.ViewSection)).Cast<View>().Where(x => x.IsTemplate == true).ToList();
            // Templates are searched 3D first, then plans, then sections, so when names collide
            // across kinds the 3D template is returned.
            List<View> AllViews = Views3D.Concat(ViewPlans).Concat(Sections).ToList();
            return AllViews.FirstOrDefault(x => x.Name.ToUpper() == Template.ToUpper());
        }

        public ElementType GetViewportType() {
            // Viewport types are found as element types whose family name is exactly "Viewport"
            // and are then matched by name case-insensitively. So the default "DEFAULT" resolves
            // only if such a type exists.
            List<ElementType> Viewports = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ElementType)).Cast<ElementType>().Where(x => x.FamilyName == "Viewport").ToList();
            return Viewports.FirstOrDefault(x => x.Name.ToUpper() == Viewport.ToUpper());
        }

        /// <summary>
        /// Runs after deserialization and replaces a missing Parameters list with an empty one.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializing(StreamingContext sc) {
            if (Parameters == null) { Parameters = new List<EditableParameter>(); }
        }


    }
}

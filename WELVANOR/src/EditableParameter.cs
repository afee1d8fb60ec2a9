/*
 * Describes a writable text parameter by a display name plus either a shared-parameter GUID or a
 * built-in parameter, and carries a string value to write onto Revit elements. The three
 * GetParametersFor methods build the choice lists by reading a sample sheet, 3D view or schedule
 * from the document held by VMREVIT, and create one if the document has none. UpdateList merges
 * values entered earlier into a fresh list, matching entries through Equals on all three
 * identifying fields. SetValueForElement then resolves the parameter on a given element, GUID
 * first, and writes the value.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR {

    [Serializable()]
    public class EditableParameter : IEquatable<EditableParameter> {
        public readonly string Name;
        /// <summary>
        /// Stays Empty for instances built from a built-in parameter. Copy, CopyWithoutValue and
        /// GetParameterForElement all read Empty as "identify by BuiltInParameter instead".
        /// </summary>
        public readonly Guid GUID = System.Guid.Empty;
        /// <summary>
        /// The -1 cast is the sentinel for "no built-in parameter", and it stays in place for
        /// GUID-based instances.
        /// </summary>
        public readonly BuiltInParameter BuiltInParameter = (BuiltInParameter)(-1);
        public string Value { get; set; } = "";

        public EditableParameter(string NewName, Guid NewGUID) {
            this.Name = NewName;
            this.GUID = NewGUID;
        }
        /// <summary>
        /// Rebuilds through whichever constructor matches the identity, so the copy keeps the GUID
        /// or built-in parameter exactly and gets the same Value.
        /// </summary>
        public EditableParameter Copy() {
            if(this.GUID == System.Guid.Empty) { 
                EditableParameter E = new EditableParameter(this.Name, this.BuiltInParameter);
                E.Value = this.Value;
                return E;
            } else {
                EditableParameter E = new EditableParameter(this.Name, this.GUID);
                E.Value = this.Value;
                return E;
            }
        }
        public EditableParameter CopyWithoutValue() {
            if(this.GUID == System.Guid.Empty) { 
                return new EditableParameter(this.Name, this.BuiltInParameter);
            } else {
                return new EditableParameter(this.Name, this.GUID);
            }
        }
        public EditableParameter(string NewName, BuiltInParameter NewBuiltInParameter) {
            this.Name = NewName;
            this.BuiltInParameter = NewBuiltInParameter;
        }
        /// <summary>
        /// Blank or whitespace values are skipped rather than written, so this path cannot clear a
        /// parameter. Elements lacking the parameter are skipped too.
        /// </summary>
        public void SetValueForElement(Element E) {
            if (String.IsNullOrWhiteSpace(this.Value)) { return; }
            Parameter P = this.GetParameterForElement(E);
            if (P != null) { P.Set(this.Value); }
        }
        /// <summary>
        /// The GUID wins when it is set. An instance with neither identity returns null.
        /// </summary>
        public Parameter GetParameterForElement(Element E) {
            if (this.GUID != System.Guid.Empty) {
                return E.get_Parameter(this.GUID);
            } else if (this.BuiltInParameter != (BuiltInParameter)(-1)) {
                return E.get_Parameter(this.BuiltInParameter);
            } else {
                return null;
            }
        }

        /// <summary>
        /// The four built-in title-block fields come first, then every writable shared string
        /// parameter of the first non-template sheet. The combined list is sorted by Name.
        /// </summary>
        public static List<EditableParameter> GetParametersForSheet() {
            List<EditableParameter> Parameters = new List<EditableParameter>();
            Parameters.Add(new EditableParameter("APPROVED BY",BuiltInParameter.SHEET_APPROVED_BY));
            Parameters.Add(new EditableParameter("DESIGNED BY",BuiltInParameter.SHEET_DESIGNED_BY));
            Parameters.Add(new EditableParameter("CHECKED BY",BuiltInParameter.SHEET_CHECKED_BY));
            Parameters.Add(new EditableParameter("DRAWN BY",BuiltInParameter.SHEET_DRAWN_BY));

            // If no sheet exists, one is created with an invalid title-block id just to read its
            // parameters, and that adds a sheet to the document.
            ViewSheet Sheet = new FilteredElementCollector(VMREVIT.Document).WhereElementIsNotElementType().OfClass(typeof(Autodesk.Revit.DB.ViewSheet)).Cast<ViewSheet>().Where(x=>x.IsTemplate == false).FirstOrDefault();
            if(Sheet == null) { Sheet = ViewSheet.Create(VMREVIT.Document,ElementId.InvalidElementId); }

            IList<Autodesk.Revit.DB.Parameter> ParametersAvailable = Sheet.GetOrderedParameters();
            foreach (Autodesk.Revit.DB.Parameter P in ParametersAvailable) {
                if (P.IsReadOnly == false && P.IsShared == true && P.StorageType == StorageType.String) {
                    Parameters.Add(new EditableParameter(P.Definition.Name, P.GUID));
                }
            }
            return Parameters.OrderBy(x => x.Name).ToList();
        }

        public static List<EditableParameter> GetParametersForView() {
            List<EditableParameter> Parameters = new List<EditableParameter>();

            View3D V3 = new FilteredElementCollector(VMREVIT.Document).WhereElementIsNotElementType().OfClass(typeof(Autodesk.Revit.DB.View3D)).Cast<View3D>().Where(x=>x.IsTemplate == false).FirstOrDefault();
            if(V3 == null) {
                // Without an existing non-template 3D view, an isometric view is created from the
                // first three-dimensional view family type.
                ViewFamilyType ThreeDFamilyType = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(Autodesk.Revit.DB.ViewFamilyType)).Cast<ViewFamilyType>().Where(x=>x.ViewFamily == ViewFamily.ThreeDimensional).FirstOrDefault();
                V3 = View3D.CreateIsometric(VMREVIT.Document,ThreeDFamilyType.Id);
            }

            IList<Autodesk.Revit.DB.Parameter> ParametersAvailable = V3.GetOrderedParameters();
            foreach (Autodesk.Revit.DB.Parameter P in ParametersAvailable) {
                if (P.IsReadOnly == false && P.IsShared == true && P.StorageType == StorageType.String) {
                    Parameters.Add(new EditableParameter(P.Definition.Name, P.GUID));
                }
            }
            return Parameters.OrderBy(x => x.Name).ToList();
        }

        public static List<EditableParameter> GetParametersForSchedule() {
            List<EditableParameter> Parameters = new List<EditableParameter>();

            ViewSchedule VS = new FilteredElementCollector(VMREVIT.Document).WhereElementIsNotElementType().OfClass(typeof(Autodesk.Revit.DB.ViewSchedule)).Cast<ViewSchedule>().Where(x=>x.IsTemplate == false).FirstOrDefault();
            if(VS == null) { VS = ViewSchedule.CreateSchedule(VMREVIT.Document,ElementId.InvalidElementId); }

            IList<Autodesk.Revit.DB.Parameter> ParametersAvailable = VS.GetOrderedParameters();
            foreach (Autodesk.Revit.DB.Parameter P in ParametersAvailable) {
                if (P.IsReadOnly == false && P.IsShared == true && P.StorageType == StorageType.String) {
                    Parameters.Add(new EditableParameter(P.Definition.Name, P.GUID));
                }
            }
            return Parameters.OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// The result follows AvailableParameters in membership and order, with values copied from
        /// matching old entries, and old entries absent from AvailableParameters are dropped.
        /// Example: old [A="X", B="Y"] with available [A, C] gives [A="X", C=""].
        /// </summary>
        public static List<EditableParameter> UpdateList(List<EditableParameter> Parameters,List<EditableParameter> AvailableParameters) {
            List<EditableParameter> NewList = AvailableParameters.Select(x => x.CopyWithoutValue()).ToList();
            foreach (EditableParameter ParameterToUpdate in NewList) {
                var ParameterFound = Parameters.FirstOrDefault(x => x.Equals(ParameterToUpdate));
                if(ParameterFound != null) {
                    ParameterToUpdate.Value = ParameterFound.Value;
                }
            }
            return NewList;
        }

        /// <summary>
        /// Two instances match only when Name, GUID and BuiltInParameter are all equal. Value is
        /// ignored, which is what lets UpdateList carry values across.
        /// </summary>
        public bool Equals(EditableParameter Object) {
            if (Object == null) { return false; }
            var objectCasted = Object as EditableParameter;
            return (Name == objectCasted.Name) && (GUID == objectCasted.GUID) && (BuiltInParameter == objectCasted.BuiltInParameter);
        }


    }
}

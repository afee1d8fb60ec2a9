/*
 * Holds the serializable settings for building a sheet: title block, title with prefix and suffix,
 * sheet type, parameter values, and nested lists of view and schedule settings. GetTitleBlock
 * resolves the stored title-block text to a loaded title-block type in the document held by
 * VMREVIT.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WELVANOR {

    [Serializable()]
    public class VDCSheetSettings {
        public VDCSheetSettings() { }
        public string TitleBlock { get; set; } = "";
        public string Title { get; set; } = "";
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";
        public string SheetType { get; set; } = "ASSEMBLY";
        public List<EditableParameter> Parameters { get; set; } = new List<EditableParameter>();
        /// <summary>
        /// Views and Schedules are public fields rather than properties, and the deserialization
        /// hook replaces them with empty lists when they are absent.
        /// </summary>
        public List<VDCViewSetting> Views = new List<VDCViewSetting>();
        public List<VDCScheduleSetting> Schedules = new List<VDCScheduleSetting>();


        public FamilySymbol GetTitleBlock() {
            List<FamilySymbol> FamilySymbols = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilySymbol>().ToList();
            // The stored text must have the form "FAMILY - TYPE", and both sides are upper-cased.
            // So a family "Sheet" with type "A1" matches "sheet - a1", and no match returns null.
            return FamilySymbols.FirstOrDefault(x => x.FamilyName.ToUpper()+" - "+x.Name.ToUpper() == TitleBlock.ToUpper());
        }

        /// <summary>
        /// Fields missing from older saved data come back null; this restores usable defaults after
        /// deserialization, though TitleBlock gets a different value here than in the initializer.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializing(StreamingContext sc) {
            if (TitleBlock == null) { TitleBlock = "NONE"; }
            if (Title == null) { Title = ""; }
            if (Prefix == null) { Prefix = ""; }
            if (Suffix == null) { Suffix = ""; }
            if (SheetType == null) { SheetType = "ASSEMBLY"; }
            if (Views == null) { Views = new List<VDCViewSetting>(); }
            if (Schedules == null) { Schedules = new List<VDCScheduleSetting>(); }
            if (Parameters == null) { Parameters = new List<EditableParameter>(); }
        }
    }
}

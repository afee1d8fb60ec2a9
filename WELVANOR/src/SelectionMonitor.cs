/*
 * Keeps a summary of the fabrication parts in the current Revit selection so a properties palette
 * can show one value per property, or mark it as varying. The Idling handler polls the selection
 * and adds the members of any selected assembly. It rebuilds the part list only when the set of
 * part ids changes, and DocumentChanged re-runs the summary for the parts already held. Update
 * clears every SelectedValue and folds each valid part into it, first part setting the value and
 * any later mismatch setting Varies. It then builds the dimension and custom-data entries and
 * calls the palette's Update. Hook must be called for any of this to run.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class SelectionMonitor
    {
        /// <summary>
        /// Holds one merged property across many parts. Only one typed slot is used per property,
        /// and a null slot means no part has been folded in yet.
        /// </summary>
        public class SelectedValue
        {
            public long? Long;
            public double? Double;
            public bool? Bool;
            public string String;
            /// <summary>
            /// Set once two parts disagree. Every updater in this file, apart from the lowest and
            /// highest elevation modes, stops comparing once it is set, so the first value is left
            /// in place.
            /// </summary>
            public bool Varies;

            /// <summary>
            /// Resets to the "nothing seen" state so the next fold starts fresh from the first
            /// part.
            /// </summary>
            public void Clear()
            {
                Long = null;
                Double = null;
                Bool = null;
                String = null;
                Varies = false;
            }
        }

        /// <summary>
        /// One modifiable fabrication dimension of the selection. It carries the calculated setting
        /// and the displayed value, each merged across parts.
        /// </summary>
        public class SelectedDimension
        {
            public readonly FabricationDimensionDefinition DimDef;
            /// <summary>
            /// Position of this definition in the filtered list of modifiable dimensions built in
            /// UpdateSelectedDimensions, not in the part's full dimension list.
            /// </summary>
            public readonly int DimIndex;
            /// <summary>
            /// Linear dimensions are formatted with the duct size spec. The constructor switches
            /// angular ones to the angle spec.
            /// </summary>
            public readonly ForgeTypeId UnitFormat = SpecTypeId.DuctSize;

            public readonly SelectedValue Setting = new SelectedValue();
            public readonly SelectedValue Value = new SelectedValue();
            public readonly List<string> SettingOptions = new List<string>();

            public SelectedDimension(FabricationDimensionDefinition NewDimDef, FabricationPart Part, int NewDimIndex)
            {
                DimDef = NewDimDef;
                DimIndex = NewDimIndex;
                if (DimDef.UnitType == FabricationDimensionUnitType.Angular)
                {
                    UnitFormat = SpecTypeId.Angle;
                }
                // Upper-cased here so the options compare directly with the upper-cased settings
                // produced by UpdateSetting.
                SettingOptions = Part.GetDimensionCalculatedOptions(DimDef).Select(x => x.ToUpper()).ToList();
            }
            /// <summary>
            /// Folds one part's calculated-dimension setting into Setting. Upper-casing makes the
            /// comparison case-insensitive.
            /// </summary>
            public void UpdateSetting(FabricationPart Part)
            {
                if (!Setting.Varies)
                {
                    string NewSetting = Part.GetCalculatedDimensionValue(DimDef).ToUpper();
                    // An empty calculated value is stored as "VALUE", so parts that return an
                    // empty value match each other under that name.
                    if (NewSetting == "") { NewSetting = "VALUE"; }

                    if (Setting.String == null)
                    {
                        Setting.String = NewSetting;
                    }
                    else if (Setting.String != NewSetting)
                    {
                        Setting.Varies = true;
                    }
                }
            }
            /// <summary>
            /// Compares the formatted text, not the raw double. Two parts whose values format to
            /// the same string with the document units count as equal, even if the underlying
            /// doubles differ below the display precision.
            /// </summary>
            public void UpdateValue(FabricationPart Part)
            {
                if (!Value.Varies)
                {
                    double PartValue = Part.GetDimensionValue(DimDef);
                    string PartString = UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), UnitFormat, PartValue, true, new FormatValueOptions());

                    if (Value.String == null)
                    {
                        Value.String = PartString;
                    }
                    else if (Value.String != PartString)
                    {
                        Value.Varies = true;
                    }
                }

            }
        }

        /// <summary>
        /// One custom-data definition paired with its value merged across the selected parts.
        /// </summary>
        public class SelectedCustomData
        {
            public readonly WELVANORCustomData Definition;
            public readonly SelectedValue Value = new SelectedValue();

            public SelectedCustomData(WELVANORCustomData NewWELVANORCustomData)
            {
                Definition = NewWELVANORCustomData;
            }

            /// <summary>
            /// Compares the raw strings returned for this definition with no case folding, unlike
            /// the item number, notes and spool updaters.
            /// </summary>
            public void UpdateValue(FabricationPart Part)
            {
                if (!Value.Varies)
                {
                    string PartStringValue = Part.GetCustomData(Definition);
                    if (Value.String == null)
                    {
                        Value.String = PartStringValue;
                    }
                    else if (Value.String != PartStringValue)
                    {
                        Value.Varies = true;
                    }
                }
            }
        }

        /// <summary>
        /// Element ids from the last polled selection, including assembly members. Used only to
        /// detect a change between idle ticks.
        /// </summary>
        public List<ElementId> SelectedIDs { get; private set; } = new List<ElementId>();
        /// <summary>
        /// Ids of the fabrication parts among SelectedIDs. A change here is what triggers a rebuild
        /// of SelectedParts and a call to Update.
        /// </summary>
        public List<ElementId> SelectedPartIDs { get; private set; } = new List<ElementId>();
        /// <summary>
        /// The part objects that Update folds. They are kept between document changes, so parts
        /// deleted since the selection was taken are filtered out by IsValidObject checks.
        /// </summary>
        public List<FabricationPart> SelectedParts { get; private set; } = [];

        public SelectedValue SelectedItem { get; private set; } = new SelectedValue();
        public List<SelectedDimension> SelectedDimensions { get; private set; } = [];
        public SelectedValue SelectedSize { get; private set; } = new SelectedValue();
        public SelectedValue SelectedProduct { get; private set; } = new SelectedValue();
        public SelectedValue SelectedLength { get; private set; } = new SelectedValue();
        public SelectedValue SelectedMaterialThickness { get; private set; } = new SelectedValue();
        public SelectedValue SelectedService { get; private set; } = new SelectedValue();
        public SelectedValue SelectedServiceType { get; private set; } = new SelectedValue();
        public SelectedValue SelectedSpec { get; private set; } = new SelectedValue();
        public SelectedValue SelectedMaterial { get; private set; } = new SelectedValue();
        public SelectedValue SelectedItemNumber { get; private set; } = new SelectedValue();
        public SelectedValue SelectedItemNotes { get; private set; } = new SelectedValue();
        public SelectedValue SelectedSpoolName { get; private set; } = new SelectedValue();
        /// <summary>
        /// C0 to C3 hold the body connector id at end-connector index 0 to 3. Each Lock holds true
        /// if any part's connector at that index is locked.
        /// </summary>
        public SelectedValue SelectedC0 { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC0Lock { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC1 { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC1Lock { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC2 { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC2Lock { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC3 { get; private set; } = new SelectedValue();
        public SelectedValue SelectedC3Lock { get; private set; } = new SelectedValue();
        public SelectedValue SelectedInsulationSpec { get; private set; } = new SelectedValue();
        public SelectedValue SelectedLevel { get; private set; } = new SelectedValue();
        public SelectedValue SelectedElevation { get; private set; } = new SelectedValue();
        public SelectedValue SelectedFabStatus { get; private set; } = new SelectedValue();
        public SelectedValue SelectedCutType { get; private set; } = new SelectedValue();
        public SelectedValue SelectedBoughtOut { get; private set; } = new SelectedValue();
        /// <summary>
        /// Rebuilt from every custom-data definition on each Update, in the order GetAllCustomData
        /// returns them.
        /// </summary>
        public List<SelectedCustomData> SelectedCustomDatas { get; private set; } = [];

        /// <summary>
        /// Runs on every Idling event. It compares the live selection with the cached one and
        /// refreshes only when the set of fabrication part ids changes.
        /// </summary>
        private void UICAPP_Idling(object sender, IdlingEventArgs e)
        {
            UIApplication uiapp = sender as UIApplication;

            if (uiapp.ActiveUIDocument != null)
            {
                List<ElementId> LastSelectedIDs = uiapp.ActiveUIDocument.Selection.GetElementIds().ToList();
                
                if(LastSelectedIDs.Count > 0)
                {
                    // Assemblies are expanded so that selecting an assembly summarises its member
                    // parts, not just the assembly element itself.
                    List<AssemblyInstance> AssemblyInstanceList = new FilteredElementCollector(VMREVIT.Document, LastSelectedIDs).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
                    foreach (AssemblyInstance Assy in AssemblyInstanceList)
                    {
                        // Union removes duplicates and keeps the original selection order, with
                        // new member ids appended at the end.
                        LastSelectedIDs = LastSelectedIDs.Union(Assy.GetMemberIds()).ToList();
                    }
                }

                // SequenceEqual is order-sensitive, so the same elements returned in a different
                // order are also treated as a change.
                if (!LastSelectedIDs.SequenceEqual(SelectedIDs))
                {
                    if (LastSelectedIDs.Count > 0)
                    {
                        SelectedIDs = LastSelectedIDs;
                        List<ElementId> LastSelectedPartIDs = new FilteredElementCollector(VMREVIT.Document, SelectedIDs).OfClass(typeof(FabricationPart)).ToElementIds().ToList();

                        if (LastSelectedPartIDs.Count > 0)
                        {
                            // Adding or removing non-part elements changes SelectedIDs but leaves
                            // the part ids equal, so no Update runs in that case.
                            if (!LastSelectedPartIDs.SequenceEqual(SelectedPartIDs))
                            {
                                SelectedPartIDs = LastSelectedPartIDs;
                                // Re-collects from SelectedIDs and keeps only valid objects, so
                                // SelectedParts can be shorter than SelectedPartIDs.
                                SelectedParts = new FilteredElementCollector(VMREVIT.Document, SelectedIDs).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().Where(x => x.IsValidObject).ToList();
                                Update();
                            }
                        }
                        else
                        {
                            // The selection holds elements but none are fabrication parts, so the
                            // summary and palette are emptied.
                            ClearSelected();
                        }
                    }
                    else
                    {
                        // An empty selection clears only when parts were previously shown, which
                        // avoids clearing the palette on every idle tick while nothing is
                        // selected.
                        if (SelectedPartIDs.Count > 0)
                        {
                            ClearSelected();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Any document change re-folds the cached SelectedParts so edits made through the palette
        /// or elsewhere show up. It does not re-read which parts are selected.
        /// </summary>
        private void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (VMREVIT.Document == null) { return; }

            // Builds a UIDocument around VMREVIT.Document only to read its current selection
            // count. Nothing is updated when the selection is empty.
            UIDocument uidoc = new UIDocument(VMREVIT.Document);
            if (uidoc.Selection.GetElementIds().Count() > 0)
            {
                Update();
            }
        }

        /// <summary>
        /// Unsubscribing first means calling Hook twice does not attach the handlers twice.
        /// Removing a handler that is not attached does nothing.
        /// </summary>
        public void Hook()
        {
            UnHook();
            VMREVIT.UICAPP.Idling += UICAPP_Idling;
            VMREVIT.UICAPP.ControlledApplication.DocumentChanged += ControlledApplication_DocumentChanged;
        }
        public void UnHook()
        {
            VMREVIT.UICAPP.Idling -= UICAPP_Idling;
            VMREVIT.UICAPP.ControlledApplication.DocumentChanged -= ControlledApplication_DocumentChanged;
        }
        /// <summary>
        /// Empties the cached selection lists as well as the merged values, so the next idle tick
        /// with a selection always counts as a change.
        /// </summary>
        public void ClearSelected()
        {
            SelectedIDs.Clear();
            SelectedPartIDs.Clear();
            SelectedParts.Clear();
            ClearForUpdate();
            ClearUI();
        }
        /// <summary>
        /// Resets every merged value and empties the dimension and custom-data lists. Update relies
        /// on this so that values from the previous fold do not count as the first part.
        /// </summary>
        private void ClearForUpdate()
        {
            SelectedItem.Clear();
            SelectedSize.Clear();
            SelectedLength.Clear();
            SelectedMaterialThickness.Clear();
            SelectedService.Clear();
            SelectedServiceType.Clear();
            SelectedSpec.Clear();
            SelectedMaterial.Clear();
            SelectedItemNumber.Clear();
            SelectedItemNotes.Clear();
            SelectedSpoolName.Clear();
            SelectedC0.Clear();
            SelectedC0Lock.Clear();
            SelectedC1.Clear();
            SelectedC1Lock.Clear();
            SelectedC2.Clear();
            SelectedC2Lock.Clear();
            SelectedC3.Clear();
            SelectedC3Lock.Clear();
            SelectedInsulationSpec.Clear();
            SelectedLevel.Clear();
            SelectedElevation.Clear();
            SelectedFabStatus.Clear();
            SelectedCutType.Clear();
            SelectedBoughtOut.Clear();
            SelectedDimensions.Clear();
            SelectedCustomDatas.Clear();
            SelectedProduct.Clear();
        }
        public void ClearUI()
        {
            VMREVIT.ItemPropertiesPalette.Clear();
        }

        /// <summary>
        /// Order matters. UpdateItem runs before UpdateSelectedProduct for each part, so the
        /// product stops merging once items differ. UpdateSelectedDimensions runs after the loop,
        /// so it sees SelectedItem.Varies for the whole selection.
        /// </summary>
        public void Update()
        {
            ClearForUpdate();

            foreach (FabricationPart Part in SelectedParts)
            {
                // Parts deleted since the selection was taken are skipped instead of being read.
                if (Part.IsValidObject)
                {
                    UpdateItem(Part);
                    UpdateSize(Part);
                    UpdateLength(Part);
                    UpdateMaterialThickness(Part);
                    UpdateService(Part);
                    UpdateServiceType(Part);
                    UpdateSpec(Part);
                    UpdateMaterial(Part);
                    UpdateItemNumber(Part);
                    UpdateItemNotes(Part);
                    UpdateSpoolName(Part);
                    UpdateConnectors(Part);
                    UpdateInsulationSpec(Part);
                    UpdateLevel(Part);
                    UpdateElevation(Part);
                    UpdateSelectedFabStatus(Part);
                    UpdateSelectedCutType(Part);
                    UpdateSelectedBoughtOut(Part);
                    UpdateSelectedProduct(Part);
                }
            }

            UpdateSelectedDimensions();
            UpdateSelectedCustomDatas();

            VMREVIT.ItemPropertiesPalette.Update();
        }

        /// <summary>
        /// Keys the item on the upper-cased part type text plus the custom id. For example, a type
        /// shown as "Elbow" with ItemCustomId 12 gives "ELBOW (12)", and any part with another type
        /// or id sets Varies.
        /// </summary>
        private void UpdateItem(FabricationPart Part)
        {

            if (!SelectedItem.Varies)
            {
                if (SelectedItem.String == null)
                {
                    SelectedItem.String = Part.get_Parameter(BuiltInParameter.ELEM_PARTTYPE_PARAM).AsValueString().ToUpper() + " (" + Part.ItemCustomId.ToString() + ")";
                }
                else if (SelectedItem.String != Part.get_Parameter(BuiltInParameter.ELEM_PARTTYPE_PARAM).AsValueString().ToUpper() + " (" + Part.ItemCustomId.ToString() + ")")
                {
                    SelectedItem.Varies = true;
                }
            }
        }
        /// <summary>
        /// Compares the size strings exactly as GetSizeString returns them, with no case folding.
        /// </summary>
        private void UpdateSize(FabricationPart Part)
        {

            if (!SelectedSize.Varies)
            {
                if (SelectedSize.String == null)
                {
                    SelectedSize.String = Part.GetSizeString();
                }
                else if (SelectedSize.String != Part.GetSizeString())
                {
                    SelectedSize.Varies = true;
                }
            }
        }
        private void UpdateLength(FabricationPart Part)
        {
            // The length is read for every part, even after Varies is set, but only used while the
            // value still matches.
            double PartLength = Part.GetLengthDimValueOrCenterLineLength();

            if (!SelectedLength.Varies)
            {
                // Formatted with the duct size spec and the document units, so lengths that round
                // to the same displayed text count as equal.
                string PartLengthString = UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), SpecTypeId.DuctSize, PartLength, true, new FormatValueOptions());

                if (SelectedLength.String == null)
                {
                    SelectedLength.String = PartLengthString;
                }
                else if (SelectedLength.String != PartLengthString)
                {
                    SelectedLength.Varies = true;
                }
            }
        }
        private void UpdateMaterialThickness(FabricationPart Part)
        {
            // Compared as an exact double after FeetToInchOrMM, so no rounding is applied before
            // the check.
            double PartMaterialThickness = Part.MaterialThickness.FeetToInchOrMM();

            if (!SelectedMaterialThickness.Varies)
            {
                if (SelectedMaterialThickness.Double == null)
                {
                    SelectedMaterialThickness.Double = PartMaterialThickness;
                }
                else if (SelectedMaterialThickness.Double != PartMaterialThickness)
                {
                    SelectedMaterialThickness.Varies = true;
                }
            }
        }
        /// <summary>
        /// The service and the following id-like properties are merged as numbers in the Long slot.
        /// The palette must map them to names itself.
        /// </summary>
        private void UpdateService(FabricationPart Part)
        {

            if (!SelectedService.Varies)
            {
                if (SelectedService.Long == null)
                {
                    SelectedService.Long = Part.ServiceId;
                }
                else if (SelectedService.Long != Part.ServiceId)
                {
                    SelectedService.Varies = true;
                }
            }
        }
        private void UpdateServiceType(FabricationPart Part)
        {

            if (!SelectedServiceType.Varies)
            {
                if (SelectedServiceType.Long == null)
                {
                    SelectedServiceType.Long = Part.ServiceType;
                }
                else if (SelectedServiceType.Long != Part.ServiceType)
                {
                    SelectedServiceType.Varies = true;
                }
            }
        }
        private void UpdateSpec(FabricationPart Part)
        {

            if (!SelectedSpec.Varies)
            {
                if (SelectedSpec.Long == null)
                {
                    SelectedSpec.Long = Part.Specification;
                }
                else if (SelectedSpec.Long != Part.Specification)
                {
                    SelectedSpec.Varies = true;
                }
            }
        }
        private void UpdateMaterial(FabricationPart Part)
        {

            if (!SelectedMaterial.Varies)
            {
                if (SelectedMaterial.Long == null)
                {
                    SelectedMaterial.Long = Part.Material;
                }
                else if (SelectedMaterial.Long != Part.Material)
                {
                    SelectedMaterial.Varies = true;
                }
            }
        }
        private void UpdateItemNumber(FabricationPart Part)
        {

            if (!SelectedItemNumber.Varies)
            {
                if (SelectedItemNumber.String == null)
                {
                    // Item number, notes and spool name are upper-cased before comparison, so
                    // values that differ only by letter case count as the same.
                    SelectedItemNumber.String = Part.ItemNumber.ToUpper();
                }
                else if (SelectedItemNumber.String != Part.ItemNumber.ToUpper())
                {
                    SelectedItemNumber.Varies = true;
                }
            }
        }
        private void UpdateItemNotes(FabricationPart Part)
        {

            if (!SelectedItemNotes.Varies)
            {
                if (SelectedItemNotes.String == null)
                {
                    SelectedItemNotes.String = Part.Notes.ToUpper();
                }
                else if (SelectedItemNotes.String != Part.Notes.ToUpper())
                {
                    SelectedItemNotes.Varies = true;
                }
            }
        }
        private void UpdateSpoolName(FabricationPart Part)
        {

            if (!SelectedSpoolName.Varies)
            {
                if (SelectedSpoolName.String == null)
                {
                    SelectedSpoolName.String = Part.SpoolName.ToUpper();
                }
                else if (SelectedSpoolName.String != Part.SpoolName.ToUpper())
                {
                    SelectedSpoolName.Varies = true;
                }
            }
        }
        /// <summary>
        /// Hangers are skipped entirely, so they never affect the connector or lock values. A
        /// selection made only of hangers leaves all eight null.
        /// </summary>
        private void UpdateConnectors(FabricationPart Part)
        {
            if (Part.IsAHanger())
            {
                return;
            }

            List<FabricationConnectorInfo> ConnectorInfoList = Part.ConnectorManager.Connectors.GetFabEndConnectorInfo();
            // Only end-connector indexes 0 to 3 are tracked. Later connectors are ignored, and a
            // part with fewer ends adds nothing to the higher indexes.
            for (int i = 0; i < ConnectorInfoList.Count; i++)
            {
                FabricationConnectorInfo ConnectorInfo = ConnectorInfoList[i];
                if(i == 0)
                {
                    if (!SelectedC0.Varies)
                    {
                        if (SelectedC0.Long == null)
                        {
                            SelectedC0.Long = ConnectorInfo.BodyConnectorId;
                        }
                        else if (SelectedC0.Long != ConnectorInfo.BodyConnectorId)
                        {
                            SelectedC0.Varies = true;
                        }
                    }
                    // The lock flag is only ever set to true and never set to false or marked as
                    // varying. Null therefore means no folded part has a locked connector at this
                    // index.
                    if (SelectedC0Lock.Bool == null)
                    {
                        if (ConnectorInfo.IsBodyConnectorLocked)
                        {
                            SelectedC0Lock.Bool = true;
                        }
                    }
                }
                else if(i == 1)
                {
                    if (!SelectedC1.Varies)
                    {
                        if (SelectedC1.Long == null)
                        {
                            SelectedC1.Long = ConnectorInfo.BodyConnectorId;
                        }
                        else if (SelectedC1.Long != ConnectorInfo.BodyConnectorId)
                        {
                            SelectedC1.Varies = true;
                        }
                    }
                    if (SelectedC1Lock.Bool == null)
                    {
                        if (ConnectorInfo.IsBodyConnectorLocked)
                        {
                            SelectedC1Lock.Bool = true;
                        }
                    }
                }
                else if(i == 2)
                {
                    if (!SelectedC2.Varies)
                    {
                        if (SelectedC2.Long == null)
                        {
                            SelectedC2.Long = ConnectorInfo.BodyConnectorId;
                        }
                        else if (SelectedC2.Long != ConnectorInfo.BodyConnectorId)
                        {
                            SelectedC2.Varies = true;
                        }
                    }
                    if (SelectedC2Lock.Bool == null)
                    {
                        if (ConnectorInfo.IsBodyConnectorLocked)
                        {
                            SelectedC2Lock.Bool = true;
                        }
                    }
                }
                else if(i == 3)
                {
                    if (!SelectedC3.Varies)
                    {
                        if (SelectedC3.Long == null)
                        {
                            SelectedC3.Long = ConnectorInfo.BodyConnectorId;
                        }
                        else if (SelectedC3.Long != ConnectorInfo.BodyConnectorId)
                        {
                            SelectedC3.Varies = true;
                        }
                    }
                    if (SelectedC3Lock.Bool == null)
                    {
                        if (ConnectorInfo.IsBodyConnectorLocked)
                        {
                            SelectedC3Lock.Bool = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Merged as a number like the service and specification, with Varies set on the first
        /// mismatch.
        /// </summary>
        private void UpdateInsulationSpec(FabricationPart Part)
        {

            if (!SelectedInsulationSpec.Varies)
            {
                if (SelectedInsulationSpec.Long == null)
                {
                    SelectedInsulationSpec.Long = Part.InsulationSpecification;
                }
                else if (SelectedInsulationSpec.Long != Part.InsulationSpecification)
                {
                    SelectedInsulationSpec.Varies = true;
                }
            }
        }
        private void UpdateLevel(FabricationPart Part)
        {

            if (!SelectedLevel.Varies)
            {
                if (SelectedLevel.Long == null)
                {
                    // Stores the numeric value of the level's ElementId, so parts on different
                    // levels set Varies.
                    SelectedLevel.Long = Part.LevelId.Value;
                }
                else if (SelectedLevel.Long != Part.LevelId.Value)
                {
                    SelectedLevel.Varies = true;
                }
            }
        }
        private void UpdateElevation(FabricationPart Part)
        {

            // The elevation mode comes from the palette's elevation type box, so that box must
            // have a selected item before Update runs.
            if (!SelectedElevation.Varies)
            {
                string PartElevType = VMREVIT.ItemPropertiesPalette.ItemDataPalette.ElevationTypeBox.SelectedItem.ToString();
                if (PartElevType == "CENTER")
                {
                    // Values are rounded to eight decimal places so that floating-point noise
                    // below that, such as 10.000000001 and 10.0, does not set Varies.
                    double PartCenterElevation = Math.Round(Part.LevelOffset, 8);

                    if (SelectedElevation.Double == null)
                    {
                        SelectedElevation.Double = PartCenterElevation;
                    }
                    else if (SelectedElevation.Double != PartCenterElevation)
                    {
                        SelectedElevation.Varies = true;
                    }
                }
                else if (PartElevType == "BOTTOM")
                {
                    double PartBottomElevation = Math.Round(Part.GetBottom(), 8);
                    if (SelectedElevation.Double == null)
                    {
                        SelectedElevation.Double = PartBottomElevation;
                    }
                    else if (SelectedElevation.Double != PartBottomElevation)
                    {
                        SelectedElevation.Varies = true;
                    }
                }
                else if (PartElevType == "TOP")
                {
                    double PartTopElevation = Math.Round(Part.GetTop(), 8);
                    if (SelectedElevation.Double == null)
                    {
                        SelectedElevation.Double = PartTopElevation;
                    }
                    else if (SelectedElevation.Double != PartTopElevation)
                    {
                        SelectedElevation.Varies = true;
                    }
                }
                else if (PartElevType == "LOWEST")
                {
                    double PartLowestElevation = Math.Round(Part.GetBottom(), 8);
                    if (SelectedElevation.Double == null)
                    {
                        SelectedElevation.Double = PartLowestElevation;
                    }
                    else if (SelectedElevation.Double > PartLowestElevation)
                    {
                        SelectedElevation.Double = PartLowestElevation;
                    }
                }
                else
                {
                    double PartHighestElevation = Math.Round(Part.GetTop(), 8);
                    if (SelectedElevation.Double == null)
                    {
                        SelectedElevation.Double = PartHighestElevation;
                    }
                    else if (SelectedElevation.Double < PartHighestElevation)
                    {
                        SelectedElevation.Double = PartHighestElevation;
                    }
                }
            }
        }

        /// <summary>
        /// Fabrication status, cut type and bought-out status follow the same
        /// first-value-then-Varies pattern as the other single properties.
        /// </summary>
        private void UpdateSelectedFabStatus(FabricationPart Part)
        {
            if (!SelectedFabStatus.Varies)
            {
                if (SelectedFabStatus.Long == null)
                {
                    SelectedFabStatus.Long = Part.PartStatus;
                }
                else if (SelectedFabStatus.Long != Part.PartStatus)
                {
                    SelectedFabStatus.Varies = true;
                }
            }
        }
        private void UpdateSelectedCutType(FabricationPart Part)
        {
            if (!SelectedCutType.Varies)
            {
                if (SelectedCutType.Long == null)
                {
                    SelectedCutType.Long = Part.CutType;
                }
                else if (SelectedCutType.Long != Part.CutType)
                {
                    SelectedCutType.Varies = true;
                }
            }
        }
        private void UpdateSelectedBoughtOut(FabricationPart Part)
        {
            if (!SelectedBoughtOut.Varies)
            {
                if (SelectedBoughtOut.Bool == null)
                {
                    SelectedBoughtOut.Bool = Part.IsBoughtOut;
                }
                else if (SelectedBoughtOut.Bool != Part.IsBoughtOut)
                {
                    SelectedBoughtOut.Varies = true;
                }
            }
        }
        /// <summary>
        /// Dimensions are only offered when every part shares the same item string. Otherwise the
        /// list stays empty after ClearForUpdate.
        /// </summary>
        private void UpdateSelectedDimensions()
        {
            if (SelectedItem.Varies)
            {
                return;
            }
            // The definitions come from the first valid part alone. Other parts are then queried
            // with those same definitions.
            FabricationPart OnlyPart = SelectedParts.FirstOrDefault(x => x.IsValidObject);
            if (OnlyPart == null)
            {
                return;
            }
            IList<FabricationDimensionDefinition> DimDefs = OnlyPart.GetDimensions();
            // Only modifiable definitions are kept, and the index given to each SelectedDimension
            // is its position in this filtered list.
            DimDefs = DimDefs.Where(x => x.IsModifiable).ToList();

            for (int i = 0; i < DimDefs.Count; i++)
            {
                SelectedDimension NewDimension = new SelectedDimension(DimDefs[i], OnlyPart, i);
                SelectedDimensions.Add(NewDimension);
            }


            // Each dimension folds every valid part, including the first one, which sets the
            // initial setting and value.
            foreach (FabricationPart Part in SelectedParts)
            {
                if (Part.IsValidObject)
                {
                    foreach (SelectedDimension Dimension in SelectedDimensions)
                    {
                        Dimension.UpdateSetting(Part);
                        Dimension.UpdateValue(Part);
                    }
                }
            }
        }

        /// <summary>
        /// Called per part from Update. Once UpdateItem has marked the items as differing, the
        /// product stops merging and keeps its first value without setting Varies.
        /// </summary>
        private void UpdateSelectedProduct(FabricationPart Part)
        {
            if (SelectedItem.Varies)
            {
                return;
            }
            
            if (!SelectedProduct.Varies)
            {
                if (SelectedProduct.Long == null)
                {
                    SelectedProduct.Long = Part.ProductListEntry;
                }
                else if (SelectedProduct.Long != Part.ProductListEntry)
                {
                    SelectedProduct.Varies = true;
                }
            }
        }

        /// <summary>
        /// One entry is added per known definition, even when no valid part exists, in which case
        /// every value stays null.
        /// </summary>
        private void UpdateSelectedCustomDatas()
        {
            List<WELVANORCustomData> WELVANORCustomDatas = WELVANORCustomData.GetAllCustomData();
            foreach (WELVANORCustomData Definition in WELVANORCustomDatas)
            {
                SelectedCustomDatas.Add(new SelectedCustomData(Definition));
            }

            foreach (FabricationPart Part in SelectedParts)
            {
                if (Part.IsValidObject)
                {
                    foreach (SelectedCustomData CustomData in SelectedCustomDatas)
                    {
                        CustomData.UpdateValue(Part);
                    }
                }
            }
        }
    }
}

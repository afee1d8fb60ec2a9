/*
 * Reads and edits five property groups for the fabrication parts reported by the palette's
 * selection monitor: top elevation, fabrication status, cut type, bought-out flag and dimensions.
 * The Update methods copy the monitor's aggregated values into the boxes and show "VARIES" when
 * the selected parts differ. The Opened handlers fill each drop-down with the distinct values
 * found in the selection, except that the fabrication status box lists every status when it is not
 * in a selection mode. The SelectionChanged and key handlers do not edit the model themselves;
 * they raise events, and the Change methods do the filtering or the edits inside their own
 * transactions. ChangedDimItem is shared state: the dimension handlers set it before raising an
 * event, ChangeDimensionSetting reads it, and UpdateDimensions uses it to move keyboard focus
 * after the rows are rebuilt.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = MELRALOR.UI.ComboBox;

namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for ItemDataPalette.xaml
    /// </summary>
    public partial class ItemDataPalette : System.Windows.Controls.UserControl
    {
        #region Elevation

        /// <summary>
        /// Finds the highest top among the selected non-coupling parts and computes deltaZ = Value
        /// - that top. Every selected part, coupling or not, then moves by deltaZ, as do the
        /// selected family instances and MEP curves. For example, with tops of 10.0 and 12.5 and a
        /// Value of 15, deltaZ is 2.5, so everything rises by 2.5 and the highest top ends at 15.
        /// If the selection is empty or holds only couplings, the method returns before any
        /// transaction opens.
        /// </summary>
        private void SetHighestElevation(double Value)
        {
            List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            // Couplings are left out only when finding the reference top; they still move, because
            // the loop below uses SelectedParts.
            List<FabricationPart> SelectedPartsCouplingExcluded = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => !x.IsCoupling()).ToList();
            FabricationPart FabPart = SelectedPartsCouplingExcluded.FirstOrDefault();
            if (FabPart == null) return;

            KeyValuePair<FabricationPart, double> ElevationItem = new KeyValuePair<FabricationPart, double>(FabPart, FabPart.GetTop());
            // Connector pairs are captured before anything is disconnected. Pairs from family
            // instances and curves are added later, and the whole set goes to Recouple at the end.
            Dictionary<Autodesk.Revit.DB.Connector, Autodesk.Revit.DB.Connector> CouplesSet = SelectedParts.GetCoupledConnectors();

            foreach (FabricationPart FabItem in SelectedPartsCouplingExcluded)
            {
                double FabItemElevation = FabItem.GetTop();
                // The comparison is strict, so when two parts share the highest top, the first one
                // found stays the reference.
                if (FabItemElevation > ElevationItem.Value) ElevationItem = new KeyValuePair<FabricationPart, double>(FabItem, FabItemElevation);
            }
            using (VMTransaction tx = new VMTransaction("SET HIGHEST ELEVATION", false))
            {
                double deltaZ = Value - ElevationItem.Value;
                // When deltaZ is zero no element moves, but Regenerate, Couple, Recouple and
                // Commit still run.
                if (deltaZ != 0)
                {
                    foreach (FabricationPart FabItem in SelectedParts)
                    {
                        // Parts that are no longer valid objects are skipped rather than moved.
                        if (FabItem.IsValidObject)
                        {
                            // Each part's connectors are disconnected before it moves;
                            // reconnection happens only after every element has moved, through
                            // Couple and Recouple.
                            FabItem.DisconnectAllConnectors();
                            XYZ vTo = new XYZ(FabItem.Origin.X, FabItem.Origin.Y, FabItem.Origin.Z + deltaZ);
                            // The result is always (0, 0, deltaZ). The origin only serves to build
                            // it.
                            XYZ vectorElevated = vTo - FabItem.Origin;
                            ElementTransformUtils.MoveElement(VMREVIT.Document, FabItem.Id, vectorElevated);
                            VMREVIT.Document.Regenerate();
                        }
                    }
                    // A second pass over the raw selected IDs moves the non-fabrication elements:
                    // family instances that have an MEPModel, and MEP curves.
                    List<ElementId> SelectedIDs = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedIDs;
                    foreach (ElementId ID in SelectedIDs)
                    {
                        Element element = VMREVIT.Document.GetElement(ID);
                        if(element is FamilyInstance)
                        {
                            FamilyInstance fitting = element as FamilyInstance;
                            if (fitting.MEPModel != null)
                            {
                                List<Connector> connList = fitting.MEPModel.ConnectorManager.Connectors.GetConnectors();
                                if (connList.Count > 0)
                                {
                                    foreach (Connector conn in connList)
                                    {
                                        if (conn.IsConnected)
                                        {
                                            foreach (Connector connector in conn.AllRefs)
                                            {
                                                // ContainsKey keeps only the first reference of each
                                                // connector, yet every reference is disconnected. A
                                                // connector joined to A and B is stored as conn→A,
                                                // but it is cut from both.
                                                if (!CouplesSet.ContainsKey(conn)) CouplesSet.Add(conn, connector);
                                                conn.DisconnectFrom(connector);
                                            }
                                        }
                                    }
                                    // The first connector only provides a reference point, so the
                                    // move is again purely vertical by deltaZ. An element with no
                                    // connectors is not moved.
                                    Connector conn0 = connList.First();
                                    XYZ vTo = new XYZ(conn0.Origin.X, conn0.Origin.Y, conn0.Origin.Z + deltaZ);
                                    XYZ vectorElevated = vTo - conn0.Origin;
                                    ElementTransformUtils.MoveElement(VMREVIT.Document, element.Id, vectorElevated);
                                    VMREVIT.Document.Regenerate();
                                }
                            }
                        }
                        // Elements that are neither family instances nor MEP curves are left where
                        // they are.
                        if(element is MEPCurve)
                        {
                            MEPCurve curve = element as MEPCurve;
                            List<Connector> connList = curve.ConnectorManager.Connectors.GetConnectors();
                            if(connList.Count > 0)
                            {
                                foreach (Connector conn in connList)
                                {
                                    if (conn.IsConnected)
                                    {
                                        foreach(Connector connector in conn.AllRefs)
                                        {
                                            if(!CouplesSet.ContainsKey(conn)) CouplesSet.Add(conn, connector);
                                            conn.DisconnectFrom(connector);
                                        }
                                    }
                                }
                                Connector conn0 = connList.First();
                                XYZ vTo = new XYZ(conn0.Origin.X, conn0.Origin.Y, conn0.Origin.Z + deltaZ);
                                XYZ vectorElevated = vTo - conn0.Origin;
                                ElementTransformUtils.MoveElement(VMREVIT.Document, element.Id, vectorElevated);
                                VMREVIT.Document.Regenerate();
                            }
                        }
                    }
                }
                // The final regenerate comes before reconnection. If anything throws before
                // Commit, the using block disposes the transaction without committing it.
                VMREVIT.Document.Regenerate();
                SelectedParts.Couple();
                CouplesSet.Recouple();
                tx.Commit();
            }
        }

        #endregion

        #region FabStatus

        /// <summary>
        /// When the statuses differ the box shows "VARIES". Otherwise the name comes from the
        /// monitor's Long value, and a null value falls back to -1.
        /// </summary>
        private void UpdateFabStatusBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedFabStatus.Varies)
            {
                FabStatusBox.SelectedText = "VARIES";
                return;
            }
            FabStatusBox.SelectedText = new WELVANORStatus((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedFabStatus.Long.GetValueOrDefault(-1)).GetName();
        }

        /// <summary>
        /// In the Selected and Deselected modes the list holds only the statuses present in the
        /// selection, since those modes filter by status. In any other mode it holds the full list
        /// from GetStatuses, so a new status can be assigned.
        /// </summary>
        private void FabStatusBox_Opened(object sender, RoutedEventArgs e)
        {
            FabStatusBox.ClearItems();
            List<WELVANORStatus> statuses = new List<WELVANORStatus>();
            if (FabStatusBoxToggle.CurrentMode == ToggleModeButton.Mode.Selected || FabStatusBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselected)
            {
                List<FabricationPart> SelectedFabricationParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
                List<WELVANORStatus> SelectedfabricationPartStatuses = SelectedFabricationParts.Select(x => new WELVANORStatus(x.PartStatus)).ToList();

                foreach (WELVANORStatus FabStatus in SelectedfabricationPartStatuses)
                {
                    // De-duplication depends on how WELVANORStatus compares equal.
                    if (!statuses.Contains(FabStatus)) statuses.Add(FabStatus);
                }
            }
            else
            {
                statuses = WELVANORStatus.GetStatuses();
            }
            
            foreach (WELVANORStatus FabStatus in statuses)
            {
                FabStatusBox.Items.Add(FabStatus);
            }
        }

        /// <summary>
        /// The handler only raises the event; the work is done elsewhere, through the event.
        /// </summary>
        private void FabStatusBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeFabStatusEvent.Raise();
        }

        /// <summary>
        /// Behavior depends on the toggle mode. Selected keeps the parts whose PartStatus equals
        /// the chosen ID, and Deselected keeps the rest. For example, with statuses 1, 2, 2 and 2
        /// chosen, Selected leaves the two parts with status 2. Any other mode writes the status to
        /// the parts in one transaction.
        /// </summary>
        private void ChangeFabStatus()
        {
            WELVANORStatus SelectedStatus = FabStatusBox.SelectedItem as WELVANORStatus;
            List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            if (FabStatusBoxToggle.CurrentMode == ToggleModeButton.Mode.Selected)
            {
                List<ElementId> ids = SelectedParts.Where(x => x.PartStatus == SelectedStatus.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ids);
            }
            else if (FabStatusBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselected)
            {
                List<ElementId> ids = SelectedParts.Where(x => x.PartStatus != SelectedStatus.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ids);
            }
            else
            {
                using (VMTransaction tx = new VMTransaction("CHANGE FABRICATION STATUS", false))
                {
                    foreach (FabricationPart Part in SelectedParts)
                    {
                        // Parts that already have the status are skipped, so UpdateVmFabStatus
                        // runs only for parts that actually change.
                        if (Part.PartStatus != SelectedStatus.ID)
                        {
                            Part.PartStatus = SelectedStatus.ID;
                            VMParameters.UpdateVmFabStatus(Part);
                        }
                    }
                    tx.Commit();
                }
            }
        }

        #endregion

        #region CutType

        /// <summary>
        /// The null check comes before the Varies check, so a missing value shows a blank box
        /// whatever Varies holds.
        /// </summary>
        private void UpdateCutTypeBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedCutType.Long == null)
            {
                CutTypeBox.SelectedText = "";
                return;
            }
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedCutType.Varies)
            {
                CutTypeBox.SelectedText = "VARIES";
                return;
            }
            CutTypeBox.SelectedText = new WELVANORCutType((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedCutType.Long).GetName();
        }

        private void CutTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeCutTypeEvent.Raise();
        }

        /// <summary>
        /// Only the distinct cut types already present in the selection are offered; unlike
        /// fabrication status, there is no full list to assign from.
        /// </summary>
        private void CutTypeBox_Opened(object sender, RoutedEventArgs e)
        {
            CutTypeBox.ClearItems();
            List<WELVANORCutType> statuses = new List<WELVANORCutType>();
            List<FabricationPart> SelectedFabricationParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            List<WELVANORCutType> SelectedfabricationPartCutTypes = SelectedFabricationParts.Select(x => new WELVANORCutType(x.CutType)).ToList();

            foreach (WELVANORCutType CutType in SelectedfabricationPartCutTypes)
            {
                // De-duplication depends on how WELVANORCutType compares equal.
                if (!statuses.Contains(CutType)) statuses.Add(CutType);
            }

            foreach (WELVANORCutType CutType in statuses)
            {
                CutTypeBox.Items.Add(CutType);
            }
        }

        /// <summary>
        /// This method only narrows the selection. In any mode other than Selected or Deselected it
        /// does nothing.
        /// </summary>
        private void ChangeCutType()
        {
            WELVANORCutType SelectedCutType = CutTypeBox.SelectedItem as WELVANORCutType;
            List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            if (CutTypeBoxToggle.CurrentMode == ToggleModeButton.Mode.Selected)
            {
                List<ElementId> ids = SelectedParts.Where(x => x.CutType == SelectedCutType.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ids);
            }
            else if (CutTypeBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselected)
            {
                List<ElementId> ids = SelectedParts.Where(x => x.CutType != SelectedCutType.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ids);
            }
        }

        #endregion

        #region BoughtOut

        /// <summary>
        /// The box shows TRUE or FALSE in upper case, a blank when there is no value, and VARIES
        /// when the parts disagree.
        /// </summary>
        private void UpdateBoughtOutBox()
        {
            if(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedBoughtOut.Bool == null)
            {
                BoughtOutBox.SelectedText = "";
                return;
            }
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedBoughtOut.Varies)
            {
                BoughtOutBox.SelectedText = "VARIES";
                return;
            }
            BoughtOutBox.SelectedText = Convert.ToBoolean(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedBoughtOut.Bool.Value).ToString().ToUpper();
        }

        /// <summary>
        /// The items are the upper-cased strings "TRUE" and "FALSE", not bool values;
        /// ChangeBoughtOut depends on that text.
        /// </summary>
        private void BoughtOutBox_Opened(object sender, RoutedEventArgs e)
        {
            BoughtOutBox.ClearItems();
            List<bool> statuses = new List<bool>();
            List<FabricationPart> SelectedFabricationParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            List<bool> SelectedfabricationPartBoughtOutDecimal = SelectedFabricationParts.Select(x => x.IsBoughtOut).ToList();

            foreach (bool boughtOut in SelectedfabricationPartBoughtOutDecimal)
            {
                if (!statuses.Contains(boughtOut)) statuses.Add(boughtOut);
            }

            foreach (bool boughtOut in statuses)
            {
                BoughtOutBox.Items.Add(boughtOut.ToString().ToUpper());
            }
        }

        private void BoughtOutBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeBoughtOutEvent.Raise();
        }

        private void ChangeBoughtOut()
        {
            // Any item other than the exact text "TRUE" counts as false.
            Boolean SelectedBoughtOut = BoughtOutBox.SelectedItem.ToString() == "TRUE";
            List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            if (BoughtOutBoxToggle.CurrentMode == ToggleModeButton.Mode.Selected)
            {
                List<ElementId> ids = SelectedParts.Where(x => x.IsBoughtOut == SelectedBoughtOut).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ids);
            }
            else if (BoughtOutBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselected)
            {
                List<ElementId> ids = SelectedParts.Where(x => x.IsBoughtOut != SelectedBoughtOut).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ids);
            }
        }

        #endregion

        #region Dimensions

        /// <summary>
        /// The three panels are rebuilt in parallel, one row per selected dimension, so child i in
        /// each panel belongs to the same DimensionItem. The focus logic below relies on that
        /// alignment and on DimIndex matching the row position.
        /// </summary>
        private void UpdateDimensions()
        {
            DimNamePanel.Children.Clear();
            DimSettingPanel.Children.Clear();
            DimValuePanel.Children.Clear();
            DimensionsPanel.Visibility = Visibility.Collapsed;

            List<SelectionMonitor.SelectedDimension> selectedDimensions = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedDimensions;
            if (selectedDimensions.Count < 1)
            {
                ChangedDimItem = null;
                // With no dimensions the section stays collapsed, and a pending focus request is
                // dropped.
                return;
            }
            DimensionsPanel.Visibility = Visibility.Visible;

            foreach (SelectionMonitor.SelectedDimension dim in selectedDimensions)
            {
                DimensionItem item = new DimensionItem(dim);
                DimNamePanel.Children.Add(item.DimensionNameBox);
                DimSettingPanel.Children.Add(item.DimensionSettingBox);
                DimValuePanel.Children.Add(item.DimensionValueBox);
                // Handlers are attached to the freshly built boxes; the old boxes were discarded
                // by the Clear calls above.
                item.DimensionSettingBox.SelectionChanged += DimensionSettingBox_SelectionChanged;
                item.DimensionValueBox.PreviewKeyDown += DimensionValueBox_PreviewKeyDown;
            }

            // After a value change, focus moves to the next modifiable value box after the changed
            // row, wrapping to the start. For example, with four rows and changed DimIndex 1,
            // where row 2 is not modifiable and row 3 is, focus goes to row 3. If nothing after
            // the changed row is modifiable, the search from row 0 can land back on the same row.
            if (ChangedDimItem != null)
            {
                int index = ChangedDimItem.SelectedDimension.DimIndex + 1;
                // The item is cleared before searching, so focus moves only once per change.
                ChangedDimItem = null;
                for (int i = index; i < DimValuePanel.Children.Count; i++)
                {
                    TextBox box = DimValuePanel.Children[i] as TextBox;
                    DimensionItem item = box.Tag as DimensionItem;
                    if (item.SelectedDimension.DimDef.IsModifiable)
                    {
                        Keyboard.Focus(box);
                        return;
                    }

                }
                for (int i = 0; i < DimValuePanel.Children.Count; i++)
                {
                    TextBox box = DimValuePanel.Children[i] as TextBox;
                    DimensionItem item = box.Tag as DimensionItem;
                    if (item.SelectedDimension.DimDef.IsModifiable)
                    {
                        Keyboard.Focus(box);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Return and Tab record the row and raise the change event. ChangedDimItem stays set, so
        /// that UpdateDimensions can move focus onward when it next runs.
        /// </summary>
        private void DimensionValueBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                TextBox box = sender as TextBox;
                DimensionItem item = box.Tag as DimensionItem;
                ChangedDimItem = item;
                ChangeDimensionValueEvent.Raise();
                return;
            }
            else if (e.Key == Key.Down)
            {
                // The arrow keys cast the sender to TextBoxWrapper and reset its text to the
                // stored value, which discards any uncommitted typing before focus moves.
                TextBoxWrapper box = sender as TextBoxWrapper;
                DimensionItem item = box.Tag as DimensionItem;
                box.Text = item.SelectedDimension.Value.String;

                // Down searches forward from the next row for a modifiable box, then wraps around
                // from row 0.
                int index = item.SelectedDimension.DimIndex + 1;
                ChangedDimItem = null;
                for (int i = index; i < DimValuePanel.Children.Count; i++)
                {
                    TextBox tb = DimValuePanel.Children[i] as TextBox;
                    DimensionItem newitem = tb.Tag as DimensionItem;
                    if (newitem.SelectedDimension.DimDef.IsModifiable)
                    {
                        Keyboard.Focus(tb);
                        return;
                    }

                }
                for (int i = 0; i < DimValuePanel.Children.Count; i++)
                {
                    TextBox tb = DimValuePanel.Children[i] as TextBox;
                    DimensionItem newitem = tb.Tag as DimensionItem;
                    if (newitem.SelectedDimension.DimDef.IsModifiable)
                    {
                        Keyboard.Focus(tb);
                        return;
                    }
                }
            }
            else if (e.Key == Key.Up)
            {
                TextBoxWrapper box = sender as TextBoxWrapper;
                DimensionItem item = box.Tag as DimensionItem;
                box.Text = item.SelectedDimension.Value.String;

                // Up searches backward from the previous row, then wraps around from the last row.
                int index = item.SelectedDimension.DimIndex - 1;
                ChangedDimItem = null;
                // The i > -1 guard stops the backward scan at row 0. When DimIndex is 0, index is
                // -1, so this loop does not run and the wrap-around loop starts at the last row.
                for (int i = index; i < DimValuePanel.Children.Count && i > -1 ; i--)
                {
                    TextBox tb = DimValuePanel.Children[i] as TextBox;
                    DimensionItem newitem = tb.Tag as DimensionItem;
                    if (newitem.SelectedDimension.DimDef.IsModifiable)
                    {
                        Keyboard.Focus(tb);
                        return;
                    }

                }
                for (int i = DimValuePanel.Children.Count - 1; i > -1; i--)
                {
                    TextBox tb = DimValuePanel.Children[i] as TextBox;
                    DimensionItem newitem = tb.Tag as DimensionItem;
                    if (newitem.SelectedDimension.DimDef.IsModifiable)
                    {
                        Keyboard.Focus(tb);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Records which row's setting changed so that the raised event's work can read it from
        /// ChangedDimItem.
        /// </summary>
        private void DimensionSettingBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            DimensionItem item = box.Tag as DimensionItem;
            ChangedDimItem = item;
            ChangeDimensionSettingEvent.Raise();
            return;
        }

        /// <summary>
        /// Applies the chosen setting text to every selected part whose calculated value,
        /// upper-cased, differs from it. Hangers are disconnected first. For a bearing hanger, the
        /// bearer centerline midpoint is measured before and after the change, and the part is
        /// moved by RevitMethods.VectorTo(midPoint2, midPoint1), which ties its final position to
        /// the original midpoint.
        /// </summary>
        private void ChangeDimensionSetting()
        {
            string SelectedDimensionSetting = ChangedDimItem.DimensionSettingBox.SelectedText;
            using (VMTransaction tx = new VMTransaction("CHANGE DIMENSION SETTING", false))
            {
                try
                {
                    foreach (FabricationPart Part in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                    {
                        IList<String> settings = Part.GetDimensionCalculatedOptions(ChangedDimItem.SelectedDimension.DimDef);
                        // Only the part's value is upper-cased before the comparison; the selected
                        // text is compared as it stands.
                        String curValue = Part.GetCalculatedDimensionValue(ChangedDimItem.SelectedDimension.DimDef).ToUpper();

                        if (curValue != SelectedDimensionSetting)
                        {
                            if (Part.IsAHanger() == true)
                            {
                                Part.DisconnectHanger();
                                if (Part.IsBearingHanger() == true)
                                {
                                    FabricationHostedInfo hostedInfo = Part.GetHostedInfo();
                                    Line bearerCL1 = hostedInfo.GetBearerCenterline();
                                    XYZ midPoint1 = RevitMethods.Midpoint(bearerCL1.GetEndPoint(0), bearerCL1.GetEndPoint(1));

                                    // The setting must change between the two centerline readings,
                                    // because the move is derived from the difference between
                                    // them.
                                    Part.SetCalculatedDimensionValue(ChangedDimItem.SelectedDimension.DimDef, SelectedDimensionSetting);

                                    Line bearerCL2 = hostedInfo.GetBearerCenterline();
                                    XYZ midPoint2 = RevitMethods.Midpoint(bearerCL2.GetEndPoint(0), bearerCL2.GetEndPoint(1));
                                    Part.Location.Move(RevitMethods.VectorTo(midPoint2, midPoint1));
                                }
                                else
                                {
                                    Part.SetCalculatedDimensionValue(ChangedDimItem.SelectedDimension.DimDef, SelectedDimensionSetting);
                                }
                            }
                            else
                            {
                                Part.SetCalculatedDimensionValue(ChangedDimItem.SelectedDimension.DimDef, SelectedDimensionSetting);
                            }
                        }
                    }
                    // The commit runs once, after every part has been processed, so the edits land
                    // together.
                    tx.Commit();
                }
                catch (Exception)
                {
                    // On any exception, the pending row is cleared so no focus move follows, and
                    // the transaction is aborted, which drops the changes made to earlier parts.
                    ChangedDimItem = null;
                    tx.Abort();
                }
            }
        }

        #endregion
    }
}

/*
 * Drives the palette's material, item number, notes, spool name and C0 connector fields for the
 * parts that `SelectionMonitor` reports as selected. Each field follows one pattern. An
 * `Update…Box` method fills the control from the monitor's combined value, which is blank when
 * there is no value and "VARIES" when the parts differ. A key or selection handler raises the
 * field's change event. The matching `Change…` method then either narrows the Revit selection or
 * writes the new value in a `VMTransaction`, depending on the field's toggle mode. Edits that
 * touch connectors disconnect first, regenerate the document and couple again before committing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace WELVANOR
{
    // INTERACTION LOGIC
    public partial class ItemDataPalette
    {
        #region MATERIAL

        private void ChangeMaterial()
        {
            var SelectedMaterial = MaterialBox.SelectedItem as WELVANORMaterial;
            var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            var NewSelectionValue = new List<ElementId>();

            // The toggle decides what the chosen material does. SELECTION keeps only parts already
            // made of it, DESELECTION keeps only parts not made of it, and MODIFICATION applies it
            // to every selected part. Any other mode does nothing. For example, with three
            // selected parts of materials A, A and B and A chosen, SELECTION leaves the two A
            // parts selected and DESELECTION leaves only the B part.
            if (MaterialBoxToggle.CurrentMode == ToggleModeButton.Mode.SELECTION)
            {
                NewSelectionValue = Val
                    .Where(x => x.Material == SelectedMaterial.ID)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(NewSelectionValue);
                return;
            }
            else if (MaterialBoxToggle.CurrentMode == ToggleModeButton.Mode.DESELECTION)
            {
                NewSelectionValue = Val
                    .Where(x => x.Material != SelectedMaterial.ID)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(NewSelectionValue);
                return;
            }

            if (MaterialBoxToggle.CurrentMode == ToggleModeButton.Mode.MODIFICATION)
            {
                ChangeMaterialID(SelectedMaterial);
            }
        }

        /// <summary>
        /// Changes the material of every selected part inside one transaction. If any step throws,
        /// the whole transaction is aborted, so no part keeps a new material, and the user is told
        /// the material is incompatible.
        /// </summary>
        private void ChangeMaterialID(WELVANORMaterial NewMaterial)
        {
            var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            using (var T = new VMTransaction("CHANGE MATERIAL", false))
            {
                try
                {
                    foreach (var V in Val)
                    {
                        // Each part's connections are broken before its material is set, and
                        // `Couple` reconnects the same parts after the loop.
                        V.DisconnectAllConnectors();
                        V.Material = NewMaterial.ID;
                    }
                    // `Regenerate` runs before `Couple` so coupling works on the parts with their
                    // new material applied.
                    VMREVIT.Document.Regenerate();
                    Val.Couple();
                    T.Commit();
                }
                catch (Exception)
                {
                    T.Abort();
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE MATERIAL", true);
                }
            }
        }

        #endregion
        #region ITEM NUMBER

        /// <summary>
        /// A null string is tested before `Varies`, so an empty or missing value always shows a
        /// blank box rather than "VARIES".
        /// </summary>
        private void UpdateNumberBox()
        {
            var ItemNumber = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItemNumber;
            if (ItemNumber.String == null)
            {
                ItemNumberBox.Text = "";
                return;
            }
            if (ItemNumber.Varies)
            {
                ItemNumberBox.Text = "VARIES";
                return;
            }
            ItemNumberBox.Text = ItemNumber.String;
        }
        private void ItemNumberBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is ignored while the box shows the "VARIES" placeholder in any letter case.
            // This stops the placeholder text from being written as the item number of all
            // selected parts.
            if (e.Key == Key.Enter && ItemNumberBox.Text.ToUpper() != "VARIES")
            {
                ChangeItemNumberEvent.Raise();
            }
        }
        private void ChangeItemNumber()
        {

            // Input is upper-cased, and whitespace-only input becomes an empty string, so pressing
            // Enter on a blank box clears the item number in MODIFICATION mode.
            var SelectedItemNumber = ItemNumberBox.Text.ToUpper();
            if (string.IsNullOrWhiteSpace(SelectedItemNumber)) { SelectedItemNumber = ""; }
            var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            if (ItemNumberBoxToggle.CurrentMode == ToggleModeButton.Mode.SELECTION)
            {
                // Both sides are upper-cased, so matching ignores case. Typing "a1" selects a part
                // numbered "A1".
                var Intermediate = Val
                    .Where(x => x.ItemNumber.ToUpper() == SelectedItemNumber)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(Intermediate);
                return;
            }
            else if (ItemNumberBoxToggle.CurrentMode == ToggleModeButton.Mode.DESELECTION)
            {
                var Intermediate = Val
                    .Where(x => x.ItemNumber.ToUpper() != SelectedItemNumber)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(Intermediate);
                return;
            }

            // Any mode other than SELECTION or DESELECTION falls through to writing the value.
            // This is unlike `ChangeMaterial`, which writes only in MODIFICATION mode. No
            // exception is caught here.
            using (var T = new VMTransaction("CHANGE ITEM NUMBER", false))
            {
                foreach (var V in Val)
                {
                    // Every selected part receives the upper-cased text, so "a1" is stored as
                    // "A1".
                    V.ItemNumber = SelectedItemNumber;
                }
                T.Commit();
            }
        }

        #endregion
        #region ITEM NOTES

        /// <summary>
        /// Same display rules as the item number box: blank for a null string, "VARIES" when parts
        /// differ, otherwise the shared notes.
        /// </summary>
        private void UpdateNotesBox()
        {
            var ItemNotes = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItemNotes;
            if (ItemNotes.String == null)
            {
                ItemNotesBox.Text = "";
                return;
            }
            if (ItemNotes.Varies)
            {
                ItemNotesBox.Text = "VARIES";
                return;
            }
            ItemNotesBox.Text = ItemNotes.String;
        }
        private void ItemNotesBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && ItemNotesBox.Text.ToUpper() != "VARIES")
            {
                ChangeItemNotesEvent.Raise();
            }
        }
        private void ChangeItemNotes()
        {
            // Notes follow the item number rules: upper-cased, whitespace-only becomes empty, and
            // case-insensitive matching in the filter modes.
            var SelectedItemNotes = ItemNotesBox.Text.ToUpper();
            if (string.IsNullOrWhiteSpace(SelectedItemNotes)) { SelectedItemNotes = ""; }

            var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            if (ItemNotesBoxToggle.CurrentMode == ToggleModeButton.Mode.SELECTION)
            {
                var Intermediate = Val
                    .Where(x => x.Notes.ToUpper() == SelectedItemNotes)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(Intermediate);
                return;
            }
            else if (ItemNotesBoxToggle.CurrentMode == ToggleModeButton.Mode.DESELECTION)
            {
                var Intermediate = Val
                    .Where(x => x.Notes.ToUpper() != SelectedItemNotes)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(Intermediate);
                return;
            }

            using (var T = new VMTransaction("CHANGE ITEM NOTES", false))
            {
                foreach (var V in Val)
                {
                    V.Notes = SelectedItemNotes;
                    // `UpdateVmFabNotes` runs for each part straight after its notes are set,
                    // inside the same transaction, so both changes commit or are discarded
                    // together.
                    VMParameters.UpdateVmFabNotes(V);
                }
                T.Commit();
            }
        }

        #endregion
        #region SPOOL NAME

        /// <summary>
        /// Same display rules as the other text boxes, applied to the spool name.
        /// </summary>
        private void UpdateSpoolNameBox()
        {
            var SpoolName = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSpoolName;
            if (SpoolName.String == null)
            {
                SpoolNameBox.Text = "";
                return;
            }
            if (SpoolName.Varies)
            {
                SpoolNameBox.Text = "VARIES";
                return;
            }
            SpoolNameBox.Text = SpoolName.String;
        }
        private void SpoolNameBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && SpoolNameBox.Text.ToUpper() != "VARIES")
            {
                ChangeSpoolNameEvent.Raise();
            }
        }
        private void ChangeSpoolName()
        {

            // Spool names are upper-cased and blanks normalised to an empty string, as for item
            // numbers and notes.
            var SelectedSpoolName = SpoolNameBox.Text.ToUpper();
            if (string.IsNullOrWhiteSpace(SelectedSpoolName)) { SelectedSpoolName = ""; }

            var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
            if (SpoolNameBoxToggle.CurrentMode == ToggleModeButton.Mode.SELECTION)
            {
                var Intermediate = Val
                    .Where(x => x.SpoolName.ToUpper() == SelectedSpoolName)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(Intermediate);
                return;
            }
            else if (SpoolNameBoxToggle.CurrentMode == ToggleModeButton.Mode.DESELECTION)
            {
                var Intermediate = Val
                    .Where(x => x.SpoolName.ToUpper() != SelectedSpoolName)
                    .Select(x => x.Id)
                    .ToList();
                SelectionManager.SetSelection(Intermediate);
                return;
            }

            using (var T = new VMTransaction("CHANGE SPOOL NAME", false))
            {
                foreach (var V in Val)
                {
                    V.SpoolName = SelectedSpoolName;
                    // `UpdateVmSpoolName` is called per part inside the transaction, right after
                    // the spool name changes.
                    VMParameters.UpdateVmSpoolName(V);
                }
                T.Commit();
            }
        }

        #endregion
        #region C0 PROPERTIES

        /// <summary>
        /// With no connector value, the box is blank and the connector panel is collapsed.
        /// Otherwise the panel is shown with either "VARIES" or the upper-cased connector name that
        /// the fabrication configuration gives for the stored id.
        /// </summary>
        private void UpdateC0Box()
        {
            var C0 = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC0;
            var C0Locked = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC0Lock;
            if (C0.Long.HasValue == false)
            {
                C0Box.SelectedText = "";
                ConnectorPanel.Visibility = Visibility.Collapsed;
            }
            else if (C0.Varies == true)
            {
                C0Box.SelectedText = "VARIES";
                ConnectorPanel.Visibility = Visibility.Visible;
            }
            else
            {
                C0Box.SelectedText
                    = VMREVIT.Document.FabConfig().GetFabricationConnectorName((int)C0.Long.Value).ToUpper();
                ConnectorPanel.Visibility = Visibility.Visible;
            }
            // A missing lock value is shown as unlocked.
            C0Lock.Locked = C0Locked.Bool.GetValueOrDefault(false);
        }
        /// <summary>
        /// The dropdown is rebuilt each time it opens. MODIFICATION mode lists every definition
        /// compatible with the selection's domain and profile types. The filter modes list only the
        /// definitions currently on connector index 0 of the selected parts.
        /// </summary>
        private void C0Box_Opened(object sender, RoutedEventArgs e)
        {
            C0Box.Clear();
            List<ExpandingListComboItem> L = new List<ExpandingListComboItem>();

            if (C0BoxToggle.CurrentMode == ToggleModeButton.Mode.MODIFICATION)
            {
                L = GetEditConnecorExpandingLists();
            }
            else
            {
                L = GetFilterConnecorExpandingLists(0);
            }
            foreach (var I in L)
            {
                C0Box.AddList(I);
            }
        }
        private void C0Box_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ChangeC0Event.Raise();
        }
        private void C0Lock_StateChanged(object sender, System.EventArgs e)
        {
            ChangeC0LockEvent.Raise();
        }
        /// <summary>
        /// Sets the body connector lock on the first end connector of each selected non-hanger part
        /// whose current lock differs from the control. Parts already matching are left connected.
        /// </summary>
        private void ChangeC0Lock()
        {
            var T3Taps = new List<FabricationPart>();
            using (var T = new VMTransaction("CHANGE C0 LOCK", false))
            {
                var Lock = C0Lock.Locked;
                var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => x.IsAHanger() == false).ToList();
                foreach (var V in Val)
                {
                    // Parts that are no longer valid objects are skipped, since a part can be
                    // replaced while earlier parts in the loop are regenerated.
                    if (V.IsValidObject == true)
                    {
                        List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(V);
                        if (Connectors.Count >= 1)
                        {
                            var C = Connectors[0];
                            var CurrentValue = C.Info.IsBodyConnectorLocked;
                            if (CurrentValue != Lock)
                            {
                                // The connector and the part's taps are disconnected before the
                                // lock changes. The returned taps are gathered in `T3Taps` so they
                                // can be coupled again after the loop.
                                C.Disconnect();
                                // T3Taps collects the taps of every part that was changed, so
                                // all of them are coupled again after the loop.
                                T3Taps.AddRange(V.DisconnectTaps());
                                C.Info.IsBodyConnectorLocked = Lock;
                                VMREVIT.Document.Regenerate();

                                // `Regenerate` can leave the part invalid, so the lock is only set
                                // again (flipped and restored to `Lock`) when the part still
                                // exists.
                                if (V.IsValidObject == true)
                                {
                                    C.Info.IsBodyConnectorLocked = !Lock;
                                    C.Info.IsBodyConnectorLocked = Lock;
                                }
                            }
                        }
                    }
                }
                // After a final regenerate, the collected taps are coupled first and then every
                // selected part, including hangers, because this call uses the unfiltered
                // selection. No exception is caught in this method.
                VMREVIT.Document.Regenerate();
                T3Taps.Couple();
                VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                T.Commit();
            }
        }
        /// <summary>
        /// In the filter modes the chosen definition is passed to `FilterConnectors` with connector
        /// index 0, with true for SELECTION and false for DESELECTION.
        /// </summary>
        private void ChangeC0()
        {
            var SelectedC0 = C0Box.SelectedItem as WELVANORConnectorDefinition;
            if (C0BoxToggle.CurrentMode == ToggleModeButton.Mode.SELECTION)
            {
                FilterConnectors(SelectedC0, 0, true);
                return;
            }
            else if (C0BoxToggle.CurrentMode == ToggleModeButton.Mode.DESELECTION)
            {
                FilterConnectors(SelectedC0, 0, false);
                return;
            }
            var T3Taps = new List<FabricationPart>();
            using (var T = new VMTransaction("CHANGE C0", false))
            {
                try
                {
                    // Hangers are excluded, and only the first end connector of each part is
                    // changed, and only when its body connector id differs from the chosen one.
                    var Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => x.IsAHanger() == false).ToList();
                    foreach (var V in Val)
                    {
                        List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(V);
                        if (Connectors.Count >= 1)
                        {
                            var C = Connectors[0];
                            if (C.Info.BodyConnectorId != SelectedC0.ID)
                            {
                                C.Disconnect();
                                T3Taps.AddRange(V.DisconnectTaps());
                                C.Info.BodyConnectorId = SelectedC0.ID;
                            }
                        }
                    }
                    VMREVIT.Document.Regenerate();
                    T3Taps.Couple();
                    VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                    T.Commit();
                }
                catch (Exception)
                {
                    // Any exception aborts the transaction, so connector changes already made to
                    // earlier parts in the loop are discarded as well.
                    T.Abort();
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE CONNECTOR", true);
                }
            }
        }
        /// <summary>
        /// Builds the MODIFICATION dropdown. It collects the distinct domain types and connector
        /// profiles across the selected non-hanger parts, then asks for the connector definitions
        /// of every domain and profile pair. For example, 2 domains and 3 profiles give 6 lookups.
        /// An empty selection yields an empty list.
        /// </summary>
        private List<ExpandingListComboItem> GetEditConnecorExpandingLists()
        {
            var SelectableConnectorDefinitions = new List<WELVANORConnectorDefinition>();
            var DomainTypes = new List<ConnectorDomainType>();
            var ProfileTypes = new List<ConnectorProfileType>();

            List<FabricationPart> Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => x.IsAHanger() == false).ToList();
            foreach (var V in Val)
            {
                if (DomainTypes.Contains(V.DomainType) == false)
                {
                    DomainTypes.Add(V.DomainType);
                }
                var PartProfileTypes = V.ConnectorManager.Connectors.GetProfiles();
                foreach (var PP in PartProfileTypes)
                {
                    if (ProfileTypes.Contains(PP) == false)
                    {
                        ProfileTypes.Add(PP);
                    }
                }
            }
            foreach (var DT in DomainTypes)
            {
                foreach (var PT in ProfileTypes)
                {
                    // Union removes duplicate definitions across domain and profile pairs. It
                    // depends on how WELVANORConnectorDefinition defines equality.
                    SelectableConnectorDefinitions
                            = SelectableConnectorDefinitions.Union(WELVANORConnectorDefinition.GetConnectorsDefinitions(DT, PT)).ToList();
                          
                }
            }

            var E = new List<ExpandingListComboItem>();

            // Definitions are grouped by group name, each group's items are sorted by name, and
            // the groups are sorted by title.
            var GroupedConnectors = SelectableConnectorDefinitions.GroupBy(x => x.GetGroupName()).ToList();
            foreach (var G in GroupedConnectors)
            {
                var L2The = new ExpandingListComboItem(G.Key);
                var ConnectorDefs = G.OrderBy(x => x.GetName()).ToList();
                foreach (var CD in ConnectorDefs)
                {
                    L2The.Items.Add(CD);
                }
                E.Add(L2The);
            }
            var E2 = E.OrderBy(x => x.Title).ToList();
            return E2;
        }

        /// <summary>
        /// Builds the filter dropdown from the connectors already in use. For each selected
        /// non-hanger part, it takes the end connector whose fabrication index equals `Index` and
        /// makes a definition from its body connector id. Parts without such a connector contribute
        /// nothing.
        /// </summary>
        private List<ExpandingListComboItem> GetFilterConnecorExpandingLists(int Index)
        {
            // Collect Selected Connectors
            var SelectedConnectorDefinitions = new List<WELVANORConnectorDefinition>();

            List<FabricationPart> Val = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => x.IsAHanger() == false).ToList();
            foreach (var V in Val)
            {
                var Connectors = V.ConnectorManager.Connectors.GetFabEndConnectorInfo();
                var Connector = Connectors.FirstOrDefault(x => x.FabricationIndex == Index);
                if (Connector != null)
                {
                    var Def = new WELVANORConnectorDefinition(Connector.BodyConnectorId);
                    // `Contains` drops repeats so each connector appears once, however many parts
                    // use it. This relies on how `WELVANORConnectorDefinition` defines equality.
                    if (SelectedConnectorDefinitions.Contains(Def) == false)
                    {
                        SelectedConnectorDefinitions.Add(Def);
                    }
                }
            }
            var E = new List<ExpandingListComboItem>();

            // Grouping and ordering match the edit list: groups sorted by title, connectors sorted
            // by name within each group.
            var GroupedConnectors = SelectedConnectorDefinitions.GroupBy(x => x.GetGroupName()).ToList();
            foreach (var G in GroupedConnectors)
            {
                // Set the Group
                var L2The = new ExpandingListComboItem(G.Key);
                // Add Connectors
                var ConnectorDefs = G.OrderBy(x => x.GetName()).ToList();
                foreach (var CD in ConnectorDefs)
                {
                    L2The.Items.Add(CD);
                }
                E.Add(L2The);
            }
            var E2 = E.OrderBy(x => x.Title).ToList();
            return E2;
        }

        #endregion
    }
}

/*
 * Drives the palette's connector (C1, C2, C3), insulation specification and level dropdowns for
 * the currently selected fabrication parts. Each Update*Box method copies the selection monitor's
 * combined value into its box, showing VARIES when the selected parts disagree. Each *_Opened
 * handler rebuilds the dropdown list: every available choice in Edit mode, otherwise only choices
 * that come from the selection. Selection and lock handlers only raise events, and the matching
 * Change* methods then do one of two things. They either narrow the Revit selection to matching
 * parts, or, in Edit mode, rewrite the property inside a transaction, disconnecting and later
 * recoupling taps around the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;

namespace WELVANOR
{
    public partial class ItemDataPalette : UserControl
    {
        /// <summary>
        /// Replaces the Revit selection with a subset of the selected parts that holds or lacks a
        /// given connector definition. With Select true it keeps parts where at least one end
        /// connector has SelectedConnector.ID as its body connector. With Select false it keeps
        /// only the parts where no end connector matches.
        /// </summary>
        private void FilterConnectors(WELVANORConnectorDefinition SelectedConnector, int Index, bool Select)
        {
            // Hangers are removed before filtering, so they never survive either a select or a
            // deselect pass.
            var parts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Where(x => !x.IsAHanger()).ToList();

            var ids = new List<ElementId>();
            if (Select)
            {
                foreach (var part in parts)
                {
                    var fabcons = part.ConnectorManager.Connectors.GetFabEndConnectorInfo();
                    // The match checks every end connector the part reports, not one position. For
                    // example, a part whose third end connector carries the chosen ID counts as a
                    // match, whichever box started the filter.
                    var fab = fabcons.FirstOrDefault(x => x.BodyConnectorId == SelectedConnector.ID);
                    if (fab != null)
                    {
                        ids.Add(part.Id);
                    }
                }
            }
            else
            {
                foreach (var part in parts)
                {
                    var fabcons = part.ConnectorManager.Connectors.GetFabEndConnectorInfo();
                    var fab = fabcons.FirstOrDefault(x => x.BodyConnectorId == SelectedConnector.ID);
                    if (fab == null)
                    {
                        ids.Add(part.Id);
                    }
                }
            }
            // The new selection replaces the old one outright. When no part qualifies, an empty
            // list is passed.
            SelectionManager.SetSelection(ids);
        }

        /// <summary>
        /// Mirrors the selection monitor's C1 value into C1Box, and hides the box, its lock and its
        /// mode toggle when there is no C1 value to show.
        /// </summary>
        private void UpdateC1Box()
        {
            // A null Long means the monitor has no C1 connector value for the selection, so all
            // three controls collapse instead of showing an empty box.
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC1.Long == null)
            {
                C1Box.SelectedText = "";
                C1Box.Visibility = Visibility.Collapsed;
                C1Lock.Visibility = Visibility.Collapsed;
                C1BoxToggle.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC1.Varies)
                {
                    C1Box.SelectedText = "VARIES";
                }
                else
                {
                    // Long holds the fabrication connector id. It is narrowed to int for the name
                    // lookup, and the name is upper-cased to match the other box texts.
                    C1Box.SelectedText = VMREVIT.Document.FabConfig().GetFabricationConnectorName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC1.Long.Value).ToUpper();
                }
                C1Box.Visibility = Visibility.Visible;
                C1Lock.Visibility = Visibility.Visible;
                C1BoxToggle.Visibility = Visibility.Visible;
            }
            // When the monitor has no lock value, GetValueOrDefault yields false and the lock
            // shows as unlocked.
            C1Lock.Locked = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC1Lock.Bool.GetValueOrDefault();
        }

        /// <summary>
        /// Refills C1Box each time it opens, so the list reflects the current mode and selection
        /// rather than the state when it was last shown.
        /// </summary>
        private void C1Box_Opened(object sender, RoutedEventArgs e)
        {
            C1Box.Clear();

            List<ExpandingListComboItem> ExpandingLists;
            // Edit mode offers the full set of connector definitions. Any other mode uses the
            // filter list built for connector position 1.
            if (C1BoxToggle.CurrentMode == ToggleModeButton.Mode.Edit)
            {
                ExpandingLists = GetEditConnecorExpandingLists();
            }
            else
            {
                ExpandingLists = GetFilterConnecorExpandingLists(1);
            }
            foreach (var ExpandingList in ExpandingLists)
            {
                C1Box.AddList(ExpandingList);
            }
        }
        /// <summary>
        /// No model change happens here. Selecting an item only raises ChangeC1Event.
        /// </summary>
        private void C1Box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeC1Event.Raise();
        }
        private void C1Lock_StateChanged(object sender, EventArgs e)
        {
            ChangeC1LockEvent.Raise();
        }

        /// <summary>
        /// Sets the body-connector lock of end connector index 1 on each selected part to C1Lock's
        /// state, all inside one transaction.
        /// </summary>
        private void ChangeC1Lock()
        {
            var Couples = new List<FabricationPart>();
            using (var Transaction = new VMTransaction("CHANGE C1 LOCK"))
            {
                bool Lock = C1Lock.Locked;
                foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                {
                    // A part can stop being valid after an earlier part's regeneration in this
                    // loop, so it is rechecked on each pass.
                    if (!item.IsValidObject) continue;
                    var Connectors = WELVANORConnector.GetEndConnectors(item);
                    // Index 1 is the C1 end. A part with only one or zero end connectors has no C1
                    // and is left alone.
                    if (Connectors.Count < 2) continue;
                    var Connector = Connectors[1];
                    // Parts already at the requested lock state are skipped, so they are neither
                    // disconnected nor regenerated.
                    if (Connector.Info.IsBodyConnectorLocked == Lock) continue;
                    // The end is disconnected and the part's taps are detached before the lock
                    // changes. The detached parts are gathered in Couples so they can be
                    // reattached after regeneration.
                    Connector.Disconnect();
                    Couples.AddRange(item.DisconnectTaps());
                    Connector.Info.IsBodyConnectorLocked = Lock;
                    // Regeneration runs per part here, right after the lock is written, so the
                    // part is rebuilt before the lock is written again.
                    VMREVIT.Document.Regenerate();
                    // Regeneration may invalidate the part, and writing through its connector is
                    // only attempted while it is still valid.
                    if (item.IsValidObject)
                    {
                        // Writing the opposite value and then the target value sets the property
                        // again on the regenerated part. Its final state is still Lock.
                        Connector.Info.IsBodyConnectorLocked = !Lock;
                        Connector.Info.IsBodyConnectorLocked = Lock;
                    }
                }
                // One more regeneration, then the collected taps and the whole selection are
                // recoupled before committing. There is no catch, so an exception leaves this
                // block without reaching Commit.
                VMREVIT.Document.Regenerate();
                Couples.Couple();
                VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                Transaction.Commit();
            }
        }
        /// <summary>
        /// Applies the definition picked in C1Box. In Select or Deselect mode it only filters the
        /// selection. In Edit mode it writes the definition's ID to end connector index 1 of each
        /// selected part.
        /// </summary>
        private void ChangeC1()
        {
            var Definition = C1Box.SelectedItem as WELVANORConnectorDefinition;
            // The filter modes return early and open no transaction.
            if(C1BoxToggle.CurrentMode == ToggleModeButton.Mode.Select)
            {
                FilterConnectors(Definition, 1, true);
                return;
            }
            if (C1BoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                FilterConnectors(Definition, 1, false);
                return;
            }

            // Edit path: taps detached from any changed part are gathered here and recoupled after
            // the single regeneration below.
            var Couples = new List<FabricationPart>();
            using (var Transaction = new VMTransaction("CHANGE C1"))
            {
                try
                {
                    foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                    {
                        var Connectors = WELVANORConnector.GetEndConnectors(item);
                        // Parts with fewer than two end connectors have no C1 end and are skipped.
                        if (Connectors.Count < 2) continue;
                        var Connector = Connectors[1];
                        // Parts already using this definition are skipped, which keeps their
                        // connections intact.
                        if (Connector.Info.BodyConnectorId == Definition.ID) continue;
                        // Disconnecting first and detaching taps lets the end change shape without
                        // staying joined to the old neighbour.
                        Connector.Disconnect();
                        Couples.AddRange(item.DisconnectTaps());
                        Connector.Info.BodyConnectorId = Definition.ID;
                    }
                    // Unlike the lock path, regeneration happens once after every ID is written,
                    // and recoupling follows it.
                    VMREVIT.Document.Regenerate();
                    Couples.Couple();
                    VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                    Transaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception in the loop, regeneration or coupling aborts the transaction
                    // for the whole batch and shows a single INCOMPATIBLE CONNECTOR message.
                    Transaction.Abort();
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE CONNECTOR", true);
                }
            }
        }

        /// <summary>
        /// Same logic as UpdateC1Box, but for the monitor's C2 value and the C2 controls.
        /// </summary>
        private void UpdateC2Box()
        {
            if(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC2.Long == null)
            {
                C2Box.SelectedText = "";
                C2Box.Visibility = Visibility.Collapsed;
                C2Lock.Visibility = Visibility.Collapsed;
                C2BoxToggle.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC2.Varies)
                {
                    C2Box.SelectedText = "VARIES";
                }
                else
                {
                    C2Box.SelectedText = VMREVIT.Document.FabConfig().GetFabricationConnectorName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC2.Long.Value).ToUpper();
                }
                C2Box.Visibility = Visibility.Visible;
                C2Lock.Visibility = Visibility.Visible;
                C2BoxToggle.Visibility = Visibility.Visible;
            }
            C2Lock.Locked = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC2Lock.Bool.GetValueOrDefault();
        }
        /// <summary>
        /// Rebuilds C2Box on open: the full list in Edit mode, otherwise the filter list built for
        /// connector position 2.
        /// </summary>
        private void C2Box_Opened(object sender, RoutedEventArgs e)
        {
            C2Box.Clear();

            List<ExpandingListComboItem> ExpandingLists;
            if (C2BoxToggle.CurrentMode == ToggleModeButton.Mode.Edit)
            {
                ExpandingLists = GetEditConnecorExpandingLists();
            }
            else
            {
                ExpandingLists = GetFilterConnecorExpandingLists(2);
            }
            foreach (var ExpandingList in ExpandingLists)
            {
                C2Box.AddList(ExpandingList);
            }
        }
        /// <summary>
        /// Only raises ChangeC2Event.
        /// </summary>
        private void C2Box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeC2Event.Raise();
        }
        private void C2Lock_StateChanged(object sender, EventArgs e)
        {
            ChangeC2LockEvent.Raise();
        }
        
        /// <summary>
        /// Same sequence as ChangeC1Lock, applied to end connector index 2 and the C2Lock state.
        /// </summary>
        private void ChangeC2Lock()
        {
            var Couples = new List<FabricationPart>();
            using (var Transaction = new VMTransaction("CHANGE C2 LOCK"))
            {
                bool Lock = C2Lock.Locked;
                foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                {
                    if (!item.IsValidObject) continue;
                    var Connectors = WELVANORConnector.GetEndConnectors(item);
                    // Index 2 requires at least three end connectors. For example, a two-ended
                    // part is skipped here even though it has a C1.
                    if (Connectors.Count < 3) continue;
                    var Connector = Connectors[2];
                    if (Connector.Info.IsBodyConnectorLocked == Lock) continue;
                    Connector.Disconnect();
                    Couples.AddRange(item.DisconnectTaps());
                    Connector.Info.IsBodyConnectorLocked = Lock;
                    VMREVIT.Document.Regenerate();
                    if (item.IsValidObject)
                    {
                        Connector.Info.IsBodyConnectorLocked = !Lock;
                        Connector.Info.IsBodyConnectorLocked = Lock;
                    }
                }
                VMREVIT.Document.Regenerate();
                Couples.Couple();
                VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                Transaction.Commit();
            }
        }
        /// <summary>
        /// Same flow as ChangeC1, but for the C2Box selection and end connector index 2.
        /// </summary>
        private void ChangeC2()
        {
            var Definition = C2Box.SelectedItem as WELVANORConnectorDefinition;
            if (C2BoxToggle.CurrentMode == ToggleModeButton.Mode.Select)
            {
                FilterConnectors(Definition, 2, true);
                return;
            }
            if (C2BoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                FilterConnectors(Definition, 2, false);
                return;
            }

            var Couples = new List<FabricationPart>();
            using (var Transaction = new VMTransaction("CHANGE C2"))
            {
                try
                {
                    foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                    {
                        var Connectors = WELVANORConnector.GetEndConnectors(item);
                        // Parts with fewer than three end connectors have no C2 end and are
                        // skipped.
                        if (Connectors.Count < 3) continue;
                        var Connector = Connectors[2];
                        if (Connector.Info.BodyConnectorId == Definition.ID) continue;
                        Connector.Disconnect();
                        Couples.AddRange(item.DisconnectTaps());
                        Connector.Info.BodyConnectorId = Definition.ID;
                    }
                    VMREVIT.Document.Regenerate();
                    Couples.Couple();
                    VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                    Transaction.Commit();
                }
                catch (Exception)
                {
                    Transaction.Abort();
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE CONNECTOR", true);
                }
            }
        }

        /// <summary>
        /// Same logic as UpdateC1Box, but for the monitor's C3 value and the C3 controls.
        /// </summary>
        private void UpdateC3Box()
        {
            if(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC3.Long == null)
            {
                C3Box.SelectedText = "";
                C3Box.Visibility = Visibility.Collapsed;
                C3Lock.Visibility = Visibility.Collapsed;
                C3BoxToggle.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC3.Varies)
                {
                    C3Box.SelectedText = "VARIES";
                }
                else
                {
                    C3Box.SelectedText = VMREVIT.Document.FabConfig().GetFabricationConnectorName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC3.Long.Value).ToUpper();
                }
                C3Box.Visibility = Visibility.Visible;
                C3Lock.Visibility = Visibility.Visible;
                C3BoxToggle.Visibility = Visibility.Visible;
            }
            C3Lock.Locked = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedC3Lock.Bool.GetValueOrDefault();
        }
        /// <summary>
        /// Rebuilds C3Box on open: the full list in Edit mode, otherwise the filter list built for
        /// connector position 3.
        /// </summary>
        private void C3Box_Opened(object sender, RoutedEventArgs e)
        {
            C3Box.Clear();

            List<ExpandingListComboItem> ExpandingLists;
            if (C3BoxToggle.CurrentMode == ToggleModeButton.Mode.Edit)
            {
                ExpandingLists = GetEditConnecorExpandingLists();
            }
            else
            {
                ExpandingLists = GetFilterConnecorExpandingLists(3);
            }
            foreach (var ExpandingList in ExpandingLists)
            {
                C3Box.AddList(ExpandingList);
            }
        }
        /// <summary>
        /// Only raises ChangeC3Event.
        /// </summary>
        private void C3Box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeC3Event.Raise();
        }
        private void C3Lock_StateChanged(object sender, EventArgs e)
        {
            ChangeC3LockEvent.Raise();
        }

        /// <summary>
        /// Same sequence as ChangeC1Lock, applied to end connector index 3 and the C3Lock state.
        /// </summary>
        private void ChangeC3Lock()
        {
            var Couples = new List<FabricationPart>();
            using (var Transaction = new VMTransaction("CHANGE C3 LOCK"))
            {
                bool Lock = C3Lock.Locked;
                foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                {
                    if (!item.IsValidObject) continue;
                    var Connectors = WELVANORConnector.GetEndConnectors(item);
                    // Index 3 requires at least four end connectors. For example, a three-ended
                    // part has C1 and C2 but is skipped for C3.
                    if (Connectors.Count < 4) continue;
                    var Connector = Connectors[3];
                    if (Connector.Info.IsBodyConnectorLocked == Lock) continue;
                    Connector.Disconnect();
                    Couples.AddRange(item.DisconnectTaps());
                    Connector.Info.IsBodyConnectorLocked = Lock;
                    VMREVIT.Document.Regenerate();
                    if (item.IsValidObject)
                    {
                        Connector.Info.IsBodyConnectorLocked = !Lock;
                        Connector.Info.IsBodyConnectorLocked = Lock;
                    }
                }
                VMREVIT.Document.Regenerate();
                Couples.Couple();
                VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                Transaction.Commit();
            }
        }

        /// <summary>
        /// Same flow as ChangeC1, but for the C3Box selection and end connector index 3.
        /// </summary>
        private void ChangeC3()
        {
            var Definition = C3Box.SelectedItem as WELVANORConnectorDefinition;
            if (C3BoxToggle.CurrentMode == ToggleModeButton.Mode.Select)
            {
                FilterConnectors(Definition, 3, true);
                return;
            }
            if (C3BoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                FilterConnectors(Definition, 3, false);
                return;
            }

            var Couples = new List<FabricationPart>();
            using (var Transaction = new VMTransaction("CHANGE C3"))
            {
                try
                {
                    foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                    {
                        var Connectors = WELVANORConnector.GetEndConnectors(item);
                        // Parts with fewer than four end connectors have no C3 end and are
                        // skipped.
                        if (Connectors.Count < 4) continue;
                        var Connector = Connectors[3];
                        if (Connector.Info.BodyConnectorId == Definition.ID) continue;
                        Connector.Disconnect();
                        Couples.AddRange(item.DisconnectTaps());
                        Connector.Info.BodyConnectorId = Definition.ID;
                    }
                    VMREVIT.Document.Regenerate();
                    Couples.Couple();
                    VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Couple();
                    Transaction.Commit();
                }
                catch (Exception)
                {
                    Transaction.Abort();
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE CONNECTOR", true);
                }
            }
        }

        /// <summary>
        /// Unlike the connector boxes, this box is never hidden. A null value only blanks its text.
        /// </summary>
        private void UpdateInsulationSpecBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedInsulationSpec.Long == null)
            {
                InsulationSpecificationBox.SelectedText = "";
            }
            else
            {
                if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedInsulationSpec.Varies)
                {
                    InsulationSpecificationBox.SelectedText = "VARIES";
                }
                else
                {
                    // Long holds the insulation specification id, narrowed to int for the name
                    // lookup.
                    InsulationSpecificationBox.SelectedText = VMREVIT.Document.FabConfig().GetInsulationSpecificationName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedInsulationSpec.Long.Value).ToUpper();
                }
            }
        }
        /// <summary>
        /// Rebuilds the insulation dropdown as lists grouped by group name, each list sorted by
        /// spec name.
        /// </summary>
        private void InsulationSpecificationBox_Opened(object sender, RoutedEventArgs e)
        {
            InsulationSpecificationBox.Clear();
            var ListOfInsulationSpecs = new List<WELVANORInsulationSpec>();

            // In Select or Deselect mode, only specs used by the selected parts are offered.
            // Duplicates are dropped through Contains, and the first-seen order is kept.
            if (InsulationSpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.Select || InsulationSpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                var SelectedFabricationParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
                var Systems = SelectedFabricationParts.Select(x => x.GetInsulationSpec()).ToList();
                foreach (var System in Systems)
                {
                    if (!ListOfInsulationSpecs.Contains(System))
                    {
                        ListOfInsulationSpecs.Add(System);
                    }
                }
            }
            else
            {
                // In Edit mode every known insulation spec is offered.
                ListOfInsulationSpecs = WELVANORInsulationSpec.GetInsulationSpecs();
            }

            // Groups appear in the order their first spec appears, and only the specs inside a
            // group are sorted by name.
            var GroupedInsulationSpecs = ListOfInsulationSpecs.GroupBy(x => x.GetGroupName()).ToList();
            foreach (var SpecGroup in GroupedInsulationSpecs)
            {
                var Specs = new List<WELVANORInsulationSpec>();
                var SpecList = SpecGroup.ToList();
                foreach (WELVANORInsulationSpec Spec in SpecList)
                {
                    Specs.Add(Spec);
                }

                Specs = Specs.OrderBy(x => x.GetName()).ToList();
                var ExpandingList = new ExpandingListComboItem(SpecGroup.Key);
                foreach (WELVANORInsulationSpec Spec in Specs)
                {
                    ExpandingList.Items.Add(Spec);
                }

                InsulationSpecificationBox.AddList(ExpandingList);
            }
        }
        private void InsulationSpecificationBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeInsulationSpecEvent.Raise();
        }
        
        /// <summary>
        /// Applies the spec picked in the insulation box. It either narrows the selection by
        /// comparing spec IDs, or, in Edit mode, assigns the spec ID to each selected part that
        /// differs.
        /// </summary>
        private void ChangeInsulationSpec()
        {
            var SelectedInsulationSpec = InsulationSpecificationBox.SelectedItem as WELVANORInsulationSpec;
            var SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

            // Filtering compares IDs against the full SelectedParts list, so hangers are kept
            // here, unlike in FilterConnectors.
            if (InsulationSpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.Select)
            {
                var PartsToSelect = SelectedParts.Where(x => x.InsulationSpecification == SelectedInsulationSpec.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(PartsToSelect);
                return;
            }
            if (InsulationSpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                // Deselect keeps every part whose spec ID differs from the picked one, which
                // removes the matching parts from the selection.
                var PartsToSelect = SelectedParts.Where(x => x.InsulationSpecification != SelectedInsulationSpec.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(PartsToSelect);
                return;
            }

            // Edit path: all spec changes share one transaction.
            using (var Transaction = new VMTransaction("CHANGE INSULATION SPEC"))
            {
                try
                {
                    foreach (var item in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                    {
                        // Parts that already have this spec are untouched, so their taps stay
                        // connected.
                        if (item.InsulationSpecification == SelectedInsulationSpec.ID) continue;
                        // Each part's taps are detached before the spec changes and recoupled
                        // straight after, per part, with no regeneration in between.
                        var Couples = item.DisconnectTaps();
                        item.InsulationSpecification = SelectedInsulationSpec.ID;
                        Couples.Couple();
                    }
                    Transaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception aborts the transaction for the whole batch and shows
                    // INCOMPATIBLE INSULATION SPEC.
                    Transaction.Abort();
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE INSULATION SPEC", true);
                }
            }
        }

        /// <summary>
        /// Shows the name of the selection's level, VARIES when the parts disagree, or blank when
        /// there is no value. The box is never hidden.
        /// </summary>
        private void UpdateLevelBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedLevel.Long == null)
            {
                LevelBox.SelectedText = "";
            }
            else
            {
                if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedLevel.Varies)
                {
                    LevelBox.SelectedText = "VARIES";
                }
                else
                {
                    // Long holds the level's element id value, which is rebuilt into an ElementId
                    // to fetch the level and read its name.
                    LevelBox.SelectedText = VMREVIT.Document.GetLevel(new ElementId(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedLevel.Long.Value)).Name.ToUpper();
                }
            }
        }
        /// <summary>
        /// Rebuilds the level dropdown with one LevelBoxItem per offered level id.
        /// </summary>
        private void LevelBox_Opened(object sender, RoutedEventArgs e)
        {
            LevelBox.ClearItems();
            var Levels = VMREVIT.Document.GetLevels();
            var ListOfLevelIDs = new List<ElementId>();

            // In Select or Deselect mode, only the distinct level ids of the selected parts are
            // listed, in first-seen order.
            if (LevelBoxToggle.CurrentMode == ToggleModeButton.Mode.Select || LevelBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                var SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
                var LevelIDs = SelectedParts.Select(x => x.LevelId).ToList();
                foreach (var LevelID in LevelIDs)
                {
                    if (!ListOfLevelIDs.Contains(LevelID))
                    {
                        ListOfLevelIDs.Add(LevelID);
                    }
                }
            }
            else
            {
                // In Edit mode every level in the document is listed.
                ListOfLevelIDs = Levels.Select(x => x.Id).ToList();
            }

            foreach (var LevelID in ListOfLevelIDs)
            {
                // Each id is rebuilt from its Value and resolved to its Level before being wrapped
                // for display.
                var Level = VMREVIT.Document.GetLevel(new ElementId(LevelID.Value));
                var item = new LevelBoxItem(Level);
                LevelBox.Items.Add(item);
            }
        }
        /// <summary>
        /// Only raises ChangeLevelEvent.
        /// </summary>
        private void LevelBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeLevelEvent.Raise();
        }
    }
}

/*
 * Lets the user inspect and act on the length, material thickness, service type, service,
 * specification and material of the currently selected fabrication parts through drop-down boxes.
 * The Update methods set each box's text from the value that SelectionMonitor gathered for the
 * selection: blank when there is no value, "VARIES" when parts differ, otherwise the single value.
 * The Opened handlers rebuild a box's choices each time it opens, either from the selected parts
 * or, in some toggle modes, from every loaded service, specification or material. The
 * SelectionChanged handlers only raise an event object. The Change methods read the chosen item
 * and, by toggle mode, either narrow the Revit selection or write the new value to every selected
 * part.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for ItemDataPalette.xaml
    /// </summary>
    public partial class ItemDataPalette : UserControl
    {
        /// <summary>
        /// Narrows the selection using the parts held by the chosen length entry. In Off mode only
        /// that entry's parts are selected. In any other mode the currently selected parts outside
        /// the entry are selected. For example, with A, B and C selected and an entry holding B,
        /// Off gives B and any other mode gives A and C.
        /// </summary>
        private void ChangeLength()
        {
            LengthBoxItem SelectedItem = LengthBox.SelectedItem as LengthBoxItem;

            List<ElementId> SelectedElementIDs = new List<ElementId>();

            if (LengthBoxToggle.CurrentMode == ToggleModeButton.Mode.Off)
            {
                SelectedElementIDs = SelectedItem.Parts.Select(x => x.Id).ToList();
            }
            else
            {
                // The IDs of the entry's parts are gathered first, so each currently selected ID
                // can be tested against them.
                List<ElementId> EntryIDs = SelectedItem.Parts.Select(x => x.Id).ToList();
                SelectedElementIDs = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedPartIDs.Where(x => !EntryIDs.Contains(x)).ToList();
            }

            // The list goes to SelectionManager as built, even when it is empty because no part
            // qualified.
            SelectionManager.SetSelection(SelectedElementIDs);
        }

        private void UpdateMaterialThicknessBox()
        {
            // The null check comes before the Varies check, so a selection with no thickness value
            // shows a blank box rather than "VARIES".
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedMaterialThickness.Double == null)
            {
                MaterialThicknessBox.SelectedText = "";
            }
            else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedMaterialThickness.Varies)
            {
                MaterialThicknessBox.SelectedText = "VARIES";
            }
            else
            {
                // Shows the number in the default string form of the double, with no unit and no
                // rounding.
                MaterialThicknessBox.SelectedText = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedMaterialThickness.Double.ToString();
            }
        }

        private void MaterialThicknessBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeMaterialThicknessEvent.Raise();
        }

        private void MaterialThicknessBox_Opened(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps repeated openings from stacking duplicate entries.
            MaterialThicknessBox.ClearItems();

            // Parts are grouped on exact double equality, so thicknesses that differ only in a far
            // decimal place become separate entries.
            List<IGrouping<double, FabricationPart>> ValueGroups = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.GroupBy(x => x.MaterialThickness).ToList();
            // Entries are listed in ascending numeric order, for example 0.5 before 1.25.
            ValueGroups = ValueGroups.OrderBy(x => x.Key).ToList();

            foreach (IGrouping<double, FabricationPart> ValueGroup in ValueGroups)
            {
                List<FabricationPart> Parts = ValueGroup.ToList();
                // Each entry keeps the parts that share its thickness, which
                // ChangeMaterialThickness later selects or excludes.
                MaterialThicknessBoxItem Item = new MaterialThicknessBoxItem(Parts);
                MaterialThicknessBox.Items.Add(Item);
            }
        }

        /// <summary>
        /// Follows the same rule as ChangeLength, applied to the chosen thickness entry: Off keeps
        /// only the entry's parts, and any other mode keeps the selected parts outside it.
        /// </summary>
        private void ChangeMaterialThickness()
        {
            MaterialThicknessBoxItem SelectedItem = MaterialThicknessBox.SelectedItem as MaterialThicknessBoxItem;

            List<ElementId> SelectedElementIDs = new List<ElementId>();

            if (MaterialThicknessBoxToggle.CurrentMode == ToggleModeButton.Mode.Off)
            {
                SelectedElementIDs = SelectedItem.Parts.Select(x => x.Id).ToList();
            }
            else
            {
                List<ElementId> EntryIDs = SelectedItem.Parts.Select(x => x.Id).ToList();
                SelectedElementIDs = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedPartIDs.Where(x => !EntryIDs.Contains(x)).ToList();
            }

            SelectionManager.SetSelection(SelectedElementIDs);
        }

        private void UpdateServiceTypeBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedServiceType.Long == null)
            {
                ServiceTypeBox.SelectedText = "";
            }
            else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedServiceType.Varies)
            {
                ServiceTypeBox.SelectedText = "VARIES";
            }
            else
            {
                // The stored long is cast to int for the fabrication configuration's name lookup.
                // The name is upper-cased to match the other boxes' text.
                ServiceTypeBox.SelectedText = VMREVIT.Document.FabConfig().GetServiceTypeName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedServiceType.Long.Value).ToUpper();
            }
        }

        private void ServiceTypeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeServiceTypeEvent.Raise();
        }

        private void ServiceTypeBox_Opened(object sender, RoutedEventArgs e)
        {
            ServiceTypeBox.ClearItems();

            List<IGrouping<int, FabricationPart>> ValueGroups = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.GroupBy(x => x.ServiceType).ToList();
            ValueGroups = ValueGroups.OrderBy(x => VMREVIT.Document.FabConfig().GetServiceTypeName(x.Key)).ToList();

            foreach (IGrouping<int, FabricationPart> ValueGroup in ValueGroups)
            {
                List<FabricationPart> Parts = ValueGroup.ToList();
                ServiceTypeBoxItem Item = new ServiceTypeBoxItem(Parts);
                ServiceTypeBox.Items.Add(Item);
            }
        }

        private void ChangeServiceType()
        {
            // The chosen item carries the parts whose service type matched when the box was
            // opened. It is not the live selection.
            ServiceTypeBoxItem SelectedItem = ServiceTypeBox.SelectedItem as ServiceTypeBoxItem;

            List<ElementId> SelectedElementIDs = new List<ElementId>();

            if (ServiceTypeBoxToggle.CurrentMode == ToggleModeButton.Mode.Off)
            {
                SelectedElementIDs = SelectedItem.Parts.Select(x => x.Id).ToList();
            }
            else
            {
                List<ElementId> EntryIDs = SelectedItem.Parts.Select(x => x.Id).ToList();
                SelectedElementIDs = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedPartIDs.Where(x => !EntryIDs.Contains(x)).ToList();
            }

            SelectionManager.SetSelection(SelectedElementIDs);
        }

        private void UpdateServiceBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedService.Long == null)
            {
                ServiceBox.SelectedText = "";
            }
            else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedService.Varies)
            {
                ServiceBox.SelectedText = "VARIES";
            }
            else
            {
                // The service's name without its group, as VMRDBService.Name gives it. For example,
                // "PLUMBING: HOT WATER" displays as "HOT WATER".
                ServiceBox.SelectedText = new VMRDBService((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedService.Long.Value).Name;
            }
        }

        private void ServiceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeServiceEvent.Raise();
        }

        private void ServiceBox_Opened(object sender, RoutedEventArgs e)
        {
            // This box is cleared with Clear, not ClearItems, because it is filled with grouped
            // lists through AddList.
            ServiceBox.Clear();

            List<WELVANORService> AllServices = new List<WELVANORService>();

            // Off and EXCLUDE only filter the selection, so they are offered just the services
            // already on the selected parts. Every other mode, including INTERSECT where a pick
            // assigns the service, is offered all loaded services.
            if (ServiceBoxToggle.CurrentMode == ToggleModeButton.Mode.Off || ServiceBoxToggle.CurrentMode == ToggleModeButton.Mode.EXCLUDE)
            {
                List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

                // The list can still hold repeats. The loop that follows removes them with
                // Contains, so it relies on WELVANORService's own equality.
                List<WELVANORService> unique = SelectedParts.Select(x => x.GetService()).ToList();

                foreach (WELVANORService WELVANORService in unique)
                {
                    if (!AllServices.Contains(WELVANORService))
                    {
                        AllServices.Add(WELVANORService);
                    }
                }
            }
            else
            {
                AllServices = WELVANORService.GetLoadedServices();
            }

            // Services are grouped by GroupName, and the groups are ordered by that name with the
            // default string comparison.
            var SortedServices = AllServices.GroupBy(x => x.GroupName).ToList().OrderBy(x => x.Key);

            foreach (IGrouping<string, WELVANORService> Services in SortedServices)
            {
                List<WELVANORService> SortedGroup = new List<WELVANORService>();
                List<WELVANORService> ServicesInGroup = Services.ToList();
                foreach (WELVANORService Service in ServicesInGroup)
                {
                    SortedGroup.Add(Service);
                }

                // Within each group, services are ordered by Name. The copy loop above only moves
                // the group into a list that can be sorted.
                SortedGroup = SortedGroup.OrderBy(x => x.Name).ToList();

                // Each group becomes one expandable entry titled with the group name, with its
                // sorted services as child items.
                ExpandingListComboItem ServiceTypeItem = new ExpandingListComboItem(Services.Key);
                foreach (WELVANORService Service in SortedGroup)
                {
                    ServiceTypeItem.Items.Add(Service);
                }

                ServiceBox.AddList(ServiceTypeItem);
            }
        }

        private void ChangeService()
        {
            // The pick is applied only to parts that were selected when this runs, which are read
            // from SelectionMonitor here.
            WELVANORService SelectedService = ServiceBox.SelectedItem as WELVANORService;
            List<FabricationPart> AllParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

            if (ServiceBoxToggle.CurrentMode == ToggleModeButton.Mode.Off)
            {
                // Off keeps the selected parts whose ServiceId equals the chosen service's ID.
                // EXCLUDE, below, keeps the rest. For example, with parts on services 3, 3 and 5
                // and a pick of 3, Off selects the first two and EXCLUDE selects the third.
                List<ElementId> PartsWithService = AllParts.Where(x => x.ServiceId == SelectedService.FabService.ServiceId).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(PartsWithService);
            }
            else if (ServiceBoxToggle.CurrentMode == ToggleModeButton.Mode.EXCLUDE)
            {
                List<ElementId> PartsWithoutService = AllParts.Where(x => x.ServiceId != SelectedService.FabService.ServiceId).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(PartsWithoutService);
            }
            else if (ServiceBoxToggle.CurrentMode == ToggleModeButton.Mode.INTERSECT)
            {
                // The service is changed only if every selected part's current service is
                // compatible with the chosen one. A single incompatible part cancels the change
                // for all parts and shows a message instead.
                bool incompatible = AllParts.Any(x => !x.GetService().FabService.IsCompatibleWith(SelectedService.FabService));
                if (!incompatible)
                {
                    ChangeServiceID(SelectedService);
                }
                else
                {
                    MELRALOR.UI.MessageBox Message = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE SERVICE", true);
                }
            }
        }

        /// <summary>
        /// Writes the new ServiceId to every selected part inside one transaction. The commit comes
        /// after the loop, so all the changes are committed together.
        /// </summary>
        private void ChangeServiceID(WELVANORService NewService)
        {
            using (VMTransaction Transaction = new VMTransaction("CHANGE SERVICE"))
            {
                foreach (FabricationPart Part in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                {
                    Part.ServiceId = NewService.FabService.ServiceId;
                }
                Transaction.Commit();
            }
        }

        private void UpdateSpecificationBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSpec.Long == null)
            {
                SpecificationBox.SelectedText = "";
            }
            else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSpec.Varies)
            {
                SpecificationBox.SelectedText = "VARIES";
            }
            else
            {
                // Follows the same pattern as the service type box: the ID is cast to int, the
                // name is looked up and upper-cased.
                SpecificationBox.SelectedText = VMREVIT.Document.FabConfig().GetSpecificationName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSpec.Long.Value).ToUpper();
            }
        }

        private void SpecificationBox_Opened(object sender, RoutedEventArgs e)
        {
            SpecificationBox.Clear();

            List<WELVANORSpec> AllTypes = new List<WELVANORSpec>();

            // Follows the same rule as the service box. Off and EXCLUDE offer only the
            // specifications on the selected parts, and other modes offer every specification from
            // GetSpecs.
            if (SpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.Off || SpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.EXCLUDE)
            {
                List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
                List<WELVANORSpec> uniqueSpecs = SelectedParts.Select(x => x.GetSpec()).ToList();

                foreach (WELVANORSpec WELVANORSpec in uniqueSpecs)
                {
                    if (!AllTypes.Contains(WELVANORSpec))
                    {
                        AllTypes.Add(WELVANORSpec);
                    }
                }
            }
            else
            {
                AllTypes = WELVANORSpec.GetSpecs();
            }

            var SortedTypes = AllTypes.GroupBy(x => x.GetGroupName()).ToList().OrderBy(x => x.Key);

            foreach (IGrouping<string, WELVANORSpec> Types in SortedTypes)
            {
                List<WELVANORSpec> SortedGroup = new List<WELVANORSpec>();
                List<WELVANORSpec> TypesInGroup = Types.ToList();
                foreach (WELVANORSpec Type in TypesInGroup)
                {
                    SortedGroup.Add(Type);
                }

                SortedGroup = SortedGroup.OrderBy(x => x.GetName()).ToList();

                ExpandingListComboItem TypeComboItem = new ExpandingListComboItem(Types.Key);
                foreach (WELVANORSpec Type in SortedGroup)
                {
                    TypeComboItem.Items.Add(Type);
                }

                SpecificationBox.AddList(TypeComboItem);
            }
        }

        private void SpecificationBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raise the event
            ChangeSpecEvent.Raise();
        }

        /// <summary>
        /// Off selects parts whose Specification equals the chosen ID, and EXCLUDE selects those
        /// that differ. INTERSECT writes the chosen specification to every selected part. Any other
        /// mode does nothing.
        /// </summary>
        private void ChangeSpec()
        {
            WELVANORSpec SelectedSpec = SpecificationBox.SelectedItem as WELVANORSpec;
            List<FabricationPart> Parts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

            List<ElementId> ElementIDsToSelect = new List<ElementId>();

            if (SpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.Off)
            {
                ElementIDsToSelect = Parts.Where(x => x.Specification == SelectedSpec.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ElementIDsToSelect);
            }
            else if (SpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.EXCLUDE)
            {
                ElementIDsToSelect = Parts.Where(x => x.Specification != SelectedSpec.ID).Select(x => x.Id).ToList();
                SelectionManager.SetSelection(ElementIDsToSelect);
            }
            else if (SpecificationBoxToggle.CurrentMode == ToggleModeButton.Mode.INTERSECT)
            {
                ChangeSpecID(SelectedSpec);
            }
        }

        /// <summary>
        /// Sets the specification on all selected parts as one transaction. There is no
        /// compatibility check beforehand; a failure at any step is caught, and the whole change is
        /// aborted rather than committed.
        /// </summary>
        private void ChangeSpecID(WELVANORSpec NewSpec)
        {
            List<FabricationPart> Parts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;           

            using (VMTransaction Transaction = new VMTransaction("CHANGE SPEC"))
            {
                try
                {
                    foreach (FabricationPart Part in Parts)
                    {
                        // Each part's connectors are disconnected before its specification is set.
                        // The document is regenerated before Couple runs, so coupling works on the
                        // regenerated parts.
                        Part.DisconnectAllConnectors();
                        Part.Specification = NewSpec.ID;
                    }

                    VMREVIT.Document.Regenerate();

                    Parts.Couple();
                    Transaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception from the loop, the regeneration or the coupling lands here. It
                    // is reported as an incompatible specification, whatever its actual cause.
                    Transaction.Abort();
                    MELRALOR.UI.MessageBox Message = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE SPECIFICATION", true);
                }
            }
        }

        private void UpdateMaterialBox()
        {
            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedMaterial.Long == null)
            {
                MaterialBox.SelectedText = "";
            }
            else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedMaterial.Varies)
            {
                MaterialBox.SelectedText = "VARIES";
            }
            else
            {
                // Follows the same display rule as the specification box, using the material name
                // lookup.
                MaterialBox.SelectedText = VMREVIT.Document.FabConfig().GetMaterialName((int)VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedMaterial.Long.Value).ToUpper();
            }
        }

        private void MaterialBox_Opened(object sender, RoutedEventArgs e)
        {
            MaterialBox.Clear();

            List<WELVANORMaterial> AllTypes = new List<WELVANORMaterial>();

            // Off and EXCLUDE list only the materials on the selected parts. Other modes list
            // everything from GetMaterials. Duplicates are removed with Contains.
            if (MaterialBoxToggle.CurrentMode == ToggleModeButton.Mode.Off || MaterialBoxToggle.CurrentMode == ToggleModeButton.Mode.EXCLUDE)
            {
                List<FabricationPart> SelectedParts = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;
                List<WELVANORMaterial> uniqueMaterials = SelectedParts.Select(x => x.GetMaterial()).ToList();

                foreach (WELVANORMaterial WELVANORMaterial in uniqueMaterials)
                {
                    if (!AllTypes.Contains(WELVANORMaterial))
                    {
                        AllTypes.Add(WELVANORMaterial);
                    }
                }
            }
            else
            {
                AllTypes = WELVANORMaterial.GetMaterials();
            }

            var SortedTypes = AllTypes.GroupBy(x => x.GetGroupName()).ToList().OrderBy(x => x.Key);

            foreach (IGrouping<string, WELVANORMaterial> Types in SortedTypes)
            {
                List<WELVANORMaterial> SortedGroup = new List<WELVANORMaterial>();
                List<WELVANORMaterial> TypesInGroup = Types.ToList();
                foreach (WELVANORMaterial Type in TypesInGroup)
                {
                    SortedGroup.Add(Type);
                }

                SortedGroup = SortedGroup.OrderBy(x => x.GetName()).ToList();

                ExpandingListComboItem TypeComboItem = new ExpandingListComboItem(Types.Key);
                foreach (WELVANORMaterial Type in SortedGroup)
                {
                    TypeComboItem.Items.Add(Type);
                }

                MaterialBox.AddList(TypeComboItem);
            }
        }

        private void MaterialBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // As with the other boxes, a pick here only raises the event and does no work inside
            // the handler.
            ChangeMaterialEvent.Raise();
        }
    }
}

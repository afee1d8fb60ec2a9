/*
 * Shows and edits properties of the currently selected Revit fabrication parts in a WPF palette.
 * Update refreshes each box from VMREVIT.ItemPropertiesPalette.SelectionMonitor and then reveals
 * the property panel; Clear only hides it again. Each dropdown's Opened handler groups the
 * selected parts by one property and lists one entry per group. Picking an entry raises an
 * ExternalEvent, so the matching Change method runs later inside Revit's API context rather than
 * on the WPF event. The Change methods rebuild the Revit selection from the chosen group, either
 * keeping only that group or dropping it, depending on the box's toggle mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

using MELRALOR;
using MELRALOR.UI;

namespace WELVANOR
{
   /// <summary>
   /// Interaction logic for ItemDataPalette.xaml
   /// </summary>
   public partial class ItemDataPalette : UserControl
   {
      /// <summary>
      /// One ExternalEvent per editable property. ExternalEvent.Create needs an
      /// IExternalEventHandler, so each palette method is wrapped in a ChangePartsEvent together
      /// with a label, and Raise later makes Revit call that handler when API calls are allowed.
      /// </summary>
      private readonly ExternalEvent ChangeItemEvent;
      private readonly ExternalEvent ChangeSizeEvent;
      private readonly ExternalEvent ChangeLengthEvent;
      private readonly ExternalEvent ChangeMaterialThicknessEvent;
      private readonly ExternalEvent ChangeServiceTypeEvent;
      private readonly ExternalEvent ChangeCutTypeEvent;
      private readonly ExternalEvent ChangeBoughtOutEvent;
      private readonly ExternalEvent ChangeServiceEvent;
      private readonly ExternalEvent ChangeSpecEvent;
      private readonly ExternalEvent ChangeMaterialEvent;
      private readonly ExternalEvent ChangeItemNumberEvent;
      private readonly ExternalEvent ChangeItemNotesEvent;
      private readonly ExternalEvent ChangeSpoolNameEvent;
      private readonly ExternalEvent ChangeC0Event;
      private readonly ExternalEvent ChangeC0LockEvent;
      private readonly ExternalEvent ChangeC1Event;
      private readonly ExternalEvent ChangeC1LockEvent;
      private readonly ExternalEvent ChangeC2Event;
      private readonly ExternalEvent ChangeC2LockEvent;
      private readonly ExternalEvent ChangeC3Event;
      private readonly ExternalEvent ChangeC3LockEvent;
      private readonly ExternalEvent ChangeInsulationSpecEvent;
      private readonly ExternalEvent ChangeLevelEvent;
      private readonly ExternalEvent ChangeElevationEvent;
      private readonly ExternalEvent ChangeFabStatusEvent;
      private readonly ExternalEvent ChangeProductEvent;
      private readonly ExternalEvent ChangeDimensionSettingEvent;
      private readonly ExternalEvent ChangeDimensionValueEvent;
      private readonly ExternalEvent ChangeCustomDataValueEvent;
      /// <summary>
      /// This handler is kept in its own field next to its ExternalEvent, so the palette can still
      /// reach the handler object after creating the event; every other handler is held only inside
      /// its ExternalEvent.
      /// </summary>
      private readonly ChangePartsEventWithArgument ChangeCustomDataValueEventWithArgument;
      private readonly ExternalEvent InitVMParametersEvent;

      private DimensionItem ChangedDimItem = null;

      public ItemDataPalette()
      {
         InitializeComponent();

         ChangeItemEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT ITEMS", ChangeItem));
         ChangeSizeEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT SIZE", ChangeSize));
         ChangeLengthEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT LENGTH", ChangeLength));
         ChangeMaterialThicknessEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT MATERIAL THICKNESS", ChangeMaterialThickness));
         ChangeServiceTypeEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT SERVICE TYPE", ChangeServiceType));
         ChangeCutTypeEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT CUT TYPE", ChangeCutType));
         ChangeBoughtOutEvent = ExternalEvent.Create(new ChangePartsEvent("SELECT BOUGHT OUT", ChangeBoughtOut));
         ChangeServiceEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE SERVICE", ChangeService));
         ChangeSpecEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE SPEC", ChangeSpec));
         ChangeMaterialEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE MATERIAL", ChangeMaterial));
         ChangeItemNumberEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE ITEM NUMBER", ChangeItemNumber));
         ChangeItemNotesEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE ITEM NOTES", ChangeItemNotes));
         ChangeSpoolNameEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE SPOOL NAME", ChangeSpoolName));
         ChangeC0Event = ExternalEvent.Create(new ChangePartsEvent("CHANGE C0", ChangeC0));
         ChangeC0LockEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE C0 LOCK", ChangeC0Lock));
         ChangeC1Event = ExternalEvent.Create(new ChangePartsEvent("CHANGE C1", ChangeC1));
         ChangeC1LockEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE C1 LOCK", ChangeC1Lock));
         ChangeC2Event = ExternalEvent.Create(new ChangePartsEvent("CHANGE C2", ChangeC2));
         ChangeC2LockEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE C2 LOCK", ChangeC2Lock));
         ChangeC3Event = ExternalEvent.Create(new ChangePartsEvent("CHANGE C3", ChangeC3));
         ChangeC3LockEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE C3 LOCK", ChangeC3Lock));
         ChangeInsulationSpecEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE INSULATION SPEC", ChangeInsulationSpec));
         ChangeLevelEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE LEVEL", ChangeLevel));
         ChangeElevationEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE ELEVATION", ChangeElevation));
         ChangeFabStatusEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE STATUS", ChangeFabStatus));
         ChangeProductEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE PRODUCT ENTRY", ChangeProduct));
         ChangeDimensionSettingEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE DIMENSION SETTING", ChangeDimensionSetting));
         ChangeDimensionValueEvent = ExternalEvent.Create(new ChangePartsEvent("CHANGE DIMENSION VALUE", ChangeDimensionValue));
         InitVMParametersEvent = ExternalEvent.Create(new ChangePartsEvent("INITIALIZE VM PARAMETERS", InitVMParameters));

         ChangeCustomDataValueEventWithArgument = new ChangePartsEventWithArgument("CHANGE CUSTOM DATA VALUE", ChangeCustomDataValue);
         ChangeCustomDataValueEvent = ExternalEvent.Create(ChangeCustomDataValueEventWithArgument);

         // Elevation reference choices, with BOTTOM as the default. The SelectionChanged handler
         // is attached only after the default is set, so setting the default does not invoke it.
         ElevationTypeBox.Items.Add("CENTER");
         ElevationTypeBox.Items.Add("BOTTOM");
         ElevationTypeBox.Items.Add("TOP");
         ElevationTypeBox.Items.Add("LOWEST");
         ElevationTypeBox.Items.Add("HIGHEST");
         ElevationTypeBox.SelectedItem = "BOTTOM";
         ElevationTypeBox.SelectionChanged += ElevationTypeBox_SelectionChanged;

         // The property panel stays hidden until Update has filled the boxes for a selection.
         ItemPropertiesPanel.Visibility = Visibility.Hidden;
         GotFocus += ItemDataPalette_GotFocus;
      }

      private void ItemDataPalette_GotFocus(object sender, RoutedEventArgs e)
      {
         // GotFocus is a bubbling routed event, so this fires whenever focus moves onto the
         // palette or any control inside it, and each time queues a new VM parameter
         // initialization.
         InitVMParametersEvent.Raise();
      }
      private void InitVMParameters()
      {
         // Runs through InitVMParametersEvent, so this call happens inside Revit's API context and
         // not directly in the focus handler.
         VMParameters.InitializeVmParameters();
      }

      public void Update()
      {
         // Boxes are refreshed one after another before the panel is shown. UpdateSizeBox runs
         // after UpdateProductBox and reads ProductPanel's visibility as it stands at that point.
         UpdateItemBox();
         UpdateProductBox();
         UpdateSizeBox();
         UpdateLengthBox();
         UpdateMaterialThicknessBox();
         UpdateServiceTypeBox();
         UpdateServiceBox();
         UpdateSpecificationBox();
         UpdateMaterialBox();
         UpdateNumberBox();
         UpdateNotesBox();
         UpdateSpoolNameBox();
         UpdateC0Box();
         UpdateC1Box();
         UpdateC2Box();
         UpdateC3Box();
         UpdateInsulationSpecBox();
         UpdateLevelBox();
         UpdateElevationBox();
         UpdateFabStatusBox();
         UpdateCutTypeBox();
         UpdateBoughtOutBox();
         UpdateDimensions();
         UpdateCustomDatas();
         ItemPropertiesPanel.Visibility = Visibility.Visible;
      }
      public void Clear()
      {
         // Only hides the panel; box texts and dropdown items are left as they were until the next
         // Update.
         ItemPropertiesPanel.Visibility = Visibility.Hidden;
      }

      private void UpdateItemBox()
      {
         // Checks run in order: no value gives an empty box, then mixed values, then a single
         // part, then several parts sharing one value. For example, three parts with different
         // items show "(3) VARIES", while four parts with the same item show "(4) " followed by
         // that item.
         if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItem.String == null)
         {
            ItemBox.SelectedText = "";
         }
         else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItem.Varies)
         {
            ItemBox.SelectedText = "(" + VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Count.ToString() + ")" + " VARIES";
         }
         else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Count == 1)
         {
            ItemBox.SelectedText = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItem.String;
         }
         else
         {
            ItemBox.SelectedText = "(" + VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Count.ToString() + ") " + VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItem.String;
         }
      }
      private void ItemBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Picking an entry does not change the selection here; Raise queues ChangeItem so it runs
         // later in Revit's API context.
         ChangeItemEvent.Raise();
      }
      private void ItemBox_Opened(object sender, RoutedEventArgs e)
      {
         // The list is rebuilt from the current selection each time the dropdown opens, so it
         // never keeps entries from an earlier selection.
         ItemBox.ClearItems();
         List<IGrouping<int, FabricationPart>> ItemGroups = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.GroupBy(x => x.ItemCustomId).ToList();
         // Largest groups come first. Five parts with ItemCustomId values 7, 7, 7, 9, 9 give the
         // entry for 7 (three parts) and then the entry for 9 (two parts).
         ItemGroups = ItemGroups.OrderByDescending(x => x.Count()).ToList();

         foreach (IGrouping<int, FabricationPart> i in ItemGroups)
         {
            ItemBoxItem ItemBoxItem = new ItemBoxItem(i.ToList());
            ItemBox.Items.Add(ItemBoxItem);
         }
      }
      /// <summary>
      /// Reads the entry picked in ItemBox when Revit runs the event. In Item mode the new
      /// selection is exactly that entry's parts; in the other mode it is the current selection
      /// minus those parts. With five parts selected and a two-part entry, Item mode selects two
      /// parts and the other mode selects three.
      /// </summary>
      private void ChangeItem()
      {
         ItemBoxItem ItemBoxItem = ItemBox.SelectedItem as ItemBoxItem;
         var SelectionIDs = new List<ElementId>();

         if (ItemBoxToggle.CurrentMode == ToggleModeButton.Mode.Item)
         {
            SelectionIDs = ItemBoxItem.Parts.Select(x => x.Id).ToList();
         }
         else
         {
            List<ElementId> EntryIDs = ItemBoxItem.Parts.Select(x => x.Id).ToList();
            SelectionIDs = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedPartIDs.Where(x => !EntryIDs.Contains(x)).ToList();
         }
         SelectionManager.SetSelection(SelectionIDs);
      }

      private void UpdateSizeBox()
      {
         // While the product panel is visible the size panel is hidden, and the method returns
         // early, leaving SizeBox's text unchanged.
         if (ProductPanel.Visibility == Visibility.Visible)
         {
            SizePanel.Visibility = Visibility.Hidden;
            return;
         }
         SizePanel.Visibility = Visibility.Visible;

         if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSize.String == null)
         {
            SizeBox.SelectedText = "";
         }
         else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSize.Varies)
         {
            // Unlike the item box, mixed sizes show "VARIES" with no part count.
            SizeBox.SelectedText = "VARIES";
         }
         else
         {
            SizeBox.SelectedText = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedSize.String;
         }
      }
      private void SizeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         ChangeSizeEvent.Raise();
      }
      private void SizeBox_Opened(object sender, RoutedEventArgs e)
      {
         SizeBox.ClearItems();
         List<IGrouping<string, FabricationPart>> SizeGroups = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.GroupBy(x => x.Size).ToList();
         // Sizes are strings, so they are ordered as text: "10" sorts before "8".
         SizeGroups = SizeGroups.OrderBy(x => x.Key).ToList();

         foreach (IGrouping<string, FabricationPart> i in SizeGroups)
         {
            SizeBoxItem SizeBoxItem = new SizeBoxItem(i.ToList());

            SizeBox.Items.Add(SizeBoxItem);
         }
      }
      /// <summary>
      /// Same selection rule as ChangeItem, using the size entry picked in SizeBox and
      /// SizeBoxToggle's mode.
      /// </summary>
      private void ChangeSize()
      {
         SizeBoxItem SizeBoxItem = SizeBox.SelectedItem as SizeBoxItem;
         var SelectionIDs = new List<ElementId>();

         if (SizeBoxToggle.CurrentMode == ToggleModeButton.Mode.Item)
         {
            SelectionIDs = SizeBoxItem.Parts.Select(x => x.Id).ToList();
         }
         else
         {
            List<ElementId> EntryIDs = SizeBoxItem.Parts.Select(x => x.Id).ToList();
            SelectionIDs = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedPartIDs.Where(x => !EntryIDs.Contains(x)).ToList();
         }
         SelectionManager.SetSelection(SelectionIDs);
      }

      private void UpdateLengthBox()
      {
         // Same three cases as the size box: no value, mixed values, or the one shared length.
         if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedLength.String == null)
         {
            LengthBox.SelectedText = "";
         }
         else if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedLength.Varies)
         {
            LengthBox.SelectedText = "VARIES";
         }
         else
         {
            LengthBox.SelectedText = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedLength.String;
         }
      }
      private void LengthBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Queues ChangeLengthEvent; the length change itself is made later, when Revit runs the
         // handler.
         ChangeLengthEvent.Raise();
      }
      private void LengthBox_Opened(object sender, RoutedEventArgs e)
      {
         LengthBox.ClearItems();
         // Each part is grouped by its length dimension value or its centre line length. The key
         // is a double compared exactly, so two lengths that differ only in a tiny amount become
         // separate entries.
         List<IGrouping<double, FabricationPart>> LengthGroups = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.GroupBy(x => x.GetLengthDimValueOrCenterLineLength()).ToList();
         // Entries are listed in ascending numeric order of length, shortest first.
         LengthGroups = LengthGroups.OrderBy(x => x.Key).ToList();

         foreach (IGrouping<double, FabricationPart> i in LengthGroups)
         {
            LengthBoxItem LengthBoxItem = new LengthBoxItem(i.ToList());

            LengthBox.Items.Add(LengthBoxItem);
         }
      }
   }
}

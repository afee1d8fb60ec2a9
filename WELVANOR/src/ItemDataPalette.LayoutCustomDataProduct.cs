/*
 * Builds the item-properties palette in code, wires each box's events to handlers in the rest of
 * the class, and applies dimension, custom-data and product edits to the parts the selection
 * monitor reports. Each property is a horizontal row made by BuildRow and stacked in
 * ItemPropertiesPanel; connector rows sit inside ConnectorPanel, and custom-data rows are
 * regenerated into CustomDataPanel. The edit methods share one pattern: in Select mode the toggle
 * narrows the selection to matching parts, in Deselect mode to non-matching parts, and otherwise
 * the value is written to every selected part inside one VMTransaction. Product and custom-data
 * edits are deferred through raised events, and ChangeDimensionValue reads the shared
 * ChangedDimItem field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using Autodesk.Revit.DB;

using System.Windows;
using MELRALOR.UI;
using Grid = System.Windows.Controls.Grid;
using System;

namespace WELVANOR
{
    public partial class ItemDataPalette: UserControl
    {
        /// <summary>
        /// Root of the layout; InitializeComponent fills it row by row and assigns it to Content as
        /// the last step.
        /// </summary>
        internal StackPanel ItemPropertiesPanel;

        internal StackPanel ItemPanel;

        internal MELRALOR.UI.ComboBox ItemBox;

        internal ToggleModeButton ItemBoxToggle;

        internal StackPanel ServiceTypePanel;

        internal MELRALOR.UI.ComboBox ServiceTypeBox;

        internal ToggleModeButton ServiceTypeBoxToggle;

        internal StackPanel ServicePanel;

        internal ExpandingListComboBox ServiceBox;

        internal ToggleModeButton ServiceBoxToggle;

        internal StackPanel SpecificationPanel;

        internal ExpandingListComboBox SpecificationBox;

        internal ToggleModeButton SpecificationBoxToggle;

        internal StackPanel MaterialPanel;

        internal ExpandingListComboBox MaterialBox;

        internal ToggleModeButton MaterialBoxToggle;

        internal StackPanel SizePanel;

        internal MELRALOR.UI.ComboBox SizeBox;

        internal ToggleModeButton SizeBoxToggle;

        internal StackPanel ProductPanel;

        internal MELRALOR.UI.ComboBox ProductBox;

        internal ToggleModeButton ProductBoxToggle;

        internal StackPanel LengthPanel;

        internal MELRALOR.UI.ComboBox LengthBox;

        internal ToggleModeButton LengthBoxToggle;

        /// <summary>
        /// Holds the three column panels DimNamePanel, DimSettingPanel and DimValuePanel side by
        /// side, so names, settings and values line up in columns.
        /// </summary>
        internal StackPanel DimensionsPanel;

        internal StackPanel DimNamePanel;

        internal StackPanel DimSettingPanel;

        internal StackPanel DimValuePanel;

        /// <summary>
        /// Vertical stack of the four connector rows; each of those rows is a fresh StackPanel that
        /// no field keeps.
        /// </summary>
        internal StackPanel ConnectorPanel;

        internal ExpandingListComboBox C0Box;

        /// <summary>
        /// Connector rows carry a lock button between the box and the toggle, and its StateChanged
        /// event is wired like the boxes' events.
        /// </summary>
        internal LockButton C0Lock;

        internal ToggleModeButton C0BoxToggle;

        internal ExpandingListComboBox C1Box;

        internal LockButton C1Lock;

        internal ToggleModeButton C1BoxToggle;

        internal ExpandingListComboBox C2Box;

        internal LockButton C2Lock;

        internal ToggleModeButton C2BoxToggle;

        internal ExpandingListComboBox C3Box;

        internal LockButton C3Lock;

        internal ToggleModeButton C3BoxToggle;

        internal StackPanel InsulationPanel;

        internal ExpandingListComboBox InsulationSpecificationBox;

        internal ToggleModeButton InsulationSpecificationBoxToggle;

        internal StackPanel LevelPanel;

        internal MELRALOR.UI.ComboBox LevelBox;

        internal ToggleModeButton LevelBoxToggle;

        internal StackPanel ElevationPanel;

        /// <summary>
        /// The elevation row pairs the text box with ElevationTypeBox instead of a toggle button.
        /// </summary>
        internal TextBoxWrapper ElevationBox;

        internal MELRALOR.UI.ComboBox ElevationTypeBox;

        internal StackPanel ItemNumberPanel;

        internal TextBoxWrapper ItemNumberBox;

        internal ToggleModeButton ItemNumberBoxToggle;

        internal StackPanel ItemNotesPanel;

        internal TextBoxWrapper ItemNotesBox;

        internal ToggleModeButton ItemNotesBoxToggle;

        internal StackPanel SpoolNamePanel;

        internal TextBoxWrapper SpoolNameBox;

        internal ToggleModeButton SpoolNameBoxToggle;

        internal StackPanel FabStatusPanel;

        internal MELRALOR.UI.ComboBox FabStatusBox;

        internal ToggleModeButton FabStatusBoxToggle;

        internal StackPanel CutTypePanel;

        internal MELRALOR.UI.ComboBox CutTypeBox;

        internal ToggleModeButton CutTypeBoxToggle;

        internal StackPanel MaterialThicknessPanel;

        internal MELRALOR.UI.ComboBox MaterialThicknessBox;

        internal ToggleModeButton MaterialThicknessBoxToggle;

        internal StackPanel BoughtOutPanel;

        internal MELRALOR.UI.ComboBox BoughtOutBox;

        internal ToggleModeButton BoughtOutBoxToggle;

        /// <summary>
        /// Emptied and refilled by UpdateCustomDatas whenever the custom data rows are rebuilt.
        /// </summary>
        internal StackPanel CustomDataPanel;

        /// <summary>
        /// Every control is created and its events attached before any row is built, because
        /// BuildRow only adds existing elements. The order of the Children.Add calls fixes the
        /// top-to-bottom order of rows. The MELRALOR combo boxes hook their Opening event, while
        /// the ExpandingListComboBox instances hook Opened.
        /// </summary>
        public void InitializeComponent()
        {
            ItemPropertiesPanel                                     = new StackPanel();

            ItemPanel                                               = new StackPanel();

            ItemBox                                                 = new MELRALOR.UI.ComboBox();

            ItemBox.SelectionChanged                                += ItemBox_SelectionChanged;

            ItemBox.Opening                                         += ItemBox_Opened;

            ItemBoxToggle                                           = new ToggleModeButton();

            ServiceTypePanel                                        = new StackPanel();

            ServiceTypeBox                                          = new MELRALOR.UI.ComboBox();

            ServiceTypeBox.SelectionChanged                         += ServiceTypeBox_SelectionChanged;

            ServiceTypeBox.Opening                                  += ServiceTypeBox_Opened;

            ServiceTypeBoxToggle                                    = new ToggleModeButton();

            ServicePanel                                            = new StackPanel();

            ServiceBox                                              = new ExpandingListComboBox();

            ServiceBox.SelectionChanged                             += ServiceBox_SelectionChanged;

            ServiceBox.Opened                                       += ServiceBox_Opened;

            ServiceBoxToggle                                        = new ToggleModeButton();

            SpecificationPanel                                      = new StackPanel();

            SpecificationBox                                        = new ExpandingListComboBox();

            SpecificationBox.Opened                                 += SpecificationBox_Opened;

            SpecificationBox.SelectionChanged                       += SpecificationBox_SelectionChanged;

            SpecificationBoxToggle                                  = new ToggleModeButton();

            MaterialPanel                                           = new StackPanel();

            MaterialBox                                             = new ExpandingListComboBox();

            MaterialBox.Opened                                      += MaterialBox_Opened;

            MaterialBox.SelectionChanged                            += MaterialBox_SelectionChanged;

            MaterialBoxToggle                                       = new ToggleModeButton();

            SizePanel                                               = new StackPanel();

            SizeBox                                                 = new MELRALOR.UI.ComboBox();

            SizeBox.SelectionChanged                                += SizeBox_SelectionChanged;

            SizeBox.Opening                                         += SizeBox_Opened;

            SizeBoxToggle                                           = new ToggleModeButton();

            ProductPanel                                            = new StackPanel();

            ProductBox                                              = new MELRALOR.UI.ComboBox();

            ProductBox.SelectionChanged                             += ProductBox_SelectionChanged;

            ProductBox.Opening                                      += ProductBox_Opening;

            ProductBoxToggle                                        = new ToggleModeButton();

            LengthPanel                                             = new StackPanel();

            LengthBox                                               = new MELRALOR.UI.ComboBox();

            LengthBox.SelectionChanged                              += LengthBox_SelectionChanged;

            LengthBox.Opening                                       += LengthBox_Opened;

            LengthBoxToggle                                         = new ToggleModeButton();

            DimensionsPanel                                         = new StackPanel();

            DimNamePanel                                            = new StackPanel();

            DimSettingPanel                                         = new StackPanel();

            DimValuePanel                                           = new StackPanel();

            ConnectorPanel                                          = new StackPanel();

            C0Box                                                   = new ExpandingListComboBox();

            C0Box.Opened                                            += C0Box_Opened;

            C0Box.SelectionChanged                                  += C0Box_SelectionChanged;

            C0Lock                                                  = new LockButton();

            C0Lock.StateChanged                                     += C0Lock_StateChanged;

            C0BoxToggle                                             = new ToggleModeButton();

            C1Box                                                   = new ExpandingListComboBox();

            C1Box.Opened                                            += C1Box_Opened;

            C1Box.SelectionChanged                                  += C1Box_SelectionChanged;

            C1Lock                                                  = new LockButton();

            C1Lock.StateChanged                                     += C1Lock_StateChanged;

            C1BoxToggle                                             = new ToggleModeButton();

            C2Box                                                   = new ExpandingListComboBox();

            C2Box.Opened                                            += C2Box_Opened;

            C2Box.SelectionChanged                                  += C2Box_SelectionChanged;

            C2Lock                                                  = new LockButton();

            C2Lock.StateChanged                                     += C2Lock_StateChanged;

            C2BoxToggle                                             = new ToggleModeButton();

            C3Box                                                   = new ExpandingListComboBox();

            C3Box.Opened                                            += C3Box_Opened;

            C3Box.SelectionChanged                                  += C3Box_SelectionChanged;

            C3Lock                                                  = new LockButton();

            C3Lock.StateChanged                                     += C3Lock_StateChanged;

            C3BoxToggle                                             = new ToggleModeButton();

            InsulationPanel                                         = new StackPanel();

            InsulationSpecificationBox                              = new ExpandingListComboBox();

            InsulationSpecificationBox.Opened                       += InsulationSpecificationBox_Opened;

            InsulationSpecificationBox.SelectionChanged             += InsulationSpecificationBox_SelectionChanged;

            InsulationSpecificationBoxToggle                        = new ToggleModeButton();

            LevelPanel                                              = new StackPanel();

            LevelBox                                                = new MELRALOR.UI.ComboBox();

            LevelBox.Opening                                        += LevelBox_Opened;

            LevelBox.SelectionChanged                               += LevelBox_SelectionChanged;

            LevelBoxToggle                                          = new ToggleModeButton();

            ElevationPanel                                          = new StackPanel();

            ElevationBox                                            = new TextBoxWrapper();

            ElevationBox.PreviewKeyDown                             += ElevationBox_PreviewKeyDown;

            ElevationTypeBox                                        = new MELRALOR.UI.ComboBox();

            ItemNumberPanel                                         = new StackPanel();

            ItemNumberBox                                           = new TextBoxWrapper();

            ItemNumberBox.PreviewKeyDown                            += ItemNumberBox_PreviewKeyDown;

            ItemNumberBoxToggle                                     = new ToggleModeButton();

            ItemNotesPanel                                          = new StackPanel();

            ItemNotesBox                                            = new TextBoxWrapper();

            ItemNotesBox.PreviewKeyDown                             += ItemNotesBox_PreviewKeyDown;

            ItemNotesBoxToggle                                      = new ToggleModeButton();

            SpoolNamePanel                                          = new StackPanel();

            SpoolNameBox                                            = new TextBoxWrapper();

            SpoolNameBox.PreviewKeyDown                             += SpoolNameBox_PreviewKeyDown;

            SpoolNameBoxToggle                                      = new ToggleModeButton();

            FabStatusPanel                                          = new StackPanel();

            FabStatusBox                                            = new MELRALOR.UI.ComboBox();

            FabStatusBox.Opening                                    += FabStatusBox_Opened;

            FabStatusBox.SelectionChanged                           += FabStatusBox_SelectionChanged;

            FabStatusBoxToggle                                      = new ToggleModeButton();

            CutTypePanel                                            = new StackPanel();

            CutTypeBox                                              = new MELRALOR.UI.ComboBox();

            CutTypeBox.SelectionChanged                             += CutTypeBox_SelectionChanged;

            CutTypeBox.Opening                                      += CutTypeBox_Opened;

            CutTypeBoxToggle                                        = new ToggleModeButton();

            MaterialThicknessPanel                                  = new StackPanel();

            MaterialThicknessBox                                    = new MELRALOR.UI.ComboBox();

            MaterialThicknessBox.SelectionChanged                   += MaterialThicknessBox_SelectionChanged;

            MaterialThicknessBox.Opening                            += MaterialThicknessBox_Opened;

            MaterialThicknessBoxToggle                              = new ToggleModeButton();

            BoughtOutPanel                                          = new StackPanel();

            BoughtOutBox                                            = new MELRALOR.UI.ComboBox();

            BoughtOutBox.Opening                                    += BoughtOutBox_Opened;

            BoughtOutBox.SelectionChanged                           += BoughtOutBox_SelectionChanged;

            BoughtOutBoxToggle                                      = new ToggleModeButton();

            CustomDataPanel                                         = new StackPanel();

            ItemPropertiesPanel.Children.Add(BuildRow(ItemPanel, ItemBox, ItemBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(ServiceTypePanel, ServiceTypeBox, ServiceTypeBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(ServicePanel, ServiceBox, ServiceBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(SpecificationPanel, SpecificationBox, SpecificationBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(MaterialPanel, MaterialBox, MaterialBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(SizePanel, SizeBox, SizeBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(ProductPanel, ProductBox, ProductBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(LengthPanel, LengthBox, LengthBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(DimensionsPanel, DimNamePanel, DimSettingPanel, DimValuePanel));

            ConnectorPanel.Children.Add(BuildRow(new StackPanel(), C0Box, C0Lock, C0BoxToggle));

            ConnectorPanel.Children.Add(BuildRow(new StackPanel(), C1Box, C1Lock, C1BoxToggle));

            ConnectorPanel.Children.Add(BuildRow(new StackPanel(), C2Box, C2Lock, C2BoxToggle));

            ConnectorPanel.Children.Add(BuildRow(new StackPanel(), C3Box, C3Lock, C3BoxToggle));

            ItemPropertiesPanel.Children.Add(ConnectorPanel);

            ItemPropertiesPanel.Children.Add(BuildRow(InsulationPanel, InsulationSpecificationBox, InsulationSpecificationBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(LevelPanel, LevelBox, LevelBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(ElevationPanel, ElevationBox, ElevationTypeBox));

            ItemPropertiesPanel.Children.Add(BuildRow(ItemNumberPanel, ItemNumberBox, ItemNumberBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(ItemNotesPanel, ItemNotesBox, ItemNotesBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(SpoolNamePanel, SpoolNameBox, SpoolNameBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(FabStatusPanel, FabStatusBox, FabStatusBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(CutTypePanel, CutTypeBox, CutTypeBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(MaterialThicknessPanel, MaterialThicknessBox, MaterialThicknessBoxToggle));

            ItemPropertiesPanel.Children.Add(BuildRow(BoughtOutPanel, BoughtOutBox, BoughtOutBoxToggle));

            ItemPropertiesPanel.Children.Add(CustomDataPanel);

            Content                                                 = ItemPropertiesPanel;
        }

        /// <summary>
        /// Changes the given panel itself to horizontal, appends the items in argument order and
        /// returns that same panel, so a call can be passed straight to Children.Add. A WPF element
        /// can have only one parent, so each control may appear in one row only.
        /// </summary>
        private static StackPanel BuildRow(StackPanel Row, params UIElement[] Items)
        {
            Row.Orientation                                         = System.Windows.Controls.Orientation.Horizontal;

            foreach (var Item in Items)
            {
                Row.Children.Add(Item);
            }

            return Row;
        }

        private void ChangeDimensionValue()
        {
            var Value                                               = 0.00;

            string Text                                             = ChangedDimItem.DimensionValueBox.Text;

            double.TryParse(Text, out Value);

            // The text is parsed with the document's units and the selected dimension's unit
            // format; on failure the method returns and no part is touched.
            if (UnitFormatUtils.TryParse(VMREVIT.Document.GetUnits(),
                ChangedDimItem.SelectedDimension.UnitFormat, Text, 
                    out Value) == false)
            {
                return;
            }

            // Values are rounded to 8 decimals before comparing, so float noise is not a change: a
            // stored 0.250000000004 and an entered 0.25 both give 0.25, and that part counts as
            // equal.
            var C                                                   = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts.Any(x =>
            
                Math.Round(x.GetDimensionValue(ChangedDimItem.SelectedDimension.DimDef), 8) != Math.Round(Value, 8));

            // When no selected part differs, the dimension display is only refreshed and no
            // transaction is opened.
            if(C == false)
            {
                UpdateDimensions();

                return;
            }

            // All parts are changed in one VMTransaction that is committed once, after the loop.
            using(VMTransaction Transaction = new VMTransaction("CHANGE DIMENSION VALUE"))
            {
                try
                {
                    foreach (var Part in VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts)
                    {
                        // Hangers are disconnected before their dimension is changed.
                        if(Part.IsAHanger())
                        {
                            Part.DisconnectHanger();

                            // For bearing hangers the bearer centerline midpoint is recorded
                            // before the change and measured again after it. The part is then
                            // moved by the vector from the new midpoint back to the old one. If
                            // the midpoint goes from (0,0,10) to (0,0,9.5), the move is (0,0,0.5),
                            // so the bearer stays where it was.
                            if (Part.IsBearingHanger())
                            {
                                var HostedInfo                      = Part.GetHostedInfo();

                                var BearingCenterline               = HostedInfo.GetBearerCenterline();

                                var BearingMidpoint                 =

                                    RevitMethods.Midpoint
                                    (
                                        BearingCenterline.GetEndPoint(0), 

                                        BearingCenterline.GetEndPoint(1)
                                    );

                                Part.SetDimensionValue(ChangedDimItem.SelectedDimension.DimDef, Value);

                                var BearingCenterlineAfter          = HostedInfo.GetBearerCenterline();

                                var BearingMidpointAfter            =

                                    RevitMethods.Midpoint(BearingCenterlineAfter.GetEndPoint(0), 

                                        BearingCenterlineAfter.GetEndPoint(1));

                                Part.Location.Move(BearingMidpointAfter.VectorTo(BearingMidpoint));
                            }

                            else
                            {
                                Part.SetDimensionValue(ChangedDimItem.SelectedDimension.DimDef, Value);
                            }
                        }

                        else
                        {
                            Part.SetDimensionValue(ChangedDimItem.SelectedDimension.DimDef, Value);
                        }
                    }

                    Transaction.Commit();
                }

                catch (Exception)
                {
                    // Any exception from a part clears ChangedDimItem and aborts the transaction
                    // instead of committing it.
                    ChangedDimItem                                  = null;

                    Transaction.Abort();
                }                
            }
        }

        /// <summary>
        /// Rebuilt from scratch on each call, so rows from an earlier selection do not remain. The
        /// panel stays collapsed when the selection has no custom data.
        /// </summary>
        private void UpdateCustomDatas()
        {
            CustomDataPanel.Children.Clear();

            CustomDataPanel.Visibility                              = Visibility.Collapsed;

            var CD                                                  = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedCustomDatas;

            if (CD.Count < 1)
            {
                return;
            }

            CustomDataPanel.Visibility                              = Visibility.Visible;

            foreach (var item in CD)
            {
                var CDI                                             = new CustomDataItem(item);

                CustomDataPanel.Children.Add(CDI.DataControl);

                // The handler is attached to each new CustomDataItem so that Enter in any row
                // leads to ChangeCustomDataValueEvent.
                CDI.OnKeyDownHandler                                += CustomDataItem_OnKeyDownHandler;
            }
        }

        private void CustomDataItem_OnKeyDownHandler(object sender, 
            System.Windows.Input.KeyEventArgs e)
        {
            // Only Enter submits a value. Text reading VARIES, in any letter case, is not
            // submitted, so that label is never written to parts.
            if(e.Key == System.Windows.Input.Key.Enter)
            {
                var S                                               = sender as CustomDataItem;

                if(S.DataControl.Box.Text.ToUpper() != "VARIES")
                {
                    // The argument is set before Raise, since the raised event receives the item
                    // through this property and not through a parameter.
                    ChangeCustomDataValueEventWithArgument.Argument = S;

                    ChangeCustomDataValueEvent.Raise();
                }
            }
        }

        private void ChangeCustomDataValue(object CustomDataObject)
        {
            var CustomDataItem                                      = CustomDataObject as CustomDataItem;

            // The text is upper-cased only for the Select and Deselect comparisons, which are
            // case-insensitive because part values are upper-cased too.
            var SelectedCustomDataText                              = CustomDataItem.DataControl.Box.Text.ToUpper();

            // Blank or whitespace-only text becomes the empty string, so Select then matches parts
            // whose custom data is empty.
            if (string.IsNullOrWhiteSpace(SelectedCustomDataText))
            {
                SelectedCustomDataText                              = "";
            }

            var Parts                                               = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

            // Select keeps only the parts whose value equals the entered text, and Deselect keeps
            // only the others. Neither mode writes any data.
            if(CustomDataItem.DataControl.Toggle.CurrentMode == ToggleModeButton.Mode.Select)
            {
                var IDs                                             = Parts.Where(x =>
                
                    x.GetCustomData(CustomDataItem.SelectedCustomData.Definition).ToUpper()
                        == SelectedCustomDataText)
                            
                                .Select(x => x.Id).ToList();

                SelectionManager.SetSelection(IDs);

                return;
            }

            else if(CustomDataItem.DataControl.Toggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                var IDs                                             = Parts.Where(x =>
                
                    x.GetCustomData(CustomDataItem.SelectedCustomData.Definition).ToUpper()
                        != SelectedCustomDataText)
                            
                                .Select(x => x.Id).ToList();

                SelectionManager.SetSelection(IDs);

                return;
            }

            // Outside Select and Deselect mode the raw box text, with its case and spacing kept,
            // is written to every selected part, including parts that already hold it.
            using (VMTransaction Transaction = new VMTransaction("CHANGE CUSTOM DATA"))
            {
                foreach(var Part in Parts)
                {
                    Part.SetCustomData(CustomDataItem.SelectedCustomData.Definition, 
                        
                        CustomDataItem.DataControl.Box.Text);
                }

                Transaction.Commit();
            }
        }

        /// <summary>
        /// The row stays collapsed when the selected items differ or the product entry is -1. It
        /// shows VARIES when the parts have different products, and otherwise the first part's
        /// product name.
        /// </summary>
        private void UpdateProductBox()
        {
            ProductPanel.Visibility                                 = Visibility.Collapsed;

            if(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedItem.Varies == true)
            {
                return;
            }

            if(VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedProduct.Long == -1)
            {
                return;
            }

            if (VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedProduct.Varies == true)
            {
                ProductBox.SelectedText                             = "VARIES";
            }

            else
            {
                // Product does not vary on this branch, so the first part's entry stands for the
                // whole selection.
                var FirstPart                                       = VMREVIT.ItemPropertiesPalette.
                    
                                                                        SelectionMonitor.SelectedParts.First();

                var Product                                         = new WELVANORProduct(FirstPart.ProductListEntry,

                                                                        FirstPart.GetProductListEntryName(
                    
                                                                            FirstPart.ProductListEntry));

                ProductBox.SelectedText                             = Product.Name;
            }

            ProductPanel.Visibility                                 = Visibility.Visible;
        }

        private void ProductBox_SelectionChanged(object sender, 
            SelectionChangedEventArgs e)
        {
            // Only raises the event; the selected product is applied or used for selection in
            // ChangeProduct.
            ChangeProductEvent.Raise();
        }

        /// <summary>
        /// The list is rebuilt on every opening. In Select and Deselect modes it offers only the
        /// entries present in the selection, with duplicates removed through Contains and so
        /// through WELVANORProduct equality. In other modes it offers every product available to
        /// the first part.
        /// </summary>
        private void ProductBox_Opening(object sender, 
            System.Windows.RoutedEventArgs e)
        {
            ProductBox.ClearItems();

            var Part                                                = VMREVIT.ItemPropertiesPalette.

                                                                        SelectionMonitor.SelectedParts.First();

            var Products                                            = new List<WELVANORProduct>();

            if (ProductBoxToggle.CurrentMode == ToggleModeButton.Mode.Select ||
                ProductBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                var Ps                                              = VMREVIT.ItemPropertiesPalette.

                                                                        SelectionMonitor.SelectedParts;

                // Each part's entry name is looked up through the first part's
                // GetProductListEntryName, not through that part's own method.
                var Series                                          = Ps.Select(x => new WELVANORProduct(x.ProductListEntry,
                    
                                                                        Part.GetProductListEntryName(x.ProductListEntry)))
                    
                                                                            .ToList();

                foreach (var item in Series)
                {
                    if (Products.Contains(item) == false)
                    {
                        Products.Add(item);
                    }
                }
            }

            else
            {
                Products                                            = WELVANORProduct.GetProducts(Part);
            }

            foreach (var item in Products)
            {
                ProductBox.Items.Add(item);
            }
        }

        private void ChangeProduct()
        {
            var SelectedProduct                                 = ProductBox.SelectedItem as WELVANORProduct;

            var Parts                                           = VMREVIT.ItemPropertiesPalette.SelectionMonitor.SelectedParts;

            if(ProductBoxToggle.CurrentMode == ToggleModeButton.Mode.Select)
            {
                // Products are matched by ID against ProductListEntry. Select keeps the parts that
                // use the chosen entry, and Deselect keeps those that do not.
                var IDs                                         = Parts.Where(x => x.ProductListEntry == SelectedProduct.ID)
                    
                                                                        .Select(x => x.Id).ToList();

                SelectionManager.SetSelection(IDs);

                return;
            }

            else if (ProductBoxToggle.CurrentMode == ToggleModeButton.Mode.Deselect)
            {
                var IDs                                         = Parts.Where(x => x.ProductListEntry != SelectedProduct.ID)
                    
                                                                        .Select(x => x.Id).ToList();

                SelectionManager.SetSelection(IDs);

                return;
            }

            using (VMTransaction Transaction = new VMTransaction("CHANGE PRODUCT ENTRY"))
            {
                foreach (var Part in Parts)
                {
                    // Only parts whose entry differs are assigned, so parts that already use the
                    // chosen product are left unchanged inside the transaction.
                    if (Part.ProductListEntry != SelectedProduct.ID)
                    {
                        Part.ProductListEntry                   = SelectedProduct.ID;
                    }
                }

                Transaction.Commit();
            }
        }
    }
}

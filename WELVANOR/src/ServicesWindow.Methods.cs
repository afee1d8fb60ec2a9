/*
 * Builds a modal editor for the fabrication services held in the database. The constructor loads
 * the database and stops with a message if it is missing or has no services. Otherwise Initialize
 * fills the grouped service box and binds the spec and shape boxes to SelectedSpec and
 * SelectedShape. It then preselects a service, shape and tag tab from the part selected in Revit,
 * or from the last session, and shows the window. Picking a service sets SelectedService and calls
 * Bind, and spec or shape changes show the matching accessory panel. Closing records the service,
 * saves the database to its file and reloads the ribbon's custom tag buttons.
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
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Binding = System.Windows.Data.Binding;
using MessageBox = MELRALOR.UI.MessageBox;
using Window = MELRALOR.UI.Window;

namespace WELVANOR
{
    public partial class ServicesWindow : UserControl
    {
    #region VARIABLES
        /// <summary>
        /// These twelve lists are one per shape (rectangular, round, oval) and category (ductwork,
        /// pipework, electrical, hanger). UpdateCustomTags clears and rebuilds each one and then
        /// refreshes its matching grid.
        /// </summary>
        public List<CustomTagUIElement> RectDuctworkCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RectPipeworkCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RectElectricalCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RectHangerCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RoundDuctworkCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RoundPipeworkCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RoundElectricalCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> RoundHangerCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> OvalDuctworkCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> OvalPipeworkCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> OvalElectricalCustomTags { get; set; } = new List<CustomTagUIElement>();
        public List<CustomTagUIElement> OvalHangerCustomTags { get; set; } = new List<CustomTagUIElement>();
        /// <summary>
        /// These are fixed upper-case choice lists. The TRUE and FALSE options are kept as text,
        /// not as booleans.
        /// </summary>
        private List<string> TagLengthLocationList = new List<string>() { "C1", "CENTER", "C2" };
        private List<string> TagWidthLocationList = new List<string>() { "CENTER", "ABOVE", "BELOW", "CENTER/ABOVE", "CENTER/BELOW", "TOP/ABOVE", "BOTTOM/BELOW" };
        private readonly List<string> HangerTagLocationList = new List<string>() { "SUPPORT A", "CENTER", "SUPPORT B" };
        private List<string> TagAutoTagList = new List<string>() { "TRUE", "FALSE" };
        private List<string> OpeningIncludeInsulationList = new List<string>() { "TRUE", "FALSE" };
    #endregion

        /// <summary>
        /// Initialize shows the window with ShowDialog, so this constructor does not return until
        /// the user closes the window.
        /// </summary>
        public ServicesWindow()
        {
            InitializeComponent();
            // Both failure checks below return before Initialize, so no handlers are wired and no
            // window is shown.
            DB = WELVANORDatabase.GetVDCDatabase();
            if (DB is null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "FABRICTION DATABASE COULD NOT BE FOUND", true);
                return;
            }
            if (DB.Services.Count < 1)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO SERVICES COULD BE FOUND", true);
                return;
            }

            Initialize();
        }

    #region METHODS
        /// <summary>
        /// If populating yields no groups, this returns before any binding is made or the window
        /// opens.
        /// </summary>
        private void Initialize()
        {
            PopulateServiceBox();
            if (ServiceBox.ListsPanel.Children.Count < 1)
            {
                return;
            }

            // ItemsSource is set before the binding so that the bound SelectedSpec can match one
            // of the items.
            SpecBox.ItemsSource = SpecList;
            Binding SpecBinding = new Binding("SelectedSpec") { Source = this };
            SpecBox.SetBinding(Selector.SelectedValueProperty, SpecBinding);
            SpecBox.SelectionChanged += new SelectionChangedEventHandler(SpecBox_SelectionChanged);

            ShapeBox.ItemsSource = ShapeList;
            Binding ShapeBinding = new Binding("SelectedShape") { Source = this };
            ShapeBox.SetBinding(Selector.SelectedValueProperty, ShapeBinding);
            ShapeBox.SelectionChanged += new SelectionChangedEventHandler(ShapeBox_SelectionChanged);

            // This must run after both bindings and handlers are in place, so the values it sets
            // reach SelectedShape and SelectedSpec and update the panels.
            InitServiceSelection();
            // The spec box may already hold its value from the XAML binding, so its selection
            // event need not run: show the matching panel once here.
            ToggleVisibility();

            Window = new Window(
                VMREVIT.ProductName,
                "VIRTUAL MECHANICAL",
                this,
                true,
                true);

            // The handler is attached before ShowDialog blocks, so the save on close runs however
            // the window is closed.
            Window.Closed += new EventHandler(Window_Closed);
            _ = Window.ShowDialog();
        }
        private void SpecBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ToggleVisibility();
        }
        private void ShapeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ToggleVisibility();
        }
        /// <summary>
        /// This only acts when exactly one element is selected, and that element is a fabrication
        /// part with a non-negative ServiceId; otherwise the stored shape, tab and service stay as
        /// they were. For example, a selected round pipe gives SelectedShape "ROUND" and tab index
        /// 1.
        /// </summary>
        private void SetUpSelectionWithSelectedPart()
        {
            // A UIApplication is built from the document's Application to reach the active UI
            // document and its selection.
            UIApplication uiApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> ActiveSelection = uiApp.ActiveUIDocument.Selection.GetElementIds();
            if (ActiveSelection.Count == 1)
            {
                ICollection<ElementId> selection = ActiveSelection;
                // The collector is limited to the selected ids, so FirstOrDefault yields null when
                // the selected element is not a FabricationPart.
                FabricationPart FabObj = new FilteredElementCollector(VMREVIT.Document, selection).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().FirstOrDefault();
                if (FabObj is not null)
                {
                    if (FabObj.ServiceId >= 0)
                    {
                        LastSelectedServiceId = FabObj.ServiceId;
                        ConnectorProfileType ShapeNum = FabObj.PrimaryShape();
                        if (ShapeNum == ConnectorProfileType.Round)
                        {
                            SelectedShape = "ROUND";
                        }
                        else if (ShapeNum == ConnectorProfileType.Oval)
                        {
                            SelectedShape = "OVAL";
                        }
                        else
                        {
                            // Rectangular profiles and any other profile type both map to
                            // RECTANGULAR.
                            SelectedShape = "RECTANGULAR";
                        }
                        FabricationPart FabPart = FabObj;
                        // Built-in category ids equal their enum values, so casting the enum to
                        // long allows a direct comparison. A category outside these four leaves
                        // LastSelectedTagTabIndex unchanged.
                        long CategoryIntValue = FabPart.Category.Id.Value;
                        if (CategoryIntValue == (long)BuiltInCategory.OST_FabricationDuctwork)
                        {
                            LastSelectedTagTabIndex = 0;
                        }
                        else if (CategoryIntValue == (long)BuiltInCategory.OST_FabricationPipework)
                        {
                            LastSelectedTagTabIndex = 1;
                        }
                        else if (CategoryIntValue == (long)BuiltInCategory.OST_FabricationContainment)
                        {
                            LastSelectedTagTabIndex = 2;
                        }
                        else if (CategoryIntValue == (long)BuiltInCategory.OST_FabricationHangers)
                        {
                            LastSelectedTagTabIndex = 3;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups are ordered by key, and services inside each group are ordered by name. For
        /// example, group B holding Zeta and Alpha, plus group A, lists A first, then B with Alpha
        /// before Zeta.
        /// </summary>
        private void PopulateServiceBox()
        {
            ServiceBox.Clear();
            IOrderedEnumerable<IGrouping<string, VMRDBService>> groups = null;
            // When no services are loaded, the box falls back to all services. Writing
            // ShowAllServices back makes the toggle and its next click agree with what is shown.
            if (DB.ShowAllServices || DB.GetLoadedServices().Count < 1)
            {
                DB.ShowAllServices = true;
                groups = DB.GetServices().GroupBy(x => x.Group).ToList().OrderBy(x => x.Key);
                ServiceBoxToggleImage.Source = new BitmapImage(new Uri("/WELVANOR;component/RESOURCES/IMAGES/SHOWALL.png", UriKind.Relative));
                ServicesBoxToggle.ToolTip = "SHOWING ALL SERVICES";
            }
            else
            {
                groups = DB.GetLoadedServices().GroupBy(x => x.Group).ToList().OrderBy(x => x.Key);
                ServiceBoxToggleImage.Source = new BitmapImage(new Uri("/WELVANOR;component/RESOURCES/IMAGES/SHOWLOADED.png", UriKind.Relative));
                ServicesBoxToggle.ToolTip = "SHOWING LOADED SERVICES";
            }
            foreach (IGrouping<string, VMRDBService> Group in groups)
            {
                // The group is copied into a new list, so sorting by name does not depend on the
                // grouping order.
                List<VMRDBService> Services = new List<VMRDBService>();
                List<VMRDBService> GroupedServices = Group.ToList();
                foreach (VMRDBService Service in GroupedServices)
                {
                    Services.Add(Service);
                }
                Services = Services.OrderBy(x => x.Name).ToList();
                ExpandingListComboItem item = new ExpandingListComboItem(Group.Key);
                foreach (VMRDBService Service in Services)
                {
                    _ = item.Items.Add(Service);
                }
                ServiceBox.AddList(item);
            }
        }

        /// <summary>
        /// The stored shape, spec and tab index are applied first. The groups are then searched in
        /// order for the first service whose ID equals LastSelectedServiceId, and the first service
        /// is selected when none matches.
        /// </summary>
        private void InitServiceSelection()
        {
            SetUpSelectionWithSelectedPart();

            ShapeBox.SelectedValue = SelectedShape;
            SpecBox.SelectedValue = SelectedSpec;
            // The same index goes to all three tab sets, so switching shape keeps the same
            // category tab.
            RectTagsTabs.SelectedIndex = LastSelectedTagTabIndex;
            RoundTagsTabs.SelectedIndex = LastSelectedTagTabIndex;
            OvalTagsTabs.SelectedIndex = LastSelectedTagTabIndex;
            foreach (ExpandingListComboItem item in ServiceBox.ListsPanel.Children)
            {
                foreach (VMRDBService obj in item.Items)
                {
                    if (obj.ID == LastSelectedServiceId)
                    {
                        item.Select(obj);
                        return;
                    }
                }
            }
            ServiceBox.SelectFirst();
        }

        /// <summary>
        /// The list starts from the built-in names for the given category, and stays empty for any
        /// other category. Tag families from the document are then added, and the result is
        /// de-duplicated, sorted and led by a blank entry.
        /// </summary>
        private List<string> GetFabTagList(BuiltInCategory BIC)
        {
            List<string> TagNames = [];
            if (BIC == BuiltInCategory.OST_FabricationDuctworkTags)
            {
                TagNames = WELVANORTagSpec.GetVMTagNames("DUCT");
            }
            else if (BIC == BuiltInCategory.OST_FabricationPipeworkTags)
            {
                TagNames = WELVANORTagSpec.GetVMTagNames("PIPE");
            }
            else if (BIC == BuiltInCategory.OST_FabricationContainmentTags)
            {
                TagNames = WELVANORTagSpec.GetVMTagNames("ELECTRICAL");
            }
            else if (BIC == BuiltInCategory.OST_FabricationHangerTags)
            {
                TagNames = WELVANORTagSpec.GetVMHangerTagNames();
            }

            List<FamilySymbol> Symbols = new FilteredElementCollector(VMREVIT.Document)
                                                   .OfCategory(BIC)
                                                   .OfClass(typeof(FamilySymbol))
                                                   .Cast<FamilySymbol>()
                                                   .ToList();
            foreach (FamilySymbol Symbol in Symbols)
            {
                // Only families with exactly one type among the collected symbols are offered; a
                // family with two types is skipped. Of those, only families that do not rotate
                // with their component are added, by upper-cased family name.
                if (Symbols.Where(x => x.FamilyName == Symbol.FamilyName).Count() == 1)
                {
                    if (Symbol.Family.IsRotateWithComponent() == false)
                    {
                        TagNames.Add(Symbol.FamilyName.ToUpper());
                    }
                }
            }

            // Distinct removes a family name that repeats a built-in name before the list is
            // sorted.
            TagNames = TagNames.Distinct().ToList();
            TagNames = TagNames.OrderBy(x => x).ToList();

            // Insert Blank Tag Name
            TagNames.Insert(0, "");
            return TagNames;
        }

        /// <summary>
        /// Shows only the panel of AccessoryGrid whose Tag names the chosen shape and spec, such
        /// as "ROUND HANGERS".
        /// </summary>
        private void ToggleVisibility()
        {
            // For example, shape ROUND and spec HANGERS give "ROUND HANGERS". A panel with no Tag
            // never matches, so it is collapsed.
            string Shown = $"{ShapeBox.SelectedValue} {SpecBox.SelectedValue}";
            foreach (FrameworkElement Panel in AccessoryGrid.Children)
            {
                Panel.Visibility = (string)Panel.Tag == Shown ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Pairs each custom tag definition with the selected service's custom spec at the same
        /// index, for every shape and category, and refreshes the grids showing them.
        /// </summary>
        private void UpdateCustomTags()
        {
            // Rows pair by index up to the shorter of the two lists; 3 definitions and 2 specs
            // give 2 rows. Items.Refresh is needed because a List raises no change notices.
            void Fill(List<CustomTagUIElement> Tags, List<WELVANORTagSpec> Specs, DataGrid Grid)
            {
                Tags.Clear();
                for (int i = 0; i < DB.CustomTagDefinitions.Count && i < Specs.Count; i++)
                {
                    Tags.Add(new CustomTagUIElement(DB.CustomTagDefinitions[i], Specs[i]));
                }
                Grid.Items.Refresh();
            }
            // Gives each of the service's custom lists one spec per definition, so the pairing
            // by index below finds a spec for every definition.
            DB.SyncCustomTagDefinitions(SelectedService);
            Fill(RectDuctworkCustomTags, SelectedService.RectDuctworkCustomTagSpecs, RectDuctworkCustomTagsDataGrid);
            Fill(RectPipeworkCustomTags, SelectedService.RectPipeworkCustomTagSpecs, RectPipeworkCustomTagsDataGrid);
            Fill(RectElectricalCustomTags, SelectedService.RectElectricalCustomTagSpecs, RectElectricalCustomTagsDataGrid);
            Fill(RectHangerCustomTags, SelectedService.RectHangerCustomTagSpecs, RectHangerCustomTagsDataGrid);
            Fill(RoundDuctworkCustomTags, SelectedService.RoundDuctworkCustomTagSpecs, RoundDuctworkCustomTagsDataGrid);
            Fill(RoundPipeworkCustomTags, SelectedService.RoundPipeworkCustomTagSpecs, RoundPipeworkCustomTagsDataGrid);
            Fill(RoundElectricalCustomTags, SelectedService.RoundElectricalCustomTagSpecs, RoundElectricalCustomTagsDataGrid);
            Fill(RoundHangerCustomTags, SelectedService.RoundHangerCustomTagSpecs, RoundHangerCustomTagsDataGrid);
            Fill(OvalDuctworkCustomTags, SelectedService.OvalDuctworkCustomTagSpecs, OvalDuctworkCustomTagsDataGrid);
            Fill(OvalPipeworkCustomTags, SelectedService.OvalPipeworkCustomTagSpecs, OvalPipeworkCustomTagsDataGrid);
            Fill(OvalElectricalCustomTags, SelectedService.OvalElectricalCustomTagSpecs, OvalElectricalCustomTagsDataGrid);
            Fill(OvalHangerCustomTags, SelectedService.OvalHangerCustomTagSpecs, OvalHangerCustomTagsDataGrid);
        }
    #endregion

    #region EVENTS
        /// <summary>
        /// The service box opens its lists only while Opened has a handler; nothing more is done.
        /// </summary>
        private void ServiceBox_Opened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A service picked in the box, or selected by InitServiceSelection, becomes the service
        /// the controls edit.
        /// </summary>
        private void ServiceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item is cast to VMRDBService, and then Bind is called for it.
            SelectedService = (VMRDBService)ServiceBox.SelectedItem;
            Bind();
        }

        /// <summary>
        /// Switches between all services and loaded services, then selects again.
        /// </summary>
        private void ServicesBoxToggle_Click(object sender, RoutedEventArgs e)
        {
            // Repopulating can force ShowAllServices back to true when nothing is loaded.
            // InitServiceSelection then reselects the last service, or the first one.
            DB.ShowAllServices = !DB.ShowAllServices;
            PopulateServiceBox();
            InitServiceSelection();
        }

        /// <summary>
        /// A click on the graphic specs swatch edits the selected service's graphic specs.
        /// </summary>
        private void GraphicSpecsBox_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            new GraphicsWindow(DB, SelectedService);
            // The dialog has closed here; the spec raises no change notice, so the swatch reads
            // its colour again.
            BindingOperations.GetBindingExpression(GraphicSpecsBox, ColorPicker.ColorStringProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Keeps the scrolling of the grids inside AccessoryGrid from reaching the outer viewer.
        /// </summary>
        private void MyScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Marking the event handled stops it bubbling up to the outer scroll viewer.
            e.Handled = true;
        }

        /// <summary>
        /// The handler is detached first so it runs once. The current service ID is stored so the
        /// next opening reselects it. The database is saved before the ribbon reloads its custom
        /// tag buttons, so the buttons can reflect the saved definitions.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Window.Closed -= Window_Closed;
            LastSelectedServiceId = SelectedService.ID;
            DB.Serialize(DB.GetFilePath());
            VMRibbon.LoadCustomTagButtons();
        }
    #endregion
    }
}

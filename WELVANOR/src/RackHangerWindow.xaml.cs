/*
 * Edits the multiservice hanger spec held by the database in a modal dialog. The constructor fills
 * the service picker grouped and sorted, binds the spec's fields to the inputs, selects the stored
 * service and then blocks in ShowDialog. Edits go straight into the spec object through the
 * bindings. Closing the window by any route serialises the whole database to its file. Picking a
 * service writes its ID into the spec and reloads the hanger choices for that service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MELRALOR.UI;
using Window = MELRALOR.UI.Window;
using ComboBox = System.Windows.Controls.ComboBox;


namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for RackHangerWindow.xaml
    /// </summary>
    public partial class RackHangerWindow : UserControl
    {
        private Window Window;
        private WELVANORDatabase DB;
        private WELVANORHangerSpec RackHangerSpec;
        
        /// <summary>
        /// RackHangerSpec is assigned before InitSelection in case the selection raises
        /// ServiceBox_SelectionChanged, which writes to it and reads its Type.
        /// </summary>
        public RackHangerWindow(WELVANORDatabase NewDB)
        {
            InitializeComponent();

            //Get the database instance
            DB = NewDB;

            //Populate the services
            PopulateServiceBox();

            //Get the Hanger Spec
            RackHangerSpec = DB.MultiservieceHangerSpec;

            //Bind the settings
            Bind();

            //Select the correct Service and Hanger
            InitSelection(RackHangerSpec.MultiServiceID);

            //Create the window
            Window = new Window(VMREVIT.ProductName, "MULTISERVICE HANGER SPEC", this, true, true);

            //Add a window closing event handler
            Window.Closing += Window_Closing;

            //Set focus on the OK Button
            OkBtn.Focus();

            //Show the window
            Window.ShowDialog();
        }
        /// <summary>
        /// This runs on every close, whether from OK or from the window itself. The bound values
        /// were already written into the spec as they were typed, so closing by any route keeps the
        /// edits.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //Save the settings to the database
            DB.Serialize(DB.GetFilePath());
        }

        /// <summary>
        /// Searches every group's items for the service whose ID matches the stored one and selects
        /// the first match. If nothing matches, for example when the stored service is no longer
        /// loaded, the first entry is selected instead.
        /// </summary>
        private void InitSelection(int ID)
        {
            foreach (ExpandingListComboItem List in ServiceBox.ListsPanel.Children)
            {
                foreach (VMRDBService DBService in List.Items)
                {
                    if (DBService.ID == ID)
                    {
                        List.Select(DBService);
                        return;
                    }
                }
            }
            ServiceBox.SelectFirst();
        }
        private void Bind()
        {
            //Bind Hanger Type
            var HangerBinding = new Binding();
            // PropertyChanged pushes each keystroke or selection into RackHangerSpec at once
            // rather than on loss of focus. TextBox.Text and ComboBox.SelectedValue bind two-way
            // by default, so the spec's current values also fill the boxes.
            HangerBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            HangerBinding.Source = RackHangerSpec;
            HangerBinding.Path = new PropertyPath("Type");
            HangerBox.SetBinding(ComboBox.SelectedValueProperty, HangerBinding);

            //Bind the max spacing
            var MaxSpacingBinding = new Binding();
            MaxSpacingBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            MaxSpacingBinding.Source = RackHangerSpec;
            MaxSpacingBinding.Path = new PropertyPath("MaxSpacing");
            MaxSpacingBox.SetBinding(TextBox.TextProperty, MaxSpacingBinding);

            //Bind the min spacing
            var MinSpacingBinding = new Binding();
            MinSpacingBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            MinSpacingBinding.Source = RackHangerSpec;
            MinSpacingBinding.Path = new PropertyPath("MinSpacing");
            MinSpacingBox.SetBinding(TextBox.TextProperty, MinSpacingBinding);

            //Bind the joint offset
            var JointOffsetBinding = new Binding();
            JointOffsetBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            JointOffsetBinding.Source = RackHangerSpec;
            JointOffsetBinding.Path = new PropertyPath("JointOffset");
            JointOffsetBox.SetBinding(TextBox.TextProperty, JointOffsetBinding);

            //Bind the rod clearance
            var RodClearanceBinding = new Binding();
            RodClearanceBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            RodClearanceBinding.Source = RackHangerSpec;
            RodClearanceBinding.Path = new PropertyPath("RodClearance");
            RodClearanceBox.SetBinding(TextBox.TextProperty, RodClearanceBinding);

            //Bind the bearing increment
            var BearingIncrementBinding = new Binding();
            BearingIncrementBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BearingIncrementBinding.Source = RackHangerSpec;
            BearingIncrementBinding.Path = new PropertyPath("BearingIncrement");
            BearingIncrementBox.SetBinding(TextBox.TextProperty, BearingIncrementBinding);

            //Bind the rod extension
            var RodExtensionBinding = new Binding();
            RodExtensionBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            RodExtensionBinding.Source = RackHangerSpec;
            RodExtensionBinding.Path = new PropertyPath("RodExtension");
            RodExtensionBox.SetBinding(TextBox.TextProperty, RodExtensionBinding);
        }
        private void PopulateServiceBox()
        {
            // Groups the loaded services by their Group value and orders the groups by that key.
            // Each group becomes one expandable list whose services are ordered by Name.
            var Lists = (from service in DB.GetLoadedServices()
                        group service by service.Group into List
                        select List).ToList().OrderBy(x => x.Key);

            foreach (var List in Lists)
            {
                var Items = new List<VMRDBService>();
                var DBServies = List.ToList();
                foreach (var Service in DBServies)
                {
                    Items.Add(Service);
                }
                Items = Items.OrderBy(x => x.Name).ToList();

                var ComboItem = new ExpandingListComboItem(List.Key);
                foreach (var Item in Items)
                {
                    ComboItem.Items.Add(Item);
                }
                ServiceBox.AddList(ComboItem);
            }
        }

        private void ServiceBox_Opened(object? sender, RoutedEventArgs e)
        {
            return;
        }

        private void ServiceBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picked item is cast to a service and its ID is read directly, so the handler
            // expects a service to be selected.
            var SelectedService = ServiceBox.SelectedItem as VMRDBService;
            RackHangerSpec.MultiServiceID = SelectedService.ID;

            //Refill the contents of the comboboxes
            var HangerTypes = SelectedService.GetHangerList();
            // The first hanger choice is a fixed text entry placed ahead of the service's own
            // hanger list. The stored Type is then reselected from the new list.
            HangerTypes.Insert(0, "USE SERVICE SPECIFIED HANGER");
            this.HangerBox.ItemsSource = HangerTypes;
            this.HangerBox.SelectedItem = RackHangerSpec.Type;
        }

        private void Textbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next control without marking the event handled.
            if (e.Key == Key.Enter)
            {
                var Element = (UIElement)e.OriginalSource;
                Element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Closing raises Window_Closing, which saves the database.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}

/*
 * Lets the user reorder the sort priorities used for numbering parts and choose how the service is
 * sorted, then stores both in the NumberSettings settings. The constructor builds the host window
 * and binds the grid to a PartNumberSortPriority read from the saved SortOrder XML. It also binds
 * the service box to ServiceOption, which reads and writes the setting directly. The up and down
 * buttons reorder the list in place, Restore resets it, and closing serializes the list and saves
 * the settings. PartNumberSortPriority supplies the defaults, the XML round trip and the reversed
 * list that callers consume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for NumberSortSettingsWindow.xaml
    /// </summary>
    /// 
    public partial class NumberSortSettingsWindow : UserControl
    {
        private MELRALOR.UI.Window Window;

        /// <summary>
        /// This passes straight through to the setting, so a combo box change reaches the settings
        /// object at once but is written to disk only by the Save on closing.
        /// </summary>
        public string ServiceOption { get { return Properties.NumberSettings.Default.ServiceOption; } set { Properties.NumberSettings.Default.ServiceOption = value; } }
        public static List<string> SortingOptions = new List<string>() { "ASCENDING", "DESCENDING" };
        /// <summary>
        /// IGNORED is the value GetSortingParameters checks to leave SERVICE out of the sort.
        /// </summary>
        public static List<string> ServiceSortingOptions = new List<string>() { "IGNORED", "ASCENDING", "DESCENDING"};
        /// <summary>
        /// Field initializers run before the constructor body, so this list already exists when the
        /// grid is bound to it.
        /// </summary>
        public PartNumberSortPriority SortPriority = PartNumberSortPriority.Deserialize();
        public NumberSortSettingsWindow()
        {
            InitializeComponent();
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "SORTING PRIORITY", this, true, true);
            SortingParametersDG.ItemsSource = SortPriority.SortingParameters;
            ParameterSortOption.ItemsSource = SortingOptions;
            ServiceOptionBox.ItemsSource = ServiceSortingOptions;
            // The PropertyChanged trigger pushes each selection into ServiceOption as soon as it
            // changes.
            var Binding = new Binding();
            Binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            Binding.Source = this;
            Binding.Path = new PropertyPath("ServiceOption");
            ServiceOptionBox.SetBinding(ComboBox.SelectedValueProperty, Binding);
            Window.Closing += Window_Closing;
            Window.ShowDialog();
        }
        /// <summary>
        /// Saves the order and the service option on every close, including the close from
        /// OkBtn_Click.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Properties.NumberSettings.Default.SortOrder = SortPriority.Serialize();
            Properties.NumberSettings.Default.Save();
        }
        /// <summary>
        /// Rolls back an edit that failed validation. The refresh is queued on the dispatcher, so
        /// it runs after the current edit handling finishes instead of during it.
        /// </summary>
        private void DG_Error(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            var DG = sender as DataGrid;
            DG.CancelEdit();
            DG.CancelEdit();
            DG.Dispatcher.InvokeAsync(new Action(() =>
            {
                DG.Items.Refresh();
            }));
        }
        /// <summary>
        /// Shift moves the selected parameter to the top; otherwise it moves up one place, and an
        /// item at index 0 stays put. ItemsSource is cleared and reassigned because a plain List
        /// sends no change notice. Restoring the selection lets repeated clicks keep moving the
        /// same item. Example: with A,B,C and C selected, a click gives A,C,B and a Shift-click
        /// gives C,A,B.
        /// </summary>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            if ((SortingParametersDG.SelectedItem as PartNumberSortPriority.PartNumberSortingParameter) is PartNumberSortPriority.PartNumberSortingParameter SelectedItem)
            {
                var CurrentParameterIndex = SortPriority.SortingParameters.IndexOf(SelectedItem);
                if (CurrentParameterIndex > 0)
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        SortPriority.SortingParameters.RemoveAt(CurrentParameterIndex);
                        SortPriority.SortingParameters.Insert(0, SelectedItem);
                    }
                    else
                    {
                        SortPriority.SortingParameters.RemoveAt(CurrentParameterIndex);
                        SortPriority.SortingParameters.Insert(CurrentParameterIndex - 1, SelectedItem);
                    }
                    SortingParametersDG.ItemsSource = null;
                    SortingParametersDG.ItemsSource = SortPriority.SortingParameters;
                    SortingParametersDG.SelectedItem = SelectedItem;
                }
            }

        }
        /// <summary>
        /// Mirrors UpButton_Click: Shift sends the item to the end, otherwise it moves down one
        /// place, and the last item is left where it is.
        /// </summary>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            if ((SortingParametersDG.SelectedItem as PartNumberSortPriority.PartNumberSortingParameter) is PartNumberSortPriority.PartNumberSortingParameter SelectedItem)
            {
                var CurrentParameterIndex = SortPriority.SortingParameters.IndexOf(SelectedItem);
                if (CurrentParameterIndex < (SortPriority.SortingParameters.Count - 1))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        SortPriority.SortingParameters.RemoveAt(CurrentParameterIndex);
                        SortPriority.SortingParameters.Add(SelectedItem);
                    }
                    else
                    {
                        SortPriority.SortingParameters.RemoveAt(CurrentParameterIndex);
                        SortPriority.SortingParameters.Insert(CurrentParameterIndex + 1, SelectedItem);
                    }
                    SortingParametersDG.ItemsSource = null;
                    SortingParametersDG.ItemsSource = SortPriority.SortingParameters;
                    SortingParametersDG.SelectedItem = SelectedItem;
                } 
            }
        }
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
        /// <summary>
        /// SetDefaultSortOrder creates a new list, so assigning it shows it without clearing first.
        /// Nothing reaches disk until the window closes.
        /// </summary>
        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            SortPriority.SetDefaultSortOrder();
            ServiceOption = "IGNORED";
            SortingParametersDG.ItemsSource = SortPriority.SortingParameters;
            ServiceOptionBox.SelectedItem = ServiceOption;
        }
    }
    /// <summary>
    /// An ordered list of sort parameters, with the first entry as the highest priority, that
    /// round-trips as XML through the SortOrder setting.
    /// </summary>
    public class PartNumberSortPriority
    {
        public List<PartNumberSortingParameter> SortingParameters { get; set; }
        private PartNumberSortPriority() { }
        public void SetDefaultSortOrder()
        {
            SortingParameters = new List<PartNumberSortingParameter>
            {
                new PartNumberSortingParameter("SPECIFICATION", "DESCENDING"),
                new PartNumberSortingParameter("SERVICE TYPE", "ASCENDING"),
                new PartNumberSortingParameter("SHAPE", "ASCENDING"),
                new PartNumberSortingParameter("WALL TYPE", "DESCENDING"),
                new PartNumberSortingParameter("ITEM TYPE", "DESCENDING"),
                new PartNumberSortingParameter("MATERIAL", "ASCENDING"),
                new PartNumberSortingParameter("GAUGE", "DESCENDING"),
                new PartNumberSortingParameter("LINER", "ASCENDING"),
                new PartNumberSortingParameter("SIZE", "DESCENDING"),
                new PartNumberSortingParameter("LENGTH", "DESCENDING"),
                new PartNumberSortingParameter("ITEM NAME", "ASCENDING"),
                new PartNumberSortingParameter("CONNECTOR TYPE", "ASCENDING"),
            };
        }
        /// <summary>
        /// Works on a copy, so callers cannot reorder the stored list. Unless the option is
        /// IGNORED, SERVICE is inserted first, and then the list is reversed so the highest
        /// priority comes last. Example: the 12 defaults with ASCENDING give 13 entries, with
        /// CONNECTOR TYPE first and SERVICE last.
        /// </summary>
        public List<PartNumberSortingParameter> GetSortingParameters()
        {
           var SortingParameters = this.SortingParameters.ToList();
            if (Properties.NumberSettings.Default.ServiceOption != "IGNORED")
            {
                SortingParameters.Insert(0, new PartNumberSortingParameter("SERVICE", Properties.NumberSettings.Default.ServiceOption));
            }
            SortingParameters.Reverse();
            return SortingParameters;
        }
        /// <summary>
        /// XmlSerializer writes the public SortingParameters property, each item with its Name and
        /// Option.
        /// </summary>
        public string Serialize()
        {
            var Serializer = new System.Xml.Serialization.XmlSerializer(typeof(PartNumberSortPriority));
            using (var TextWriter = new System.IO.StringWriter())
            {
                Serializer.Serialize(TextWriter, this);
                return TextWriter.ToString();
            }
        }
        /// <summary>
        /// Any failure, such as a null, empty or malformed stored string, falls back to a new
        /// instance filled with the default order.
        /// </summary>
        public static PartNumberSortPriority Deserialize()
        {
            try
            {
                string xml = Properties.NumberSettings.Default.SortOrder;
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(PartNumberSortPriority));
                using (var textReader = new System.IO.StringReader(xml))
                {
                    return (PartNumberSortPriority)serializer.Deserialize(textReader);
                }
            }
            catch (Exception)
            {
                var PrioritySort = new PartNumberSortPriority();
                PrioritySort.SetDefaultSortOrder();
                return PrioritySort;
            }
        }
        public class PartNumberSortingParameter
        {
            public string Name { get; set; }
            public string Option { get; set; }
            /// <summary>
            /// XmlSerializer needs this parameterless constructor to create each list item when
            /// reading.
            /// </summary>
            public PartNumberSortingParameter()
            {
            }
            public PartNumberSortingParameter(string NewName, string NewOption)
            {
                Name = NewName;
                Option = NewOption;
            }
        }

    }
}

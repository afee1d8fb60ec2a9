/*
 * Modal settings dialog whose type selector and checkboxes are bound to this control's own
 * properties, and those properties read and write the shared AssemblySettings defaults directly.
 * The constructor builds the window, wires each binding, hooks Closing and then blocks in
 * ShowDialog. The choices are saved to disk when the window closes, and the assembly commands read
 * them from the same AssemblySettings store, most visibly the AssemblyType string they wrap in a
 * PackageType.
 */
using MELRALOR;
using MELRALOR.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace WELVANOR
{
    public partial class AssemblySettingsWindow : UserControl
    {
        MELRALOR.UI.Window Window;

        /// <summary>
        /// Each property passes straight through to Properties.AssemblySettings.Default, so a
        /// binding update changes the live setting at once; there is no backing field and no change
        /// notification.
        /// </summary>
        public string AssemblyType { get { return Properties.AssemblySettings.Default.AssemblyType; } set { Properties.AssemblySettings.Default.AssemblyType = value; } }
        public bool IncludeTaps { get { return Properties.AssemblySettings.Default.IncludeTaps; } set { Properties.AssemblySettings.Default.IncludeTaps = value; } }
        public bool ExcludeEndCouplings { get { return Properties.AssemblySettings.Default.ExcludeEndCouplings; } set { Properties.AssemblySettings.Default.ExcludeEndCouplings = value; } }
        public bool SetSpoolName { get { return Properties.AssemblySettings.Default.SetSpoolName; } set { Properties.AssemblySettings.Default.SetSpoolName = value; } }
        public bool OverrideLineColor { get { return Properties.AssemblySettings.Default.OverrideLineColor; } set { Properties.AssemblySettings.Default.OverrideLineColor = value; } }
        public bool OverrideFillColor { get { return Properties.AssemblySettings.Default.OverrideFillColor; } set { Properties.AssemblySettings.Default.OverrideFillColor = value; } }
        public bool OverrideVisibility { get { return Properties.AssemblySettings.Default.OverrideVisibility; } set { Properties.AssemblySettings.Default.OverrideVisibility = value; } }

        public AssemblySettingsWindow()
        {
            InitializeComponent();
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "ASSEMBLY SETTINGS", this, true, true);

            // The choices come from a static list fixed at two entries, and the selected string is
            // the value the commands later turn into a PackageType.
            AssemblyTypeBox.ItemsSource = AssemblyTypeList;

            // SelectedValue and IsChecked bind two-way by default; this binding pushes every
            // selection change to the setting immediately instead of waiting for focus to leave.
            var AssemblyTypeBinding = new Binding("AssemblyType") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            AssemblyTypeBox.SetBinding(Selector.SelectedValueProperty, AssemblyTypeBinding);

            var SetSpoolNameBinding = new Binding("SetSpoolName") { Source = this };
            WriteSpoolNameBox.SetBinding(CheckBox.IsCheckedProperty, SetSpoolNameBinding);

            var IncludeTapsBinding = new Binding("IncludeTaps") { Source = this };
            IncludeTapsBox.SetBinding(CheckBox.IsCheckedProperty, IncludeTapsBinding);

            var ExcludeEndCouplingsBinding = new Binding("ExcludeEndCouplings") { Source = this };
            ExcludeEndCouplingsBox.SetBinding(CheckBox.IsCheckedProperty, ExcludeEndCouplingsBinding);

            var OverrideLineColorBinding = new Binding("OverrideLineColor") { Source = this };
            OverrideLineColorBox.SetBinding(CheckBox.IsCheckedProperty, OverrideLineColorBinding);

            var OverrideFillColorBinding = new Binding("OverrideFillColor") { Source = this };
            OverrideFillColorBox.SetBinding(CheckBox.IsCheckedProperty, OverrideFillColorBinding);

            var OverrideVisibilityBinding = new Binding("OverrideVisibility") { Source = this };
            OverrideVisibilityBox.SetBinding(CheckBox.IsCheckedProperty, OverrideVisibilityBinding);

            // Saving in Closing persists the choices however the window is closed, not only
            // through OkBtn.
            Window.Closing += Window_Closing;

            OkBtn.Focus();

            // ShowDialog blocks, so the constructor does not return until the dialog has closed
            // and the settings have been saved.
            Window.ShowDialog();
        }
        void Window_Closing(object sender, CancelEventArgs e)
        {
            Properties.AssemblySettings.Default.Save();
        }
        void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }

        readonly static List<string> AssemblyTypeList = new List<string>() { "ASSEMBLY", "SUBASSEMBLY" };
    }
}

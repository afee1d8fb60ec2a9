/*
 * Modal dialog for packaging options. Its controls are bound in code to properties of this window,
 * and those properties read and write PackageSettings.Default directly, so each edit lands in the
 * stored settings as soon as its binding pushes it. The constructor fills the two combo boxes,
 * wires every binding and then blocks in ShowDialog. The Closing handler saves the settings.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MELRALOR.UI;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Window = MELRALOR.UI.Window;

namespace WELVANOR
{
    public partial class PackageSettingsWindow
    {
        private Window Window;
        /// <summary>
        /// Filled when the instance is built and replaced after a parameter is created. Inside this
        /// class the PackageType property hides the class of the same name, so the class is reached
        /// as WELVANOR.PackageType.
        /// </summary>
        private List<string> PackageTypeList = WELVANOR.PackageType.GetVMPackageParameterNames();

        // User settings
        public string PackageType { get => Properties.PackageSettings.Default.PackageType; set => Properties.PackageSettings.Default.PackageType = value; }

        public string CustomData { get => Properties.PackageSettings.Default.CustomData; set => Properties.PackageSettings.Default.CustomData = value; }
        /// <summary>
        /// Each dimension and weight setter ignores values below 0 or above 999999999 and keeps the
        /// stored value; typing -5 leaves the previous length in place.
        /// </summary>
        public double MaxBoxLength { get => Properties.PackageSettings.Default.MaxLength; set { if (value >= 0 & value <= 999999999) Properties.PackageSettings.Default.MaxLength = value; } }
        public double MaxBoxWidth { get => Properties.PackageSettings.Default.MaxWidth; set { if (value >= 0 & value <= 999999999) Properties.PackageSettings.Default.MaxWidth = value; } }
        public double MaxBoxHeight { get => Properties.PackageSettings.Default.MaxHeight; set { if (value >= 0 & value <= 999999999) Properties.PackageSettings.Default.MaxHeight = value; } }
        public double MaxWeight { get => Properties.PackageSettings.Default.MaxWeight; set { if (value >= 0 & value <= 999999999) Properties.PackageSettings.Default.MaxWeight = value; } }
        public bool IncludeTaps { get => Properties.PackageSettings.Default.IncludeTaps; set => Properties.PackageSettings.Default.IncludeTaps = value; }
        public bool ExcludeEndCouplings { get => Properties.PackageSettings.Default.ExcludeEndCouplings; set => Properties.PackageSettings.Default.ExcludeEndCouplings = value; }
        public bool OverrideLineColor { get => Properties.PackageSettings.Default.OverrideLineColor; set => Properties.PackageSettings.Default.OverrideLineColor = value; }
        public bool OverrideFillColor { get => Properties.PackageSettings.Default.OverrideFillColor; set => Properties.PackageSettings.Default.OverrideFillColor = value; }
        public bool OverrideVisibility { get => Properties.PackageSettings.Default.OverrideVisibility; set => Properties.PackageSettings.Default.OverrideVisibility = value; }

        public PackageSettingsWindow()
        {
            InitializeComponent();
            Window = new Window(VMREVIT.ProductName, "PACKAGE SETTINGS", this, true, true);

            {
                PackageTypeBox.ItemsSource = PackageTypeList;
                // The combo box bindings update on every selection change. SelectedValue binds
                // two-way by default, so a pick writes straight into the setting.
                System.Windows.Data.Binding b = new System.Windows.Data.Binding { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged, Source = this, Path = new PropertyPath("PackageType") };
                PackageTypeBox.SetBinding(System.Windows.Controls.ComboBox.SelectedValueProperty, b);
            }

            {
                // Only text-type fabrication custom data is offered, with each name listed once
                // and SPOOL NAME inserted as the first choice.
                List<string> CustomDatas = WELVANORCustomData.GetAllCustomData().Where(x => x.GetDataType() == FabricationCustomDataType.Text).Select(y => y.GetName()).Distinct().ToList();
                CustomDatas.Insert(0, "SPOOL NAME");
                CustomDataBox.ItemsSource = CustomDatas;
                System.Windows.Data.Binding b = new System.Windows.Data.Binding { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged, Source = this, Path = new PropertyPath("CustomData") };
                CustomDataBox.SetBinding(System.Windows.Controls.ComboBox.SelectedValueProperty, b);
            }

            {
                // TextBox.Text binds two-way by default and writes back when the box loses focus.
                // Text that cannot convert to double leaves the setting unchanged.
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("MaxBoxLength") { Source = this };
                MaxLengthBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("MaxBoxWidth") { Source = this };
                MaxWidthBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("MaxBoxHeight") { Source = this };
                MaxHeightBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("MaxWeight") { Source = this };
                MaxWeightBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, b);
            }

            {
                // IsChecked binds two-way by default, so toggling a box writes its flag at once.
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("IncludeTaps") { Source = this };
                IncludeTapsBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("ExcludeEndCouplings") { Source = this };
                ExcludeEndCouplingsBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("OverrideLineColor") { Source = this };
                OverrideLineColorBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("OverrideFillColor") { Source = this };
                OverrideFillColorBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b);
            }

            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding("OverrideVisibility") { Source = this };
                OverrideVisibilityBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, b);
            }

            // Subscribed before ShowDialog, which blocks until the window closes.
            Window.Closing += Window_Closing;
            OkBtn.Focus();
            Window.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Save user settings
            WELVANOR.Properties.PackageSettings.Default.Save();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }

        private void CustomDataBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs before the drop-down handles the click and clears both the stored value and the
            // selection, so dismissing the list without a pick leaves CustomData empty.
            this.CustomData = "";
            CustomDataBox.SelectedIndex = -1;
        }

        private void CreatePackageParameterButton_Click(object sender, RoutedEventArgs e)
        {
            // The constructor shows its dialog modally, so the list below is re-read only after
            // any new parameter was created.
            PackageParameterWindow Wind = new PackageParameterWindow();
            PackageTypeList = WELVANOR.PackageType.GetVMPackageParameterNames();
            // The binding is removed before the items are swapped so that a selection cleared
            // while the list is empty cannot be written into the stored PackageType. Rebinding
            // afterwards restores the selection from the setting.
            System.Windows.Data.BindingOperations.ClearBinding(PackageTypeBox, System.Windows.Controls.Primitives.Selector.SelectedValueProperty);
            PackageTypeBox.ItemsSource = null;
            PackageTypeBox.ItemsSource = PackageTypeList;
            {
                System.Windows.Data.Binding b = new System.Windows.Data.Binding { UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged, Source = this, Path = new PropertyPath("PackageType") };
                PackageTypeBox.SetBinding(System.Windows.Controls.ComboBox.SelectedValueProperty, b);
            }

        }
    }
}

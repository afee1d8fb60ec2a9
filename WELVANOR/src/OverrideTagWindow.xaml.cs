/*
 * Shows a modal dialog that edits tag placement overrides through WPF bindings. The values go into
 * static spec objects that persist between openings. The constructor picks the part layout or the
 * hanger layout, binds the controls to the matching spec, and then blocks in ShowDialog until OK
 * closes the window. Values are written straight into the spec, so there is no cancel path that
 * restores the old values.
 */
using MELRALOR;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using UI = MELRALOR.UI;

namespace WELVANOR
{
    public partial class OverrideTagWindow : UserControl
    {
        /// <summary>
        /// These specs are static, so edits stay in place for later dialogs and for any code that
        /// reads them.
        /// </summary>
        public static WELVANORTagSpec OverrideTagSpec = new WELVANORTagSpec("", "", "CENTER", 0, "CENTER", 0, "FALSE");
        public static WELVANORTagSpec OverrideHangerTagSpec = new WELVANORTagSpec("", "", "CENTER", 0, "CENTER", 0, "FALSE");

        public static List<string> LengthLocationList = new List<string>() { "CENTER", "C1", "C2" };
        /// <summary>
        /// The list values must match the spec's location strings exactly, or the bound ComboBox
        /// shows no selection.
        /// </summary>
        public static List<string> WidthLocationList = new List<string>() { "CENTER", "ABOVE", "BELOW", "CENTER/ABOVE", "CENTER/BELOW", "TOP/ABOVE", "BOTTOM/BELOW" };
        /// <summary>
        /// Hanger mode reuses LengthLocation for these choices, so the hanger spec's default
        /// "CENTER" must stay in this list.
        /// </summary>
        public static List<string> HangerTagLocationList = new List<string>() { "SUPPORT A", "CENTER", "SUPPORT B" };

        public UI.Window Window;

        /// <summary>
        /// Hangers selects which spec and layout are used; the constructor returns only after the
        /// dialog closes.
        /// </summary>
        public OverrideTagWindow(bool Hangers)
        {
            InitializeComponent();

            Window = new UI.Window(VMREVIT.ProductName, "OVERRIDE TAG LOCATION", this, true, true);

            if (!Hangers)
            {
                InitOverridePartTag();
            }
            else
            {
                InitOverrideHangerTag();
            }

            // Focus starts on OK so a text box is not left in edit mode when the dialog opens.
            OkButton.Focus();
            Window.ShowDialog();
        }

        public void InitOverridePartTag()
        {
            LengthLocationBox.ItemsSource = LengthLocationList;
            LengthLocationBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("LengthLocation") { Source = OverrideTagSpec });
            WidthLocationBox.ItemsSource = WidthLocationList;
            WidthLocationBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("WidthLocation") { Source = OverrideTagSpec });
            LengthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("LengthOffset") { Source = OverrideTagSpec });
            WidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = OverrideTagSpec });
        }

        public void InitOverrideHangerTag()
        {
            LengthLocationLabel.Text = "LOCATION";
            // With the width panel hidden, the length panel spans all three columns to fill the
            // freed space.
            Grid.SetColumnSpan(LengthLocationPanel, 3);
            WidthLocationPanel.Visibility = Visibility.Collapsed;
            LengthLocationBox.ItemsSource = HangerTagLocationList;
            // The WidthLocation of the hanger spec is never bound, but both offsets still are.
            LengthLocationBox.SetBinding(ComboBox.SelectedItemProperty, new Binding("LengthLocation") { Source = OverrideHangerTagSpec });
            LengthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("LengthOffset") { Source = OverrideHangerTagSpec });
            WidthOffsetBox.SetBinding(TextBox.TextProperty, new Binding("WidthOffset") { Source = OverrideHangerTagSpec });
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing is the only exit; the values are already in the spec through the bindings.
            Window.Close();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Moving focus away after a pick takes focus off any text box still being edited.
            OkButton.Focus();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // ENTER or TAB key ends the editing of the textbox
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                // Handling the key stops Tab's normal navigation. Moving focus to OK makes the
                // TextBox lose focus, and that loss is what pushes its Text into the spec under
                // the default LostFocus update trigger.
                e.Handled = true;
                OkButton.Focus();
            }
        }
    }
}

/*
 * Builds a drop-down from a toggle button, a popup and a list box. Checking the toggle raises
 * Opening and then opens the popup. Picking an item copies its text onto the toggle, unchecks it
 * and forwards the list's SelectionChanged. The popup closes on a mouse wheel or when the control
 * is hidden. The toggle's content doubles as the displayed selection text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for ComboBox.xaml
    /// </summary>
    public partial class ComboBox : UserControl
    {
        #region Properties
        public ItemCollection Items
        {
            get { return ListBox.Items; }
        }

        public string SelectedText
        {
            get { return ToggleButton.Content.ToString(); }
            set { ToggleButton.Content = value; }
        }
        
        public new object SelectedItem
        {
            get { return ListBox.SelectedItem; }
            set { ListBox.SelectedItem = value; }
        }
        #endregion

        #region Constructor
        public ComboBox()
        {
            InitializeComponent();
        }

        public void ClearItems()
        {
            // The handler is detached first, so clearing, which can drop the selection, neither
            // resets the caption nor raises SelectionChanged to subscribers.
            ListBox.SelectionChanged -= ListBox_SelectionChanged;
            Items.Clear();
            ListBox.SelectionChanged += ListBox_SelectionChanged;
        }

        public void ClearSelectedItem()
        {
            ListBox.SelectionChanged -= ListBox_SelectionChanged;
            SelectedItem = null;
            ListBox.SelectionChanged += ListBox_SelectionChanged;
        }


        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // Leaves the toggle checked when the pointer is over it, so that click unchecks it
            // itself. Unchecking here first would let the same click check the toggle again and
            // reopen the popup.
            if(ToggleButton != Mouse.DirectlyOver)
            ToggleButton.IsChecked = false;
        }

        public event EventHandler<RoutedEventArgs> Opening;
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Opening is raised before the popup opens, so subscribers can fill Items before the
            // list is shown.
            if(Opening != null)
            Opening(this, e);

            Popup.IsOpen = true;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection blanks the caption but does not change the toggle's checked
            // state.
            if(ListBox.SelectedItem == null)
            {
                ToggleButton.Content = "";
            }
            else
            {
                ToggleButton.Content = ListBox.SelectedItem.ToString();
                ToggleButton.IsChecked = false;
            }

            if(SelectionChanged != null)
            SelectionChanged(this, e);
            
        }
        #endregion

        private void This_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Popup.IsOpen)
            {
                Popup.IsOpen = false;
            }
        }

        private void this_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var Value = e.NewValue;
            if (Value is bool)
            {
                if((bool)Value == false)
                {
                    if (Popup.IsOpen)
                    {
                        Popup.IsOpen = false;
                    }
                }
            }
        }
    }
}

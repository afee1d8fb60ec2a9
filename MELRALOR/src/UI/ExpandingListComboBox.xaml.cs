/*
 * Builds a drop-down whose popup stacks ExpandingListComboItem groups added through AddList.
 * Opening one group collapses every other group. A pick in any group closes the drop-down, puts
 * the item's text on the toggle, stores the item in SelectedItem and forwards SelectionChanged
 * with this control as sender. The popup opens only when Opened has a subscriber.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for ExpandingListComboBox.xaml
    /// </summary>
    public partial class ExpandingListComboBox : UserControl
    {
        #region Properties
        public object SelectedItem { get; private set; }

        public string SelectedText
        {
            get { return ToggleButton.Content.ToString(); }
            set { ToggleButton.Content = value; }
        }
        #endregion

        #region Constructor
        public ExpandingListComboBox()
        {
            InitializeComponent();
        }


        #endregion

        #region Methods

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (ToggleButton != Mouse.DirectlyOver)
                ToggleButton.IsChecked = false;
        }

        public event EventHandler<RoutedEventArgs> Opened;
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // With no Opened subscriber, checking the toggle leaves it checked but never shows the
            // popup.
            if (Opened != null)
            {
                Popup.IsOpen = true;
                Opened(this, e);
            }
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
            // Collapsing every group here means the next opening starts with all lists closed.
            foreach(ExpandingListComboItem Item in ListsPanel.Children)
            {
                Item.ToggleButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Subscribing to the group's Opened event is what lets the group expand at all, since the
        /// item shows its list only when Opened has a handler.
        /// </summary>
        public void AddList(ExpandingListComboItem ExpandingList)
        {
            ExpandingList.SelectionChanged += ExpandingList_SelectionChanged;
            ExpandingList.Opened += ExpandingList_Opened;
            ExpandingList.Padding = new Thickness(0, 0, 0, 4);
            ListsPanel.Children.Add(ExpandingList);
        }

        public void SelectFirst()
        {
            // Needs at least one group. Selecting index 0 of the first group goes through that
            // group's SelectionChanged into ExpandingList_SelectionChanged.
            ExpandingListComboItem ExpListComboItem = ListsPanel.Children[0] as ExpandingListComboItem;
            ExpListComboItem.SelectFirst();
        }

        public void Clear()
        {
            ListsPanel.Children.Clear();
        }

        private void ExpandingList_Opened(object sender, RoutedEventArgs e)
        {
            foreach (ExpandingListComboItem Item in ListsPanel.Children)
            {
                // The item passes its own toggle button as sender. Comparing against each
                // Item.ToggleButton therefore leaves only the group just opened expanded.
                if (sender != Item.ToggleButton)
                {
                    Item.ToggleButton.IsChecked = false;
                }
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        private void ExpandingList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ToggleButton.IsChecked = false;
            // The item forwards its ListBox as sender. A null selection stores an empty string in
            // SelectedItem rather than null.
            var ListBox = (ListBox)sender;
            if(ListBox.SelectedItem == null)
            {
                ToggleButton.Content = "";
                SelectedItem = "";
            }
            else
            {
                ToggleButton.Content = ((ListBox)sender).SelectedItem.ToString();
                SelectedItem = ((ListBox)sender).SelectedItem;
            }
            
            if (SelectionChanged != null)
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
                if ((bool)Value == false)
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

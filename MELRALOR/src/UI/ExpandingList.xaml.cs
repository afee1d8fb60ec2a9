/*
 * Shows a titled list that a toggle button expands or collapses, with a check box acting as
 * select-all. Checking the box selects every item and unchecking it clears the selection. Every
 * selection change sets the box to match whether all items are selected. Mouse wheel input over
 * the list is passed to the list's parent instead.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for ExpandingList.xaml
    /// </summary>
    public partial class ExpandingList : UserControl
    {
        #region Properties
        public ItemCollection Items { 
            get { return ListBox.Items; }
        }
        public string Title { get; set; }
        #endregion

        #region Constructor
        public ExpandingList(string NewTitle)
        {
            InitializeComponent();
            DataContext = this;

            this.Title = NewTitle;

            CheckBox.Checked += this.CheckBox_Checked;
            CheckBox.Unchecked += this.CheckBox_Unchecked;
        }


        #endregion

        #region Methods
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ListBox.Visibility = Visibility.Visible;
        }
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ListBox.Visibility = Visibility.Collapsed;
        }
        public void Open()
        {
            ToggleButton.IsChecked = true;
        }
        public void Close()
        {
            ToggleButton.IsChecked = false;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handlers are detached while syncing the box; otherwise unchecking it here would
            // clear the selection the user just made. For example, with 3 items and 2 selected,
            // the box ends unchecked and both items stay selected.
            CheckBox.Checked -= this.CheckBox_Checked;
            CheckBox.Unchecked -= this.CheckBox_Unchecked;

            // An empty list counts as fully selected, since 0 equals 0.
            if (ListBox.SelectedItems.Count == ListBox.Items.Count)
            {
                CheckBox.IsChecked = true;
            }
            else
            {
                CheckBox.IsChecked = false;
            }

            CheckBox.Checked += this.CheckBox_Checked;
            CheckBox.Unchecked += this.CheckBox_Unchecked;
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {   
            // Marks the wheel event handled so the list box does not consume it. It is then
            // re-raised as MouseWheel on the list's parent, so the surrounding layout receives the
            // scroll instead.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var Parent = ((ListBox)sender).Parent as UIElement;
            Parent.RaiseEvent(eventArg);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ListBox.SelectAll();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ListBox.SelectedItems.Clear();
        }
        #endregion

    }
}

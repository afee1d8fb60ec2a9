/*
 * Shows one collapsible titled group for ExpandingListComboBox. Its toggle shows the list only
 * when Opened has a subscriber and passes the toggle as sender. A pick is forwarded with the
 * ListBox as sender, after which the selection is cleared. Because of that, the same item can be
 * picked again and still raise SelectionChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for ExpandingListComboItem.xaml
    /// </summary>
    public partial class ExpandingListComboItem : UserControl
    {
        #region Properties
        public ItemCollection Items
        {
            get { return ListBox.Items; }
        }
        public string Title { get; set; }
        #endregion

        #region Constructor
        public ExpandingListComboItem(string NewTitle)
        {
            InitializeComponent();
            DataContext = this;

            this.Title = NewTitle;
        }

        public event EventHandler<RoutedEventArgs> Opened;
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (Opened != null)
            {
                ListBox.Visibility = Visibility.Visible;
                Opened(sender, e);
            }
            
        }
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ListBox.Visibility = Visibility.Collapsed;
        }


        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        public void SelectFirst()
        {
            ListBox.SelectedIndex = 0;
        }
        public void Select(object Obj)
        {
            ListBox.SelectedItem = Obj;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no SelectionChanged subscriber, the selection is kept and the toggle is not
            // unchecked.
            if (SelectionChanged != null)
            {
                ToggleButton.IsChecked = false;
                SelectionChanged(sender, e);
                // UnselectAll runs with the handler detached, so clearing does not re-enter this
                // method and report a null selection.
                ListBox.SelectionChanged -= ListBox_SelectionChanged;
                ListBox.UnselectAll();
                ListBox.SelectionChanged += ListBox_SelectionChanged;
            }
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Swallows the wheel event on the list and re-raises it as MouseWheel on the list's
            // parent, so scrolling reaches the enclosing layout.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var Parent = ((ListBox)sender).Parent as UIElement;
            Parent.RaiseEvent(eventArg);
        }
        #endregion

    }
}

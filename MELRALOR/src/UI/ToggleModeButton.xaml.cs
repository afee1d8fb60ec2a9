using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for ToggleModeButton.xaml
    /// </summary>
    public partial class ToggleModeButton : UserControl
    {

        /// <summary>
        ///These are the state prompts
        /// </summary>
        public enum Mode { SELECT, REMOVE,EDIT,
            Item = SELECT, Off = SELECT, INCLUDE = SELECT, Selected = SELECT, SELECTION = SELECT, Select = SELECT,
            EXCLUDE = REMOVE, Deselected = REMOVE, DESELECTION = REMOVE, Deselect = REMOVE,
            INTERSECT = EDIT, MODIFICATION = EDIT, Edit = EDIT }
        /// <summary>
        /// Starts as SELECT, the first enum value, matching the image and tooltip set in the XAML.
        /// </summary>
        private Mode _CurrentMode;


        /// <summary>
        /// Raised when the state of the toggle changes
        /// </summary>
        public event EventHandler StateChanged;
        /// <summary>
        /// Internal function for sending StateChanged event when the button is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StateChangedEvent(object sender, EventArgs e) {
            // The null check skips raising when no handler is attached.
            if (StateChanged != null) {
                StateChanged(sender, e);
            }
        }


        /// <summary>
        /// Public Property to access and change the state of the Button.
        /// Gives image a source based off of the state and updates the appropiate displays.
        /// </summary>
        public Mode CurrentMode
        {
            get { return _CurrentMode; }
            // Setting the mode from code swaps the icon and tooltip but does not raise
            // StateChanged; only a click does.
            set
            {
                _CurrentMode = value;
                if (_CurrentMode == Mode.SELECT)
                {
                    this.Image.Source = new BitmapImage(new Uri("/MELRALOR;component/RESOURCES/SELECTICON.png",UriKind.Relative));
                    this.Button.ToolTip = "SELECT MODE";
                }
                if (_CurrentMode == Mode.REMOVE)
                {
                    this.Image.Source = new BitmapImage(new Uri("/MELRALOR;component/RESOURCES/REMOVEICON.png", UriKind.Relative));
                    this.Button.ToolTip = "REMOVE MODE";
                }
                if (_CurrentMode == Mode.EDIT)
                {
                    this.Image.Source = new BitmapImage(new Uri("/MELRALOR;component/RESOURCES/EDITICON.png", UriKind.Relative));
                    this.Button.ToolTip = "EDIT MODE";
                }
            }
        }

        /// <summary>
        /// Default initialization
        /// Sets the mode to select.
        /// </summary>
        public ToggleModeButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to false, so the cycle is only SELECT and REMOVE unless a caller opts in.
        /// </summary>
        public static readonly DependencyProperty HasEditModeProperty = DependencyProperty.Register("HasEditMode", typeof(bool), typeof(ToggleModeButton), new PropertyMetadata(false));
        public bool HasEditMode
        {
            get { return (bool)GetValue(HasEditModeProperty); }
            set { SetValue(HasEditModeProperty, value); }
        }


        /// <summary>
        /// Button has 3 states of select, remove, and edit
        /// Clicking the button changes the state from one to another 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Order is SELECT, REMOVE, then EDIT when HasEditMode is set, back to SELECT. Turning
            // HasEditMode off while in EDIT still returns to SELECT on the next click.
            if (CurrentMode == Mode.SELECT)
            {
                CurrentMode = Mode.REMOVE;
            }
            else if (CurrentMode == Mode.REMOVE)
            {
                if (HasEditMode)
                {
                    CurrentMode = Mode.EDIT;
                }
                else
                {
                    CurrentMode = Mode.SELECT;
                }
            }
            else if (CurrentMode == Mode.EDIT) {

                CurrentMode = Mode.SELECT;
            }
            // Raised after every click, even if the mode did not change value.
            StateChangedEvent(this, new EventArgs());
        }
    }
}

/*
 * Flips between locked and unlocked on each click, swaps the image between the locked and unlocked
 * icons, and then raises StateChanged with the control as sender. Locked starts true, but the
 * constructor never assigns Locked. As a result, this code sets no icon until Locked is first set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for LockButton.xaml
    /// </summary>
    public partial class LockButton : UserControl
    {
        private bool _Locked = true;

        #region PublicEvents
        public event EventHandler StateChanged;
        private void StateChangedEvent(object sender, EventArgs e)
        {
            if(StateChanged != null)
            StateChanged(sender, e);
        }
        #endregion

        #region Constructor
        public LockButton()
        {
            InitializeComponent();
        }
        #endregion


        #region PublicProperties
        public bool Locked
        {
            get
            {
                return _Locked;
            }
            set
            {
                // Setting Locked from code swaps the icon but does not raise StateChanged; only a
                // click raises it.
                _Locked = value;
                if (!value)
                {
                    Image.Source = new BitmapImage(
                        new Uri("/MELRALOR;component/RESOURCES/UNLOCKEDICON.png", UriKind.Relative));
                }
                else
                {
                    Image.Source = new BitmapImage(
                        new Uri("/MELRALOR;component/RESOURCES/LOCKEDICON.png", UriKind.Relative));
                }
            }
        }
        #endregion

        #region EventHandlers
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Locked)
            {
                Locked = false;
            }
            else
            {
                Locked = true;
            }

            // StateChanged is raised after the new state and icon are applied, so handlers read
            // the updated Locked value.
            StateChangedEvent(this, new EventArgs());
        }
        #endregion

    }
}

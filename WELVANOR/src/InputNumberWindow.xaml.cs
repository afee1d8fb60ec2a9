/*
 * Modal dialog that asks for one decimal number and remembers the last accepted value for the next
 * time it opens. The constructor blocks in ShowDialog, so callers read GetNumber only after the
 * window has closed.
 */
using System.Text.RegularExpressions;
using MELRALOR.UI;
using System.Windows.Input;

namespace WELVANOR
{
    public partial class InputNumberWindow
    {
        public Window Window;
        /// <summary>
        /// Static, so the value is shared across instances; 0 means nothing is remembered yet, and
        /// the constructor's default is used instead.
        /// </summary>
        public static double LastUnit = 0;

        // For input formatting
        private static readonly Regex _regex = new Regex("[^0-9.]+");

        public InputNumberWindow(string Title, string Label, double DefaultNumber = 0)
        {
            InitializeComponent();

            // INIT WINDOW OBJECT
            Window = new Window(VMREVIT.ProductName, Title, this, true, true);

            UnitBoxLabel.Text = Label;

            // utilize LastUnit for last entered unit
            if (LastUnit == 0) LastUnit = DefaultNumber;
            UnitBox.Text = LastUnit.ToString();
            UnitBox.SelectAll();
            UnitBox.Focus();

            Window.ShowDialog();
        }

        public double GetNumber()
        {
            // Unparsable text such as "1.2.3", or an empty box, yields 0.
            if (double.TryParse(UnitBox.Text, out double result))
            {
                return result;
            }
            return 0;
        }

        static bool IsTextAllowed(string text) { return !_regex.IsMatch(text); }

        /// <summary>
        /// Rejects typed text containing any character other than a digit or a period, so a minus
        /// sign cannot be typed.
        /// </summary>
        private void UnitBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsTextAllowed(e.Text))
                e.Handled = true;
        }

        private void OkBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            LastUnit = GetNumber();

            Window.Close();
        }

        private void UnitBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textbox = sender as System.Windows.Controls.TextBox;

            // Enter and Tab move focus to the next control, and their default handling is
            // suppressed.
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                textbox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));
                e.Handled = true;
            }
        }
    }
}

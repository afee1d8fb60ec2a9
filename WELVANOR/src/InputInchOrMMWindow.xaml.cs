/*
 * Asks the user for one length in inches or millimetres and returns it in feet. The constructor
 * fills the box from the static LastUnit and blocks in ShowDialog, so callers read GetUnit after
 * it returns. Pressing OK writes the entry back to LastUnit.
 */
using MELRALOR.UI;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Window = MELRALOR.UI.Window;

namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for InputInchOrMMWindow.xaml
    /// </summary>
    public partial class InputInchOrMMWindow : UserControl
    {
        public Window Window;
        /// <summary>
        /// Matches any character other than a digit or '.', so typed text that contains one is
        /// rejected.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.]+");
        public static double LastUnit = RevitMethods.FeetToInchOrMM(1); // sets default value, last value selected is remembered

        public InputInchOrMMWindow(string Title, string Label)
        {
            InitializeComponent();
            Window = new Window(VMREVIT.ProductName, Title, this, true, true);
            UnitBoxLabel.Text = Label;
            UnitBox.Text = LastUnit.ToString();
            UnitBox.SelectAll();
            UnitBox.Focus();

            Window.ShowDialog();
        }

        public double GetUnit()
        {
            // Text that still fails to parse, such as "1.2.3" or an empty box, yields 0.
            if (double.TryParse(UnitBox.Text, out var Result))
            {
                return RevitMethods.InchOrMMToFeet(Result);
            }
            return 0;
        }

        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        private void UnitBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsTextAllowed(e.Text))
            {
                e.Handled = true;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The value is converted back to the display unit and rounded to three decimals before
            // it is remembered.
            LastUnit = Math.Round(RevitMethods.FeetToInchOrMM(GetUnit()), 3);
            Window.Close();
        }

        private void UnitBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var Sender = sender as TextBox;
            // Enter and Escape only move focus down; neither of them closes the dialog.
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                Sender.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                e.Handled = true;
            }
        }
    }
}

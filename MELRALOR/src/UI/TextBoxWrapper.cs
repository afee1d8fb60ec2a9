/*
 * A text box that selects all its text when it gains keyboard focus, and hands focus to the next
 * control when Return or Escape is pressed.
 */
using System;
using System.Windows.Controls;

namespace MELRALOR.UI
{
    public class TextBoxWrapper : System.Windows.Controls.TextBox
    {
        public TextBoxWrapper()
        {
            this.GotKeyboardFocus += TextBox_GotKeyboardFocus;
            this.PreviewKeyDown += TextBoxWrapper_PreviewKeyDown;
    }

        private void TextBoxWrapper_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Escape) {
                System.Windows.Input.Keyboard.ClearFocus();
                TextBox T = (TextBox)sender;
                T.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }

        }
        private void TextBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            TextBoxWrapper TB = sender as TextBoxWrapper;
            // SelectAll is queued on the dispatcher, so it runs after the current focus handling
            // has finished rather than inside it.
            TB.Dispatcher.BeginInvoke(new System.Action(() => TB.SelectAll()));
        }
    }
}

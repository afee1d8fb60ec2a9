/*
 * Shows a labelled text box as a modal dialog inside the custom Window. The constructor blocks in
 * ShowDialog, so construction returns only after the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELRALOR.UI;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for TextInputWindow.xaml
    /// </summary>
    public partial class TextInputWindow : UserControl
    {
        public Window Window;
        public TextInputWindow(string Icon,string Title,string Label,bool ParentProcess=true)
        {
            InitializeComponent();
            Window = new Window(Icon, Title, this,ParentProcess);
            this.TextInputBoxLabel.Text = Label;
            // Focus is requested before ShowDialog, because ShowDialog does not return until the
            // window is closed.
            this.TextInputBox.Focus();
            Window.ShowDialog();

        }
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }

        private void TextInputBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape) {
                // Marking the preview key handled also keeps the hosting Window's KeyDown handler
                // from seeing it, so Escape here moves focus to OK instead of closing the dialog.
                e.Handled = true;
                this.OkBtn.Focus();
            }
        }
    }
}

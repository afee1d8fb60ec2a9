/*
 * Builds a two-choice prompt and shows it modally from its own constructor, so the constructor
 * returns only after a button has closed the hosting window. Result should therefore be read once
 * construction has finished.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELRALOR.UI
{
    public partial class ChoiceWindow : UserControl
    {
        Window Window;
        public ChoiceWindow(string Icon, string Title, string Text, string Choice1, string Choice2, 
            bool ParentProcess = true)
        {
            InitializeComponent();
            TextBlock.Text = Text;
            Window = new Window(Icon, Title, this, ParentProcess, true);
            Choice1Button.Content = Choice1;
            Choice2Button.Content = Choice2;
            Window.ShowDialog();
        }

        public bool Result { 
            get { return (bool)Window.DialogResult; }
        }

        private void Choice1Button_Click(object sender, RoutedEventArgs e)
        {
            // Only the first choice sets DialogResult to true before closing; the second choice
            // closes without setting it.
            Window.DialogResult = true;
            Window.Close();
        }

        private void Choice2Button_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace MELRALOR.UI
{
    public partial class MessageBox : UserControl
    {
        Window Window;
        /// <summary>
        /// Shows the message modally; the constructor returns once the window closes.
        /// </summary>
        public MessageBox(string Icon, string Title, string Text, bool isUtilityWindow = true)
        {
            InitializeComponent();
            TextBlock.Text = Text;
            Window = new Window(Icon, Title, this, isUtilityWindow, true);
            Window.ShowDialog();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}

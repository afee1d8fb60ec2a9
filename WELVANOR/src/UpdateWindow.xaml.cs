/*
 * Asks whether to install an available update. The constructor blocks in ShowDialog, and
 * afterwards the caller reads UpdateAccepted, which is true only when the update button closed the
 * window. The change-log button opens a web page and leaves the dialog open.
 */
using MELRALOR.NETWORK;
using MELRALOR.UI;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Window = MELRALOR.UI.Window;

namespace WELVANOR
{
    public partial class UpdateWindow : UserControl
    {
        public Window Window;
        public bool UpdateAccepted = false;

        public UpdateWindow()
        {
            InitializeComponent();
            Window = new Window(VMREVIT.ProductName, VMREVIT.ProductName, this, true, true);
            Window.ShowDialog();
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateAccepted = true;
            Window.Close();
        }

        private void ViewLogButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://downloads.example/WELVANOR%20CHANGE%20LOG.TXT") { UseShellExecute = true });
            Thread.Sleep(400);
        }
    }
}

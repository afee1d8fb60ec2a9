/*
 * Modal create-anyway prompt like the assembly one, but its title uses the PackageSettings package
 * type rather than the assembly type; the caller reads Create after the constructor returns.
 */
using MELRALOR;
using MELRALOR.UI;
using System.Windows;
using System.Windows.Controls;

namespace WELVANOR
{
    public partial class PackageWarningWindow : UserControl
    {
        public MELRALOR.UI.Window Window;
        /// <summary>
        /// False unless CreateBtn was clicked, so any other way of closing means cancel.
        /// </summary>
        public bool Create;

        public PackageWarningWindow(PackageData PackageData)
        {
            InitializeComponent();
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, Properties.PackageSettings.Default.PackageType + " SPEC EXCEEDED", this, true, true);

            CreateBtn.Focus();

            Window.ShowDialog();
        }

        private void CreateBtn_Click(object sender, RoutedEventArgs e)
        {
            Create = true;
            Window.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}

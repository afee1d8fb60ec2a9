/*
 * Modal dialog that asks for a name and passes it to PackageType.CreateCustomVMPackageParameter.
 * The constructor shows the dialog itself, so creating an instance blocks until the window closes.
 */
using MELRALOR.UI;
using System.Windows;
using System.Windows.Input;
using Window = MELRALOR.UI.Window;

namespace WELVANOR
{
    public partial class PackageParameterWindow
    {
        public Window Window;

        public PackageParameterWindow()
        {
            InitializeComponent();
            Window = new Window(VMREVIT.ProductName, "CREATE PACKAGE PARAMETER", this, true, true);
            ParameterNameBox.Focus();
            Window.ShowDialog();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
            // Validation and the INVALID NAME message happen inside this call, after the dialog
            // has closed.
            PackageType.CreateCustomVMPackageParameter(ParameterNameBox.Text);
        }

        private void ParameterNameBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return or Tab moves focus to the OK button instead of reaching the text box.
            if (e.Key == Key.Return | e.Key == Key.Tab)
            {
                e.Handled = true;
                OkButton.Focus();
            }
        }
    }
}

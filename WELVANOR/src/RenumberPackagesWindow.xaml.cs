/*
 * Hosts the package renumbering prompt in a modal window built by its own constructor. The window
 * title joins the prefix with the package type name, and the number box is prefilled from
 * PackageMethods.NextPackage. Because ShowDialog blocks, callers read the fields after the
 * constructor returns. The edit-settings button reloads the package type from saved settings and
 * retitles the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using MELRALOR.UI;


namespace WELVANOR
{
	/// <summary>
	/// Interaction logic for RenumberPackagesWindow.xaml
	/// </summary>
	public partial class RenumberPackagesWindow : UserControl
	{
        public MELRALOR.UI.Window Window;
        public PackageType PackageType;
        public string TitlePrefix = "";

        public RenumberPackagesWindow(PackageType NewPackageType, string NewTitlePrefix)
		{
			this.InitializeComponent();

            TitlePrefix = NewTitlePrefix;
            PackageType = NewPackageType;

            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, TitlePrefix + " " + PackageType.Name, this, true, true);

            StartingNumberBox.Text = PackageMethods.NextPackage;
            StartingNumberBox.Focus();
        
            // Blocks until the window closes, so the constructor returns only after the user is
            // done.
            Window.ShowDialog();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }

        private void StartingNumberBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                // Enter and Escape are swallowed and only move focus to OK; the window closes
                // through OK alone.
                e.Handled = true;
                OkBtn.Focus();
            }
        }

        private void EditSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            PackageSettingsWindow NewWindow = new PackageSettingsWindow();

            // Rebuilt from the saved setting so the title matches whatever the settings window
            // stored.
            PackageType = new PackageType(Properties.PackageSettings.Default.PackageType);
            Window.ChangeTitle(TitlePrefix + " " + PackageType.Name);
        }
    }
}

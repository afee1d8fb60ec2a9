/*
 * Shows a modal about window with the product version and license state, and links for licensing,
 * activation and contact. AboutBox builds and shows its own window from its constructor, so
 * creating it is enough to display it. Each button handler closes that window first and then runs
 * its own action. AboutCommand only creates the box, so any failure while building or showing it
 * is reported through VMREVIT.HandleError.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace WELVANOR
{

    public partial class AboutBox : UserControl
    {
        /// <summary>
        /// Set in the constructor before ShowDialog, so every click handler can close it.
        /// </summary>
        readonly System.Windows.Window Window;

        public AboutBox()
        {
            InitializeComponent();

            // version
            VersionText.Text = VMREVIT.Year + " " + VMREVIT.Version.ToString();

            // license
            LicenseStatusText.Text = LicenseManager.GetLicenseType();
            EndDateText.Text = LicenseManager.EndDate;

            // The spacer and end-date column keep their XAML widths unless an end date exists.
            // Then the spacer gets 4 px and the date column takes the remaining star space.
            if (EndDateText.Text != "")
            {
                // show end date spacer
                LicenseEndDateSpacer.Width = new(4, GridUnitType.Pixel);
                LicenseEndDateColumn.Width = new(1, GridUnitType.Star);
            }

            // This only sets the label. The click handler checks IsActive again when the button is
            // pressed.
            if (LicenseManager.IsActive())
            {
                PurchaseOrRemoveBtn.Content = "REMOVE LICENSE";
            }
            else
            {
                PurchaseOrRemoveBtn.Content = "PURCHASE LICENSE";
            }
            

            // open window
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, VMREVIT.ProductName, this, true, true);
            // ShowDialog blocks until the window closes, so the constructor, and `new AboutBox()`
            // in AboutCommand, don't return until then.
            Window.ShowDialog();
        }

        private void PurchaseOrRemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            // The about window is closed before the confirmation dialog or browser opens.
            Window.Close();

            if (LicenseManager.IsActive())
            {
                // remove license
                MELRALOR.UI.ChoiceWindow choice = new(
                    VMREVIT.ProductName,
                    VMREVIT.ProductName,
                    "THIS WILL REMOVE ALL VM LICENSES FROM THIS DEVICE." + System.Environment.NewLine + System.Environment.NewLine + "WOULD YOU LIKE TO CONTINUE?",
                    "YES",
                    "NO",
                    true);

                // Nothing changes unless the user picks YES. Then the subscription is dropped, all
                // licenses are removed, and the product is disabled, in that order.
                if (choice.Result)
                {
                    // unsubscribe
                    Subscription.UnSub();

                    // remove all licenses first
                    LicenseManager.RemoveAllLicenses();

                    // disable vm
                    LicenseManager.DisableVM();
                }

            }
            else
            {
                // purchase
                Process.Start(new ProcessStartInfo("https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID") { UseShellExecute = true });
            }
        }

        private void EnterUpgradeCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();

            // The activation window is created only for its side effect, like AboutBox.
            new ActivationKeyWindow();
        }

        private void WebLink_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();

            // UseShellExecute hands the address to the system's default handler instead of
            // starting it as an executable.
            Process.Start(new ProcessStartInfo("https://www.vendor.example") { UseShellExecute = true });
        }

        private void YouTubeLink_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();

            Process.Start(new ProcessStartInfo("https://www.youtube.com/@vendorchannel") { UseShellExecute = true });
        }

        private void EmailLink_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();

            // A mailto address opens the default mail client through the same shell call.
            Process.Start(new ProcessStartInfo("mailto:support@vendor.example") { UseShellExecute = true });
        }

        private void LinkedInLink_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();

            Process.Start(new ProcessStartInfo("https://www.linkedin.com/company/vendorcompany") { UseShellExecute = true });
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class AboutCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                // Any exception from building or showing the box is caught here, and the command
                // still returns Succeeded.
                new AboutBox();
            }
            catch (System.Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }

            return Result.Succeeded;
        }
    }
}

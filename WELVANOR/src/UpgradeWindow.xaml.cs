/*
 * Modal purchase window that opens pages in the default browser: a buy page chosen by the Revit
 * year, a license information document and the product website. The constructor applies the
 * BackgroundColor resource and then blocks in ShowDialog until the window closes.
 */
using Autodesk.Revit.ApplicationServices;
using MELRALOR;
using MELRALOR.UI;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace WELVANOR
{
    public partial class UpgradeWindow : UserControl
    {
        /// <summary>
        /// One payment page per supported Revit year; BuyButton_Click picks among them by
        /// VMREVIT.Year.
        /// </summary>
        private readonly string WELVANOR2022PAYPAL = @"https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_2022";
        private readonly string WELVANOR2023PAYPAL = @"https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_2023";
        private readonly string WELVANOR2024PAYPAL = @"https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_2024";
        private readonly string WELVANOR2025PAYPAL = @"https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_2025";
        private readonly string WELVANOR2026PAYPAL = @"https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID_2026";

        /// <summary>
        /// Typed as the WPF base window, which the MELRALOR window assigned here derives from.
        /// </summary>
        System.Windows.Window Window;

        public UpgradeWindow()
        {
            InitializeComponent();

            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, VMREVIT.ProductName, this, true, false);
            // FindResource throws if BackgroundColor is not found in the resource lookup, so the
            // window would not be shown.
            Window.Background = (System.Windows.Media.Brush)FindResource("BackgroundColor");

            Window.ShowDialog();
        }

        private void BuyButton_Click(object sender, RoutedEventArgs e)
        {
            // Year is compared as a string; a year outside 2022 to 2026 opens no page but still
            // closes the window.
            if (VMREVIT.Year.Equals("2022"))
            {
                Process.Start(new ProcessStartInfo(WELVANOR2022PAYPAL) { UseShellExecute = true });
            }
            else if (VMREVIT.Year.Equals("2023"))
            {
                Process.Start(new ProcessStartInfo(WELVANOR2023PAYPAL) { UseShellExecute = true });
            }
            else if (VMREVIT.Year.Equals("2024"))
            {
                Process.Start(new ProcessStartInfo(WELVANOR2024PAYPAL) { UseShellExecute = true });
            }
            else if (VMREVIT.Year.Equals("2025"))
            {
                Process.Start(new ProcessStartInfo(WELVANOR2025PAYPAL) { UseShellExecute = true });
            }
            else if (VMREVIT.Year.Equals("2026"))
            {
                Process.Start(new ProcessStartInfo(WELVANOR2026PAYPAL) { UseShellExecute = true });
            }

            Window.Close();
        }

        private void LicenseButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(@"https://downloads.vendor.example/WELVANOR%20LICENSE%20INFORMATION.pdf") { UseShellExecute = true });
            // Sleeps the UI thread 400 ms after handing the document to the shell; the window
            // stays open afterwards.
            System.Threading.Thread.Sleep(400);
        }

        private void WebLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(@"https://www.vendor.example") { UseShellExecute = true });
        }
    }
}

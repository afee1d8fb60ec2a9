/*
 * Shows a modal dialog for typing an activation key, and on OK tries each licensing route in turn:
 * a perpetual key computed locally from the date, a perpetual key checked by the server, a server
 * subscription, and finally a trial key computed locally from the date. The constructor blocks in
 * ShowDialog until the window closes, so the click handler runs while the constructor is still on
 * the stack. Each successful route hands off to LicenseManager, which writes the license and
 * re-runs its startup checks. The first route that matches returns, so later routes are never
 * tried.
 */
using MELRALOR.NETWORK;
using MELRALOR.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Window = MELRALOR.UI.Window;
using MessageBox = MELRALOR.UI.MessageBox;

namespace WELVANOR
{
    public partial class ActivationKeyWindow : UserControl
    {
        public Window Window;

        public ActivationKeyWindow()
        {
            InitializeComponent();
            Window = new Window(VMREVIT.ProductName, VMREVIT.ProductName, this, true, true);
            // Focus is set before ShowDialog so the key box has the caret when the dialog appears.
            ActivationKeyBox.Focus();

            Window.ShowDialog();
        }

        public long GetProductKeyLong()
        {
            // Text that is not a whole number in long range gives 0 for the local checks. The
            // server lookups below still receive the raw text.
            if (long.TryParse(ActivationKeyBox.Text, out long productKey))
            {
                return productKey;
            }

            return 0;
        }

        public int GetVersionYearNumber()
        {
            if (int.TryParse(VMREVIT.Year, out int versionYear))
            {
                return versionYear;
            }

            return 0;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The window closes first, so every outcome dismisses the dialog, including an empty
            // key. Results are shown in a separate message box.
            Window.Close();

            if (string.IsNullOrWhiteSpace(ActivationKeyBox.Text))
            {
                return;
            }

            long productKey = GetProductKeyLong();
            int versionYear = GetVersionYearNumber();

            DateTime today = DateTime.Now;
            DateTime tomorrow = DateTime.Now.AddDays(1);
            DateTime dayAfterTomorrow = DateTime.Now.AddDays(2);

            // The perpetual key is day × month × year × version year, and casting the first factor
            // to long keeps the whole product in 64-bit arithmetic. For example, on 15 March 2024
            // with version year 2024 the key is 15 × 3 × 2024 × 2024 = 184,345,920. Today,
            // tomorrow and the day after are all accepted.
            long oldEncryption = (long)today.Day * today.Month * today.Year * versionYear;
            long oldEncryptionTomorrow = (long)tomorrow.Day * tomorrow.Month * tomorrow.Year * versionYear;
            long oldEncryptionDayAfterTomorrow = (long)dayAfterTomorrow.Day * dayAfterTomorrow.Month * dayAfterTomorrow.Year * versionYear;

            // Perpetual
            if (productKey == oldEncryption || productKey == oldEncryptionTomorrow || productKey == oldEncryptionDayAfterTomorrow)
            {
                LicenseManager.CreatePerpetualLicense("");
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "LICENSE ACTIVATED", true);

                return;
            }

            // Network Perpetual
            string keyID = Server.GetWELVANORPerpetualActivationKeyID(ActivationKeyBox.Text, VMREVIT.Year);

            // Any non-empty ID from the server counts as success and is stored in the perpetual
            // license file.
            if (keyID != "")
            {
                LicenseManager.CreatePerpetualLicense(keyID);
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "LICENSE ACTIVATED", true);

                return;
            }

            // Subscriptions
            var sub = Server.GetWELVANORSubscriptionActivation(ActivationKeyBox.Text);

            // Both tuple parts must be present and the end date must be later than the current UTC
            // time. An expired subscription falls through to the trial check.
            if (sub.Item1 != null && sub.Item2 != null && sub.Item2 > DateTime.UtcNow)
            {
                LicenseManager.CreateSubscriptionLicense(sub.Item1, (DateTime)sub.Item2);
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "LICENSE ACTIVATED", true);

                return;
            }

            // Trials
            long oldEncryptionTrial = (long)today.Day * today.Month * today.Year;
            // Trial keys use the same date product without the version year, for example 15 × 3 ×
            // 2024 = 91,080 on 15 March 2024, so they do not depend on the Revit version.
            long oldEncryptionTrialTomorrow = (long)tomorrow.Day * tomorrow.Month * tomorrow.Year;
            long oldEncryptionTrialDayAfterTomorrow = (long)dayAfterTomorrow.Day * dayAfterTomorrow.Month * dayAfterTomorrow.Year;

            if (productKey == oldEncryptionTrial || productKey == oldEncryptionTrialTomorrow || productKey == oldEncryptionTrialDayAfterTomorrow)
            {
                LicenseManager.ActivateNewTrial();
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "30 DAY TRIAL ACTIVATED", true);

                return;
            }

            // Reached only when no route matched.
            new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID KEY", true);
        }

        private void ActivationKeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox thisBox = sender as TextBox;

            // Enter moves focus out of the key box the same way Tab does, down to the next
            // control.
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                thisBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
        }
    }
}

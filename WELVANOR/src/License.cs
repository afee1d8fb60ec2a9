/*
 * Decides the add-in's license state and keeps it in the static Type string, one of INVALID, TRIAL
 * or ACTIVE. InitLicense checks a disk license, then a trial start date kept as day, month and
 * year values in the current user's registry, then LogIn, which may mark the user INVALID or start
 * a first trial, and then the update check. A license left INVALID switches off the automatic
 * features. An updater downloaded by UpdateIsAvailable is launched later by RunUpdates.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Microsoft.Win32;
using MELRALOR.NETWORK;
using MELRALOR.UI;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace WELVANOR
{
    public static class License
    {
        /// <summary>
        /// Starts as INVALID, so IsValid fails until a disk license, a trial or LogIn sets another
        /// value.
        /// </summary>
        static string Type = "INVALID";
        static string ID = "";
        /// <summary>
        /// Set after an accepted update download; RunUpdates clears it before launching the
        /// updater.
        /// </summary>
        static bool UpdateOnShutDown = false;

        static readonly string TrialDataRegistryPath = @"Software\MELRALOR";

        public static void InitLicense()
        {

            DiskLicense diskLicense = DiskLicense.GetDiskLicense();

            if (diskLicense != null)
            {
                Type = "ACTIVE";
                ID = diskLicense.ID;
            }
            else if (GetTrialStartDate() is DateTime OriginalTrialStartDate && (DateTime.Now - OriginalTrialStartDate).TotalDays < 30)
            {
                // Reached while fewer than 30 days have passed since the stored start, e.g. a
                // start ten days ago gives 10 < 30 and TRIAL; with no key the start is 1 January
                // 2000 and the test fails.
                Type = "TRIAL";
            }

            // LogIn runs after the local checks because it reads Type: it may replace it with
            // INVALID or start a first trial, and it reports the resulting Type to the server.
            LogIn();

            // A newer release with an update link makes any non-ACTIVE license INVALID, even when
            // the user declined the update.
            if (UpdateIsAvailable() && !IsActive())
            {
                Type = "INVALID";
            }


            if (!IsValid())
            {
                DisableVM();
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID LICENSE", true);
            }
        }

        /// <summary>
        /// Returns false without contacting the server when the user is not signed in; Type then
        /// keeps what InitLicense set, and no blacklist check or trial start happens.
        /// </summary>
        public static bool LogIn()
        {
            if (!Autodesk.Revit.ApplicationServices.Application.IsLoggedIn)
            {
                return false;
            }

            string IP = MELRALOR.NETWORK.Server.GetIP();

            if (MELRALOR.NETWORK.Server.IsBlackListed(VMREVIT.APP.Username, IP))
            {
                Type = "INVALID";
            }
            else if (!IsValid() && HasNotUsedFirstTrial())
            {
                // A first trial starts only when the license is otherwise invalid and the trial
                // registry key has never been created.
                ActivateNewTrial();
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "30 DAY TRIAL ACTIVATED", true);
            }

            string AddinList = GetAddinList();

            bool LogInSuccessful = MELRALOR.NETWORK.Server.LogInWELVANOR(VMREVIT.APP.Username, VMREVIT.Year, Type, VMREVIT.Version, ID, IP, AddinList);

            return LogInSuccessful;
        }

        /// <summary>
        /// Turns off five automatic features, shows their off icons on the ribbon and saves the
        /// settings so they stay off in later sessions.
        /// </summary>
        private static void DisableVM()
        {
            WELVANOR.Properties.Settings.Default.AutoParameterSetting = false;
            VMRibbon.SetButtonIcon("AUTO UPDATE", "AUTOFABDATAOFF.PNG");

            WELVANOR.Properties.Settings.Default.AutoPointSetting = false;
            VMRibbon.SetButtonIcon("AUTO POINT UPDATE", "AUTOFABDATAOFF.PNG");

            WELVANOR.Properties.Settings.Default.ItemPropertiesSetting = false;
            VMRibbon.SetButtonIcon("PROPERTIES", "PROPERTIESOFF.PNG");

            WELVANOR.Properties.Settings.Default.AutoSegmentSetting = false;
            VMRibbon.SetButtonIcon("AUTO OPTIMIZE", "AUTOSEGMENTOFF.PNG");

            WELVANOR.Properties.Settings.Default.AttacherSetting = false;
            VMRibbon.SetButtonIcon("ATTACHER", "ATTACHEROFF.PNG");

            WELVANOR.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// InitLicense runs again so the new ACTIVE state is re-evaluated and reported from
        /// scratch.
        /// </summary>
        public static void CreateProLicense(string ID)
        {
            DiskLicense.CreateDiskLicense(ID);
            InitLicense();
        }

        public static void ActivateNewTrial()
        {
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(TrialDataRegistryPath))
                {
                    if (regKey is not null)
                    {
                        // Only the date parts are stored, so a trial begun at 17:00 on the 15th
                        // reads back as midnight on the 15th.
                        DateTime date = DateTime.Now;

                        regKey.SetValue("D", date.Day);
                        regKey.SetValue("M", date.Month);
                        regKey.SetValue("Y", date.Year);

                        Type = "TRIAL";
                    }
                }
            }
            catch (Exception)
            { }
        }

        public static DateTime GetTrialStartDate()
        {
            DateTime date = new DateTime(2000, 01, 01);

            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(TrialDataRegistryPath, true))
                {
                    if (regKey is not null)
                    {
                        // The values were written from ints, so they unbox as int; missing ones
                        // fall back to 1, 1 and 2000, and any failure, such as an impossible date,
                        // leaves 1 January 2000.
                        int dayOfMonth = (int)regKey.GetValue("D", 1);
                        int month = (int)regKey.GetValue("M", 1);
                        int year = (int)regKey.GetValue("Y", 2000);

                        date = new DateTime(year, month, dayOfMonth);
                    }
                }
            }
            catch (Exception)
            { }

            return date;
        }
        public static bool HasNotUsedFirstTrial()
        {
            bool FirstTrial = false;

            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(TrialDataRegistryPath, true))
                {
                    // True only when the key is absent; if opening it throws, the result stays
                    // false and no trial is offered.
                    if (regKey is null)
                    {
                        FirstTrial = true;
                    }
                }
            }
            catch (Exception)
            { }

            return FirstTrial;
        }
        public static string GetLicenseType()
        {
            return Type;
        }

        public static bool IsValid()
        {
            return Type != "INVALID";
        }

        public static bool IsActive()
        {
            return Type == "ACTIVE";
        }

        /// <summary>
        /// Deletes any earlier updater, asks the server for this product and year, and shows the
        /// update window when the server version is newer and has a link. Returns true for any such
        /// release, and false otherwise or on any exception.
        /// </summary>
        public static bool UpdateIsAvailable()
        {
            try
            {
                string UpdaterLocation = Path.Combine(Path.GetTempPath(), "UPDATER.EXE");

                if (File.Exists(UpdaterLocation))
                {
                    File.Delete(UpdaterLocation);
                }

                Server.Product Product = Server.GetProduct(VMREVIT.ProductName + " " + VMREVIT.Year);

                if (Product == null)
                {
                    return false;
                }

                if (Product.Version > VMREVIT.Version)
                {
                    if (string.IsNullOrWhiteSpace(Product.UpdateURL))
                    {
                        return false;
                    }

                    UpdateWindow Updates = new UpdateWindow();

                    if (Updates.UpdateAccepted)
                    {
                        WebClient WebClient = new WebClient();
                        WebClient.DownloadFile(new Uri(Product.UpdateURL), UpdaterLocation);

                        UpdateOnShutDown = true;

                        new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "CLOSE ALL VERIONS OF REVIT WHEN READY TO BEGIN THE UPDATE" + Environment.NewLine + Environment.NewLine + "CLICK YES ON THE UAC PROMPT TO COMPLETE", true);
                    }

                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static void RunUpdates()
        {
            if (UpdateOnShutDown)
            {
                // Cleared first so a repeated call does nothing; a failed launch deletes the
                // downloaded updater.
                UpdateOnShutDown = false;
                string UpdaterLocation = Path.Combine(Path.GetTempPath(), "UPDATER.EXE");

                if (File.Exists(UpdaterLocation))
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(UpdaterLocation) { UseShellExecute = true });
                    }
                    catch (Exception e)
                    {
                        File.Delete(UpdaterLocation);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the upper-case names of the other loaded applications' assemblies with slashes,
        /// e.g. FOO and BAR give FOO/BAR, skipping this add-in and assemblies whose attributes
        /// mention both COMPANYATTRIBUTE and AUTODESK; on an exception the names gathered so far
        /// are returned.
        /// </summary>
        public static string GetAddinList()
        {
            string AddinList = "";

            try
            {
                foreach (var Application in VMREVIT.UICAPP.LoadedApplications)
                {
                    var AssemblyInfo = Application.GetType().Assembly;
                    var AssemblyName = AssemblyInfo.GetName().Name.ToUpper();

                    if (AssemblyName != "WELVANOR")
                    {
                        bool IsAutodesk = AssemblyInfo.CustomAttributes.Any(x => { return x.ToString().ToUpper().Contains("COMPANYATTRIBUTE") && x.ToString().ToUpper().Contains("AUTODESK"); });

                        if (!IsAutodesk)
                        {
                            if (AddinList != "")
                            {
                                AddinList += "/";
                            }

                            AddinList += AssemblyName;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return AddinList;
        }
    }
}

/*
 * Keeps the add-in's license state in static fields and builds it at startup from local sources in
 * priority order: a binary license file for this machine and version year, a Base64-encoded XML
 * subscription file, and a trial start date in the current user's registry. InitLicense loads that
 * state, then logs in to the server, which can revoke the license or start a first trial. It then
 * checks for a newer build and turns off the automated features if the result is invalid. Creating
 * a perpetual or subscription license writes its file and then re-runs InitLicense, so the state
 * is rebuilt from disk. An accepted update is downloaded to a temp file and started only by
 * RunUpdates.
 */
using Autodesk.Revit.UI;
using Microsoft.Win32;
using MELRALOR.NETWORK;
using MELRALOR.UI;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace WELVANOR
{
    public static class LicenseManager
    {
        /// <summary>
        /// In the shown code Status is set only to "INVALID", "ACTIVE" or "TRIAL", and anything
        /// other than "INVALID" counts as valid. ID holds the server key ID, or an empty string for
        /// locally computed keys.
        /// </summary>
        private static string Status = "INVALID";
        private static string ID = "";
        /// <summary>
        /// Set only after an accepted update has been downloaded. RunUpdates reads and clears it.
        /// </summary>
        private static bool UpdateOnShutDown = false;

        /// <summary>
        /// The order matters. Disk state comes first so LogIn can report it and decide on a first
        /// trial. The update check comes next because it can downgrade a non-active license to
        /// invalid before the final validity test.
        /// </summary>
        public static void InitLicense()
        {
            InitFromDisk();
            LogIn();
            UpdateIsAvailable();

            if (!IsValid())
            {
                DisableVM();
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID LICENSE", true);
            }
        }

        /// <summary>
        /// Status is not reset here, so when no source matches it keeps its earlier value:
        /// "INVALID" on first load, or whatever a previous call left.
        /// </summary>
        private static void InitFromDisk()
        {
            var diskLicense = DiskLicense.GetDiskLicense();

            if (diskLicense != null)
            {
                Status = "ACTIVE";
                ID = diskLicense.ID;
                // A perpetual license has no end date to report.
                EndDate = "";
                return;
            }

            var diskSubscription = Subscription.GetDiskSubscription();

            if (diskSubscription != null && diskSubscription.EndDate >= DateTime.UtcNow)
            {
                Status = "ACTIVE";
                ID = diskSubscription.ID;
                EndDate = diskSubscription.EndDate.ToShortDateString();

                int remainingDays = diskSubscription.DaysRemaining;

                // DaysRemaining counts whole days and GetDiskSubscription only returns files with
                // at least one day left. For example, 10 days and 5 hours remaining shows "LICENSE
                // EXPIRES IN 10 DAYS".
                if (remainingDays < 31 && remainingDays >= 0)
                {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "LICENSE EXPIRES IN " + remainingDays.ToString() + " DAYS", true);
                }
                return;
            }

            // Without a registry key the start date is 1 January 2000, so the elapsed days far
            // exceed 30. A trial started on 1 March is counted from midnight and stays valid until
            // 31 March at 00:00, because fractional days are compared.
            var trialStart = GetTrialStartDate();
            var days = (DateTime.Now - trialStart).TotalDays;

            if (days < 30)
            {
                Status = "TRIAL";
                EndDate = "";
            }
        }

        /// <summary>
        /// UnSub reports any current subscription to the server before deleting its file.
        /// </summary>
        public static void RemoveAllLicenses()
        {
            DiskLicense.DeleteDiskLicense();
            Subscription.UnSub();
        }

        /// <summary>
        /// Returns false without contacting the server when Revit is not signed in. Otherwise it
        /// returns the server's login result, having sent the status, end date, version, key ID, IP
        /// address and list of other add-ins.
        /// </summary>
        public static bool LogIn()
        {
            if (!Autodesk.Revit.ApplicationServices.Application.IsLoggedIn)
            {
                return false;
            }

            string ip = Server.GetIP();
            bool isBlacklisted = Server.IsBlackListed(VMREVIT.APP.Username, ip);
            if (isBlacklisted)
            {
                // A blacklisted user or IP makes the license invalid for this session, whatever
                // was found on disk.
                Status = "INVALID";
            }
            else if (!IsValid() && HasNotUsedFirstTrial())
            {
                ActivateNewTrial();
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "30 DAY TRIAL ACTIVATED", true);
            }

            string addinList = GetAddinList();

            bool loggedIn = Server.LogInWELVANOR(VMREVIT.APP.Username, VMREVIT.Year, Status, EndDate, VMREVIT.Version, ID, ip, addinList);

            return loggedIn;
        }

        /// <summary>
        /// Besides marking the license invalid, this switches off each automated feature, shows its
        /// ribbon button with the off icon, and saves the settings so the features stay off in
        /// later sessions.
        /// </summary>
        public static void DisableVM()
        {
            Status = "INVALID";
            EndDate = "";

            Properties.Settings.Default.AutoParameterSetting = false;
            VMRibbon.SetButtonIcon("AUTO UPDATE", "AUTOFABDATAOFF.PNG");
            Properties.Settings.Default.AutoPointSetting = false;
            VMRibbon.SetButtonIcon("AUTO POINT UPDATE", "AUTOFABDATAOFF.PNG");

            Properties.Settings.Default.ItemPropertiesSetting = false;
            VMRibbon.SetButtonIcon("PROPERTIES", "PROPERTIESOFF.PNG");

            Properties.Settings.Default.AutoSegmentSetting = false;
            VMRibbon.SetButtonIcon("AUTO OPTIMIZE", "AUTOSEGMENTOFF.PNG");

            Properties.Settings.Default.AttacherSetting = false;
            VMRibbon.SetButtonIcon("ATTACHER", "ATTACHEROFF.PNG");

            Properties.Settings.Default.ShowPointsSetting = false;
            VMRibbon.SetButtonIcon("SHOW POINTS", "POINTSOFF.PNG");

            Properties.Settings.Default.Save();
        }

        public static void CreatePerpetualLicense(string ID)
        {
            // The new license is read back through the same path as at startup, including login
            // and the update prompt.
            DiskLicense.CreateDiskLicense(ID);
            InitLicense();
        }

        public static void CreateSubscriptionLicense(string ID, DateTime EndDate)
        {
            // CreateDiskSubscription also deletes any perpetual file. InitFromDisk prefers that
            // file, so after the re-initialisation the subscription is the license that gets read.
            Subscription.CreateDiskSubscription(ID, EndDate);
            InitLicense();
        }

        /// <summary>
        /// The same key stores the trial date and tells HasNotUsedFirstTrial whether a trial was
        /// ever started.
        /// </summary>
        private static readonly string TrialDataRegistryPath = @"Software\MELRALOR";

        public static void ActivateNewTrial()
        {
            try
            {
                // Stores today's local date as three integer values. If creating or writing the
                // key fails, the exception is swallowed and Status stays unchanged.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialDataRegistryPath))
                {
                    if (key != null)
                    {
                        DateTime today = DateTime.Now;
                        key.SetValue("D", today.Day);
                        key.SetValue("M", today.Month);
                        key.SetValue("Y", today.Year);
                        Status = "TRIAL";
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static DateTime GetTrialStartDate()
        {
            // Returned when the key is missing or unreadable. It lies far enough in the past that
            // the 30-day trial check fails.
            DateTime trialStart = new DateTime(2000, 1, 1);

            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TrialDataRegistryPath, true))
                {
                    if (key != null)
                    {
                        // Missing values fall back to the parts of 1 January 2000. A value of
                        // another type throws, and the catch keeps the default.
                        int day = (int)key.GetValue("D", 1);
                        int month = (int)key.GetValue("M", 1);
                        int year = (int)key.GetValue("Y", 2000);
                        trialStart = new DateTime(year, month, day);
                    }
                }
            }
            catch (Exception)
            {
            }

            return trialStart;
        }

        /// <summary>
        /// True only when the product folder is missing and the trial key has never been created.
        /// Any exception gives false.
        /// </summary>
        public static bool HasNotUsedFirstTrial()
        {
            bool trial = false;

            try
            {
                if (!Directory.Exists(VMREVIT.FolderPath))
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TrialDataRegistryPath, true))
                    {
                        if (key == null)
                        {
                            trial = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return trial;
        }

        /// <summary>
        /// Holds the subscription end as a short date string. It is empty for perpetual, trial and
        /// invalid states and is sent to the server at login.
        /// </summary>
        public static string EndDate = "";

        public static string GetLicenseType()
        {
            return Status;
        }

        /// <summary>
        /// A trial counts as valid here. IsActive below is true only for perpetual or subscription
        /// licenses.
        /// </summary>
        public static bool IsValid()
        {
            return Status != "INVALID";
        }

        public static bool IsActive()
        {
            return Status == "ACTIVE";
        }

        /// <summary>
        /// Returns true whenever a newer version with a download URL exists, whether or not the
        /// user accepted it. Any failure, including a failed download, returns false.
        /// </summary>
        public static bool UpdateIsAvailable()
        {
            try
            {
                // A leftover updater from an earlier run is removed first, so only a freshly
                // downloaded file can be started at shutdown.
                string oldPath = Path.Combine(Path.GetTempPath(), "UPDATER.EXE");

                if (File.Exists(oldPath))
                {
                    File.Delete(oldPath);
                }

                var product = Server.GetProduct(VMREVIT.ProductName + " " + VMREVIT.Year);

                if (product == null)
                {
                    return false;
                }

                if (product.Version > VMREVIT.Version)
                {
                    if (string.IsNullOrWhiteSpace(product.UpdateURL))
                    {
                        return false;
                    }

                    // The UpdateWindow constructor blocks in ShowDialog, so UpdateAccepted is
                    // final by the time it is read.
                    UpdateWindow updateWindow = new UpdateWindow();

                    if (updateWindow.UpdateAccepted)
                    {
                        WebClient client = new WebClient();
                        // The download is synchronous. If it throws, the catch returns false and
                        // UpdateOnShutDown stays false.
                        client.DownloadFile(new Uri(product.UpdateURL), oldPath);

                        UpdateOnShutDown = true;

                        new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "CLOSE ALL VERSIONS OF REVIT WHEN READY TO BEGIN THE UPDATE" + Environment.NewLine + Environment.NewLine + "CLICK YES ON THE UAC PROMPT TO COMPLETE", true);
                    }
                    else if (!IsActive())
                    {

                        // Declining while on a trial or invalid license makes the license invalid
                        // for this session, so InitLicense then disables the features.
                        Status = "INVALID";

                        new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "TRIAL VERSIONS MUST UPDATE" + Environment.NewLine + Environment.NewLine + "UPDATE WHEN READY TO CONTINUE TRIAL", true);

                    }

                    return true;
                }

            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// The flag is cleared first so the updater starts at most once per download. The updater
        /// is started through the shell, and the file is deleted if it cannot be started.
        /// </summary>
        public static void RunUpdates()
        {
            if (UpdateOnShutDown)
            {
                UpdateOnShutDown = false;

                string startPath = Path.Combine(Path.GetTempPath(), "UPDATER.EXE");

                if (File.Exists(startPath))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo(startPath) { UseShellExecute = true });
                    }
                    catch (Exception)
                    {
                        File.Delete(startPath);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a slash-separated, upper-case list of the loaded add-in assembly names, skipping
        /// this product and Autodesk's own assemblies. For example, assemblies Foo and Bar give
        /// "FOO/BAR". An assembly that hosts several applications appears once for each. An
        /// exception returns whatever was gathered up to that point.
        /// </summary>
        public static string GetAddinList()
        {
            string addinList = "";

            try
            {
                foreach (IExternalApplication item in VMREVIT.UICAPP.LoadedApplications)
                {
                    Assembly thisAssembly = item.GetType().Assembly;
                    string assemblyName = thisAssembly.GetName().Name.ToUpper();

                    if (assemblyName != "WELVANOR")
                    {
                        // An attribute's string form includes its type name and arguments, so this
                        // skips assemblies whose company attribute mentions AUTODESK.
                        if (!thisAssembly.CustomAttributes.Any(x => x.ToString().ToUpper().Contains("COMPANYATTRIBUTE") && x.ToString().ToUpper().Contains("AUTODESK")))
                        {
                            if (addinList != "")
                            {
                                addinList += "/";
                            }

                            addinList += assemblyName;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return addinList;
        }
    }

    /// <summary>
    /// A per-machine perpetual license stored as a binary file, one file per Revit version year.
    /// </summary>
    [Serializable()]
    public class DiskLicense
    {
        private DiskLicense(string NewID)
        {
            this.ComputerName = Environment.MachineName;
            this.VersionYear = VMREVIT.Year;
            this.ID = NewID;
        }

        public string ComputerName { get; set; }
        public string VersionYear { get; set; }
        public string ID { get; set; }

        /// <summary>
        /// Returns null when the file is missing or unreadable, or was written on another machine
        /// or for another version year. A null ID read from an older file becomes an empty string.
        /// </summary>
        public static DiskLicense GetDiskLicense()
        {
            var license = Deserialize();

            if (license != null && license.ComputerName == Environment.MachineName && license.VersionYear == VMREVIT.Year)
            {
                if (license.ID == null)
                {
                    license.ID = "";
                }

                return license;
            }

            return null;
        }

        public static void CreateDiskLicense(string NewID)
        {
            DiskLicense license = new DiskLicense(NewID);
            license.Serialize();
        }

        private static string GetFilePath()
        {
            // The path is FolderPath\VERSIONS\<year>, while the subscription uses the fixed name
            // SUB in the same folder.
            return Path.Combine(VMREVIT.FolderPath, "VERSIONS", VMREVIT.Year);
        }

        public static void DeleteDiskLicense()
        {
            string filePath = GetFilePath();

            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(GetFilePath());
                }
            }
            catch (Exception) { }
        }

        private void Serialize()
        {
            string filePath = GetFilePath();
            FileInfo fileInfo = new FileInfo(filePath);
            string directoryPath = fileInfo.Directory.FullName;
            Directory.CreateDirectory(directoryPath);

            // File.Create overwrites any existing license for this year.
            FileStream fileStream = File.Create(filePath);
            BinaryFormatter serializer = new BinaryFormatter();
            // The simple assembly style stores the assembly name without its version, so files
            // stay readable after the add-in's version changes.
            serializer.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            serializer.Serialize(fileStream, this);
            fileStream.Close();
        }

        private static DiskLicense Deserialize()
        {
            string filePath = GetFilePath();

            if (!File.Exists(filePath))
            {
                return null;
            }

            FileStream fileStream = File.Open(filePath, FileMode.Open);
            var deserializer = new BinaryFormatter();
            deserializer.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            deserializer.Binder = new VersionIndependentBinder();
            try
            {
                var license = (DiskLicense)deserializer.Deserialize(fileStream);
                return license;
            }
            catch (Exception) { }
            finally
            {
                fileStream.Close();
            }

            return null;
        }

        /// <summary>
        /// Resolves the stored type name, falls back to WELVANOR.DiskLicense in the named assembly,
        /// and then to DiskLicense itself. Any other resolved type throws, which Deserialize
        /// catches and turns into null.
        /// </summary>
        private sealed class VersionIndependentBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string AssemblyName, string TypeName)
            {
                Type ReturnType = null;
                string TempType = string.Format("{0}, {1}", TypeName, AssemblyName);
                ReturnType = System.Type.GetType(TempType);
                if (ReturnType == null)
                {
                    TempType = string.Format("{0}, {1}", "WELVANOR.DiskLicense", AssemblyName);
                    ReturnType = System.Type.GetType(TempType);
                }
                if (ReturnType == null)
                {
                    ReturnType = typeof(DiskLicense);
                }
                else if (ReturnType != typeof(DiskLicense))
                {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in license file.");
                }
                return ReturnType;
            }
        }
    }

    [Serializable()]
    public class Subscription
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor.
        /// </summary>
        public Subscription()
        {
        }

        private Subscription(string NewID, DateTime NewEndDate)
        {
            this.ID = NewID;
            this.EndDate = NewEndDate;
            this.ComputerName = Environment.MachineName;
        }

        public string ID { get; set; }
        public DateTime EndDate { get; set; }
        public string ComputerName { get; set; }
        /// <summary>
        /// Shared by every version year, unlike the per-year perpetual file.
        /// </summary>
        private static string FilePath = Path.Combine(VMREVIT.FolderPath, "VERSIONS", "SUB");

        public int DaysRemaining
        {
            get
            {
                // Whole days from local now to EndDate, floored at 0. For example, 2 days and 23
                // hours left gives 2, and any past date gives 0.
                int days = (EndDate - DateTime.Now).Days;

                if (days <= 0)
                {
                    return 0;
                }

                return days;
            }
        }

        /// <summary>
        /// A file written on another machine, or with less than one full day left, is deleted
        /// instead of returned.
        /// </summary>
        public static Subscription GetDiskSubscription()
        {
            var sub = LoadObfuscated();

            if (sub != null)
            {
                if (sub.ComputerName == Environment.MachineName && sub.DaysRemaining > 0)
                {
                    return sub;
                }
                else
                {
                    DeleteDiskSubscription();
                }
            }

            return null;
        }

        public static void CreateDiskSubscription(string NewID, DateTime NewEndDate)
        {
            var sub = new Subscription(NewID, NewEndDate);
            sub.SaveObfuscated();
            // The perpetual file is removed because InitFromDisk would otherwise read it before
            // the subscription.
            DiskLicense.DeleteDiskLicense();
        }

        private static void DeleteDiskSubscription()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch (Exception) { }
        }

        public static Subscription LoadObfuscated()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }

            try
            {
                // The file holds Base64 text of UTF-8 XML. Any decoding or parsing error gives
                // null.
                string obfuscatedXml = File.ReadAllText(FilePath);

                byte[] data = Convert.FromBase64String(obfuscatedXml);
                string xml = System.Text.Encoding.UTF8.GetString(data);

                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Subscription));
                using (StringReader reader = new StringReader(xml))
                {
                    return (Subscription)serializer.Deserialize(reader);
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Exactly reverses the loading steps: XML, then UTF-8 bytes, then Base64 text.
        /// </summary>
        public void SaveObfuscated()
        {
            FileInfo fileInfo = new FileInfo(FilePath);
            string directoryPath = fileInfo.Directory.FullName;
            Directory.CreateDirectory(directoryPath);

            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Subscription));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                string xml = writer.ToString();

                byte[] data = System.Text.Encoding.UTF8.GetBytes(xml);
                string obfuscatedXml = Convert.ToBase64String(data);

                File.WriteAllText(FilePath, obfuscatedXml);
            }
        }

        public static void UnSub()
        {
            // The server is told the ID and end date only for a subscription that passes
            // GetDiskSubscription's checks. The file is deleted in either case.
            Subscription sub = GetDiskSubscription();

            if (sub != null)
            {
                Server.UnSub(sub.ID, sub.EndDate);
            }

            DeleteDiskSubscription();
        }
    }
}

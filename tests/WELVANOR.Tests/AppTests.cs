using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using VMSettings = WELVANOR.Properties.Settings;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The start, the ribbon's availability and toggles, the licence's local rules, ABOUT, DATABASE
    /// and the handlers the start registers.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Private static members of the add-in are reached through these flags; a member that is
        /// public or per instance would not be found and GetField would give null.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>
        /// The new host is also stored in VMREVIT.UICAPP, so the Idling and ViewActivated events
        /// that tests raise go to the host the add-in reads.
        /// </summary>
        private static UIControlledApplication NewHost(Document doc)
        {
            VMREVIT.UICAPP = new UIControlledApplication("2026", doc.Application);
            return VMREVIT.UICAPP;
        }

        /// <summary>
        /// The message is thrown away and only the result is checked; the UIApplication is built on
        /// VMREVIT.APP, so each caller first makes a document with TestHost.NewDocument.
        /// </summary>
        private static Result Run(IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData(new UIApplication(VMREVIT.APP)), ref message, new ElementSet());
        }

        /// <summary>
        /// The host made here is not stored in UICAPP; only the panel is kept, in VMRibbon.Panel,
        /// which the ribbon code reads, so each caller sets it back to null when done.
        /// </summary>
        private static RibbonPanel NewPanel()
        {
            var host = new UIControlledApplication("2026");
            host.CreateRibbonTab(VMREVIT.ProductShortName);
            return VMRibbon.Panel = host.CreateRibbonPanel(VMREVIT.ProductShortName, VMREVIT.ProductShortName);
        }

        /// <summary>
        /// Name and text are the same and the assembly and class are empty, so the button can be
        /// placed and looked up but runs nothing.
        /// </summary>
        private static PushButtonData Push(string name) => new PushButtonData(name, name, "", "");

        /// <summary>
        /// Counts how many times an ExternalEvent built on it has run, which shows how often the
        /// code under test raised that event before an Idling.
        /// </summary>
        private class CountingHandler : IExternalEventHandler
        {
            public int Runs;
            public void Execute(UIApplication app) => Runs++;
            public string GetName() => "COUNT";
        }

        /// <summary>
        /// A loaded application that is not the add-in, so the add-in list has something other than
        /// itself to name.
        /// </summary>
        private class OtherAddin : IExternalApplication
        {
            public Result OnStartup(UIControlledApplication application) => Result.Succeeded;
            public Result OnShutdown(UIControlledApplication application) => Result.Succeeded;
        }

        // ---- The start ----

        [Fact]
        public void Startup_RunsOnlyOnRevit2026_AndHereStopsAtTheFirstRibbonImage()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            var addin = new VMREVIT();

            // A host of another year must make the start fail before anything is set up.
            var other = new UIControlledApplication("2025", app);
            Assert.Equal(Result.Failed, addin.OnStartup(other));
            // Nothing was subscribed: the palette setup behind the event would need WPF.
            Assert.Null(Record.Exception(() => other.ControlledApplication.RaiseApplicationInitialized()));

            var host = new UIControlledApplication("2026", app);
            // Without a WPF runtime the ribbon stops at its first image, after the tab is made.
            Record.Exception(() => addin.OnStartup(host));
            // The tab is checked after the start, whether or not it threw, because the tab is made
            // before the first image is loaded.
            Assert.Contains(Autodesk.Windows.ComponentManager.Ribbon.Tabs, t => t.Id == VMREVIT.ProductShortName);
            Assert.Equal(Result.Succeeded, addin.OnShutdown(host));
            // The start may have left a panel in VMRibbon.Panel; clearing it keeps later ribbon
            // tests from reading it.
            VMRibbon.Panel = null;
        }

        [Fact]
        public void ViewActivated_RaisesTheRefreshOnlyWhenTheDocumentChanges()
        {
            var first = TestHost.NewDocument();
            var second = new Document { Application = first.Application };
            var host = NewHost(first);
            var handler = new CountingHandler();
            // The private refresh event is swapped for one that counts, and is set back to null in
            // finally so no later test raises the counter.
            var refresh = typeof(VMREVIT).GetField("DocumentChangedEvent", Hidden);
            refresh.SetValue(null, ExternalEvent.Create(handler));
            // The add-in's private handler is bound by name to the host's ViewActivated, so the
            // test drives it by raising the event as Revit would.
            host.ViewActivated += (EventHandler<ViewActivatedEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<ViewActivatedEventArgs>), new VMREVIT(), "UICAPP_ViewActivated");
            try
            {
                // With no document stored, the first activation counts as a change of document.
                VMREVIT.Document = null;
                // Two activations of the same document with an idle after each give one run: the
                // second is not a change.
                host.RaiseViewActivated(first);
                host.RaiseIdling();
                host.RaiseViewActivated(first);
                host.RaiseIdling();
                Assert.Equal(1, handler.Runs);

                host.RaiseViewActivated(second);
                host.RaiseIdling();
                Assert.Equal(2, handler.Runs);
                Assert.Same(second, VMREVIT.Document);

                // Activating with no document clears the stored one.
                host.RaiseViewActivated(null);
                Assert.Null(VMREVIT.Document);
            }
            finally { refresh.SetValue(null, null); }
        }

        // ---- Availability and the licence ----

        [Fact]
        public void Availability_AboutNeedsADocument_EveryOtherCommandAlsoALicence()
        {
            var doc = TestHost.NewDocument();
            var ui = new UIApplication(doc.Application);
            // The test machine holds no licence, so About is the only command offered while a
            // document is open.
            Assert.False(LicenseManager.IsValid());
            Assert.True(new AboutCommandAvailability().IsCommandAvailable(ui, new CategorySet()));
            Assert.False(new CommandAvailability().IsCommandAvailable(ui, new CategorySet()));

            // Once the document is closed, or the stored document is cleared, About is unavailable
            // as well.
            doc.Close(false);
            Assert.False(new AboutCommandAvailability().IsCommandAvailable(ui, new CategorySet()));
            VMREVIT.Document = null;
            Assert.False(new AboutCommandAvailability().IsCommandAvailable(ui, new CategorySet()));
        }

        [Fact]
        public void Licence_WithoutAStoredTrialStartNoTrialIsOffered()
        {
            TestHost.NewDocument();
            // No stored trial start reads as long ago: the 30 days are over.
            Assert.Equal(new DateTime(2000, 1, 1), LicenseManager.GetTrialStartDate());
            // With the trial period taken as over, no first trial is left and the licence type
            // reads INVALID.
            Assert.False(LicenseManager.HasNotUsedFirstTrial());
            Assert.Equal("INVALID", LicenseManager.GetLicenseType());
        }

        [Fact]
        public void Licence_DiskSubscriptionPastItsEndIsRefusedAndRemoved()
        {
            // The subscription has one fixed path: the test never runs over a real one.
            Assert.False(File.Exists(Path.Combine(VMREVIT.FolderPath, "VERSIONS", "SUB")));
            // The machine name matches, so only the end date, one day past, can make this
            // subscription be refused.
            new Subscription { ID = "SUB", EndDate = DateTime.Now.AddDays(-1), ComputerName = Environment.MachineName }.SaveObfuscated();
            // Reading it back once proves the save worked; after GetDiskSubscription refuses it, a
            // second read finds nothing, so the file was removed.
            Assert.NotNull(Subscription.LoadObfuscated());
            Assert.Null(Subscription.GetDiskSubscription());
            Assert.Null(Subscription.LoadObfuscated());
        }

        [Fact]
        public void Licence_ALicenceFileHoldingAnotherTypeIsRefused()
        {
            // The licence file lives under VERSIONS, named by the year; the test stops if one
            // already exists so a real licence is never overwritten.
            string path = Path.Combine(VMREVIT.FolderPath, "VERSIONS", VMREVIT.Year);
            Assert.False(File.Exists(path));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
#pragma warning disable SYSLIB0011
                // A serialized Version stands in the place of a licence, so reading it must give
                // null rather than a wrong object or an exception.
                new BinaryFormatter().Serialize(stream, new Version(1, 64));
#pragma warning restore SYSLIB0011
            }
            try { Assert.Null(DiskLicense.GetDiskLicense()); }
            finally { File.Delete(path); }
        }

        [Fact]
        public void Licence_AddinListNamesEveryOtherAddin()
        {
            var host = new UIControlledApplication("2026");
            VMREVIT.UICAPP = host;
            host.LoadedApplications.Add(new OtherAddin());
            host.LoadedApplications.Add(new VMREVIT());
            host.LoadedApplications.Add(new OtherAddin());
            Assert.Equal("WELVANOR.TESTS/WELVANOR.TESTS", LicenseManager.GetAddinList());
        }

        // ---- SETTINGS ----

        [Theory]
        [InlineData(typeof(AttacherCommand), nameof(VMSettings.AttacherSetting))]
        [InlineData(typeof(AutoSegmentCommand), nameof(VMSettings.AutoSegmentSetting))]
        public void SettingsToggle_FlipsItsSetting(Type command, string setting)
        {
            TestHost.NewDocument();
            // The setting is read by name through the settings indexer, so each data row can name
            // a different toggle.
            bool start = (bool)VMSettings.Default[setting];
            try
            {
                // Two runs must flip the setting and flip it back; finally saves the value found
                // at the start.
                Assert.Equal(Result.Succeeded, Run((IExternalCommand)Activator.CreateInstance(command)));
                Assert.Equal(!start, (bool)VMSettings.Default[setting]);
                Run((IExternalCommand)Activator.CreateInstance(command));
                Assert.Equal(start, (bool)VMSettings.Default[setting]);
            }
            finally
            {
                VMSettings.Default[setting] = start;
                VMSettings.Default.Save();
            }
        }

        [Fact]
        public void ModifyTab_PutsTheVmPanelOnTheModifyTabOnceAndTakesItOff()
        {
            TestHost.NewDocument();
            // The panel is made for its tab, then VMRibbon.Panel is cleared, so the command finds
            // the panel through the ribbon tabs.
            NewPanel();
            VMRibbon.Panel = null;
            var tabs = Autodesk.Windows.ComponentManager.Ribbon.Tabs;
            var vmPanel = tabs.First(t => t.Id == VMREVIT.ProductShortName).Panels.First();
            var modify = tabs.First(t => t.Id == "Modify");
            bool start = VMSettings.Default.ModifyTabSetting;
            try
            {
                // Setting off with the panel absent: one run turns it on and puts the panel on the
                // Modify tab.
                VMSettings.Default.ModifyTabSetting = false;
                modify.Panels.Remove(vmPanel);
                Run(new ModifyTabCommand());
                Assert.True(VMSettings.Default.ModifyTabSetting);
                Assert.Single(modify.Panels, p => p == vmPanel);

                // With the setting forced off while the panel is still there, a run must not add
                // the panel a second time.
                VMSettings.Default.ModifyTabSetting = false;
                Run(new ModifyTabCommand());
                Assert.Single(modify.Panels, p => p == vmPanel);

                // The next run turns the setting off and takes the panel off the Modify tab.
                Run(new ModifyTabCommand());
                Assert.False(VMSettings.Default.ModifyTabSetting);
                Assert.DoesNotContain(vmPanel, modify.Panels);
            }
            finally
            {
                // Removing the panel again in finally leaves the Modify tab as it was found,
                // whatever assertion failed.
                modify.Panels.Remove(vmPanel);
                VMSettings.Default.ModifyTabSetting = start;
                VMSettings.Default.Save();
            }
        }

        [Fact]
        public void Shortcuts_MergeKeepsTheUsersShortcutsAndReplacesTheVmOnes()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string path = Path.Combine(dir, "KeyboardShortcuts.xml");
            // These counts are taken from the built-in resources, so the expected totals follow
            // whatever the resources hold.
            int revit = XDocument.Parse(Properties.Resources.REVIT_SHORTCUTS).Root.Elements().Count();
            int vm = XDocument.Parse(Properties.Resources.VM_SHORTCUTS).Root.Elements().Count();
            try
            {
                // With no file yet, the merge writes every Revit default and every add-in
                // shortcut: revit + vm entries.
                ShortcutsCommand.MergeKeyboardShortcuts(path);
                Assert.Equal(revit + vm, XDocument.Load(path).Root.Elements().Count());

                // A user file with one entry of its own and one old add-in entry; merging twice
                // must keep the user's entry first, drop the old one, and add the add-in set only
                // once, giving 1 + vm. The Revit defaults are not added to an existing file.
                File.WriteAllText(path, "<Shortcuts><ShortcutItem CommandId=\"ID_MINE\" Shortcuts=\"MI\" /><ShortcutItem CommandId=\"CustomCtrl_%CustomCtrl_%VM%VM%OLD\" Shortcuts=\"VMOLD\" /></Shortcuts>");
                ShortcutsCommand.MergeKeyboardShortcuts(path);
                ShortcutsCommand.MergeKeyboardShortcuts(path);
                var ids = XDocument.Load(path).Root.Elements().Select(x => x.Attribute("CommandId").Value).ToList();
                Assert.Equal("ID_MINE", ids[0]);
                Assert.DoesNotContain("CustomCtrl_%CustomCtrl_%VM%VM%OLD", ids);
                Assert.Equal(1 + vm, ids.Count);
            }
            finally { Directory.Delete(dir, true); }
        }

        // ---- DATABASE ----

        [Fact]
        public void Database_IsMadeForTheLoadedFabricationConfiguration()
        {
            var doc = TestHost.NewDocument();
            // With no fabrication configuration loaded there is no database.
            Assert.Null(WELVANORDatabase.GetVDCDatabase());

            var config = TestHost.NewConfiguration(doc);
            config.Info.UnitSystem = UnitSystem.Metric;
            var db = WELVANORDatabase.GetVDCDatabase();
            // The database takes the configuration's GUID in upper case and its unit system as
            // METRIC, and its file is that GUID with .VMD under the database folder.
            Assert.Equal(config.Info.GUID.ToString().ToUpper(), db.GUID);
            Assert.Equal("METRIC", db.Units);
            Assert.Equal(Path.Combine(WELVANORDatabase.FolderPath, db.GUID + ".VMD"), db.GetFilePath());
        }

        [Fact]
        public void Database_FileRoundTripKeepsItsSettings_AndABadFileReadsAsNone()
        {
            var doc = TestHost.NewDocument();
            TestHost.NewConfiguration(doc);
            var db = WELVANORDatabase.GetVDCDatabase();
            // The tag name is written in lower case; it is read back as FLANGE.
            db.CustomTagDefinitions.Add(new WELVANORDatabase.WELVANORCustomTagDefinition { Name = "flange" });
            db.ShowAllServices = false;
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string path = Path.Combine(dir, "SHOP.VMD");
            try
            {
                db.Serialize(path);
                var read = WELVANORDatabase.Deserialize(path, false);
                Assert.Equal(db.GUID, read.GUID);
                Assert.False(read.ShowAllServices);
                Assert.Equal("FLANGE", Assert.Single(read.CustomTagDefinitions).Name);

                // A file that is not a serialized database reads as null instead of throwing.
                File.WriteAllText(path, "NOT A DATABASE");
                Assert.Null(WELVANORDatabase.Deserialize(path, false));

                // A file holding a type that no database holds is refused before that type is built.
                using (var stream = File.Create(path))
                {
#pragma warning disable SYSLIB0011
                    new BinaryFormatter().Serialize(stream, new NotADatabase());
#pragma warning restore SYSLIB0011
                }
                Assert.Null(WELVANORDatabase.Deserialize(path, false));
                // Built turns true only if the formatter completes a NotADatabase, so false here
                // shows the stream was rejected before that.
                Assert.False(NotADatabase.Built);
            }
            finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
        }

        [Serializable]
        private class NotADatabase
        {
            public static bool Built;
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext sc) => Built = true;
        }

        [Fact]
        public void Services_LoadedOnesAreTheLoadedServicesByName()
        {
            var config = TestHost.NewConfiguration(TestHost.NewDocument());
            config.Services.Add(new FabricationService { Name = "Z", ServiceId = 1 });
            config.Services.Add(new FabricationService { Name = "Y", ServiceId = 2, IsLoaded = false });
            config.Services.Add(new FabricationService { Name = "X", ServiceId = 3 });
            // Loaded services leave out Y, whose IsLoaded is false, and both lists come back
            // sorted by name, not in the order added.
            Assert.Equal(new[] { "X", "Z" }, WELVANORService.GetLoadedServices().Select(x => x.Name));
            Assert.Equal(new[] { "X", "Y", "Z" }, WELVANORService.GetServices().Select(x => x.Name));
        }

        // ---- The ribbon's rules ----

        [Fact]
        public void Ribbon_ItemsFlattenOneLevel_AndATopLevelNameWins()
        {
            var panel = NewPanel();
            try
            {
                panel.AddItem(Push("ABOUT"));
                var connect = (PulldownButton)panel.AddItem(new PulldownButtonData("CONNECT", "CONNECT"));
                connect.AddPushButton(Push("CONNECT"));
                connect.AddPushButton(Push("DISCONNECT"));
                // Top-level items come first, then each pulldown's buttons one level down, so
                // CONNECT appears twice.
                Assert.Equal(new[] { "ABOUT", "CONNECT", "CONNECT", "DISCONNECT" }, VMRibbon.GetRibbonItems().Select(x => x.Name));
                // Looking up a name held at both levels gives the top-level pulldown; an unknown
                // name gives null.
                Assert.Same(connect, VMRibbon.GetRibbonItem("CONNECT"));
                Assert.Null(VMRibbon.GetRibbonItem("NONE"));
            }
            finally { VMRibbon.Panel = null; }
        }

        [Fact]
        public void Ribbon_CustomTagSlotsShowTheSavedDefinitionsInOrder()
        {
            TestHost.NewConfiguration(TestHost.NewDocument());
            var tags = (PulldownButton)NewPanel().AddItem(new PulldownButtonData("TAGS", "TAGS"));
            // Three slots stand for the custom tag buttons, while only two definitions are saved
            // below.
            var slots = Enumerable.Range(0, 3).Select(i => tags.AddPushButton(Push("CUSTOM TAG " + i))).ToList();
            var db = WELVANORDatabase.GetVDCDatabase();
            // A definition with no name is shown as CUSTOM.
            db.CustomTagDefinitions.Add(new WELVANORDatabase.WELVANORCustomTagDefinition());
            db.CustomTagDefinitions.Add(new WELVANORDatabase.WELVANORCustomTagDefinition { Name = "flange" });
            // The database is written to its own file path because LoadCustomTagButtons reads the
            // definitions from disk; finally deletes that file.
            db.Serialize(db.GetFilePath());
            try
            {
                VMRibbon.LoadCustomTagButtons();
                // Each saved definition shows one slot in order; the third slot, with no
                // definition, is hidden.
                Assert.Equal(new[] { true, true, false }, slots.Select(x => x.Visible));
                Assert.Equal(new[] { "CUSTOM", "FLANGE" }, slots.Take(2).Select(x => x.ItemText));
            }
            finally
            {
                File.Delete(db.GetFilePath());
                VMRibbon.Panel = null;
            }
        }

        // ---- The handlers ----

        [Fact]
        public void Updater_CollectsChangedPartsWhileAnAutoSettingIsOn_AndRaisesTheUpdate()
        {
            var host = NewHost(TestHost.NewDocument());
            // The updater registers once a session; a second start finds it registered.
            try { VMMonitor.Initialize(); } catch (Autodesk.Revit.Exceptions.ArgumentException) { }
            // The updater and its event are private statics, read by reflection so the test can
            // call Execute and check whether the update was raised.
            var updater = (IUpdater)typeof(VMMonitor).GetField("MEPElementUpdater", Hidden).GetValue(null);
            var update = (ExternalEvent)typeof(VMMonitor).GetField("MEPElementEvent", Hidden).GetValue(null);
            ElementId added = new ElementId(101L), modified = new ElementId(102L);
            // The modified part is reported with its length changed, which is what puts it in the
            // auto segment list; the added part has no change type.
            var length = Element.GetChangeTypeParameter(new ElementId(BuiltInParameter.FABRICATION_PART_LENGTH));
            var data = new UpdaterData(new[] { added }, new[] { modified }, new() { [modified] = new() { length } });
            var settings = VMSettings.Default;
            bool parameters = settings.AutoParameterSetting, segments = settings.AutoSegmentSetting, points = settings.AutoPointSetting;
            try
            {
                // With every auto setting off, nothing is collected and the update is not raised.
                settings.AutoParameterSetting = settings.AutoSegmentSetting = settings.AutoPointSetting = false;
                updater.Execute(data);
                Assert.Empty(VMMonitor.NewPartIDs);
                Assert.False(update.IsPending);

                // Turning on the segment setting alone is enough for the added and modified parts
                // to be collected and the update raised.
                settings.AutoSegmentSetting = true;
                updater.Execute(data);
                Assert.Equal(new[] { added }, VMMonitor.NewPartIDs);
                Assert.Equal(new[] { modified }, VMMonitor.ModifiedPartIDs);
                Assert.Equal(new[] { modified }, VMMonitor.AutoSegmentIDs);
                Assert.True(update.IsPending);
            }
            finally
            {
                // Runs the raised update, so that no later test's idle time meets it.
                Record.Exception(() => host.RaiseIdling());
                settings.AutoParameterSetting = parameters;
                settings.AutoSegmentSetting = segments;
                settings.AutoPointSetting = points;
                // The id lists are static and shared, so they are emptied for later tests.
                VMMonitor.NewPartIDs.Clear();
                VMMonitor.ModifiedPartIDs.Clear();
                VMMonitor.AutoSegmentIDs.Clear();
            }
        }

        [Fact]
        public void Updater_TakesOnlyLiveMepPartsOnTheCurrentWorkset()
        {
            var doc = TestHost.NewDocument();
            var worksets = doc.GetWorksetTable();
            WorksetId current = worksets.AddWorkset("MINE"), other = worksets.AddWorkset("OTHER");
            worksets.SetActiveWorksetId(current);
            // Only a part whose button is straight is to be segmented; the fitting below has no
            // such button.
            var straight = new FabricationServiceButton { IsStraight = true };
            var part = doc.AddElement(new FabricationPart { WorksetId = current, Button = straight });
            var elsewhere = doc.AddElement(new FabricationPart { WorksetId = other, Button = straight });
            var fitting = doc.AddElement(new FabricationPart { WorksetId = current });
            var plain = doc.AddElement(new Element { WorksetId = current });
            var deleted = doc.AddElement(new FabricationPart { WorksetId = current, Button = straight });
            doc.Delete(deleted.Id);
            try
            {
                // Of the new ids, the part on another workset, the plain element and the deleted
                // part are all dropped; the fitting comes from the modified list. Parts come back
                // new first, then modified.
                VMMonitor.NewPartIDs.AddRange(new[] { part.Id, elsewhere.Id, plain.Id, deleted.Id });
                VMMonitor.ModifiedPartIDs.Add(fitting.Id);
                Assert.Equal(new Element[] { part, fitting }, VMMonitor.GetMepElementsToUpdate().Select(x => x.Element));
                Assert.Equal(new[] { part }, VMMonitor.GetFabStraightsToSegment());
            }
            finally
            {
                VMMonitor.NewPartIDs.Clear();
                VMMonitor.ModifiedPartIDs.Clear();
            }
        }

        [Fact]
        public void SelectionMonitor_ReadsTheSelectionWhenIdleOnlyWhileHooked()
        {
            var doc = TestHost.NewDocument();
            var host = NewHost(doc);
            var part = doc.AddElement(new FabricationPart());
            // The selection holds the assembly, and the monitor adds the part inside it to the
            // selected ids.
            var assembly = AssemblyInstance.Create(doc, new[] { part.Id }, ElementId.InvalidElementId);
            var selection = new UIDocument(doc).Selection;
            var monitor = new SelectionMonitor();
            monitor.Hook();
            try
            {
                selection.SetElementIds(new[] { assembly.Id });
                // The selection is read before the palette refresh that follows.
                Record.Exception(() => host.RaiseIdling());
                Assert.Equal(new[] { assembly.Id, part.Id }, monitor.SelectedIDs);
                // Only the fabrication part counts as a selected part.
                Assert.Equal(new[] { part.Id }, monitor.SelectedPartIDs);
            }
            finally { monitor.UnHook(); }
            // After UnHook, a new selection and an idle leave the monitor's ids as they were.
            selection.SetElementIds(new[] { part.Id });
            host.RaiseIdling();
            Assert.Equal(new[] { assembly.Id, part.Id }, monitor.SelectedIDs);
        }

        [Theory]
        [InlineData("", "", "VALUE", false)]
        [InlineData("Auto", "AUTO", "AUTO", false)]
        [InlineData("", "Auto", "VALUE", true)]
        public void SelectionMonitor_DimensionSettingVariesOnlyWhenPartsDiffer(string first, string second, string shown, bool varies)
        {
            TestHost.NewDocument();
            var dimension = new FabricationDimensionDefinition { Name = "WIDTH" };
            dimension.CalculatedOptions.Add("Auto");
            FabricationPart Part(string setting)
            {
                var part = new FabricationPart();
                part.Dimensions.Add(dimension);
                part.SetCalculatedDimensionValue(dimension, setting);
                return part;
            }
            // Rows: two empty settings show VALUE, two AUTO settings show AUTO, and one of each
            // shows VALUE marked as varying.
            FabricationPart a = Part(first), b = Part(second);
            var selected = new SelectionMonitor.SelectedDimension(dimension, a, 0);
            selected.UpdateSetting(a);
            selected.UpdateSetting(b);
            // The calculated option Auto is offered in upper case.
            Assert.Equal(new[] { "AUTO" }, selected.SettingOptions);
            Assert.Equal(shown, selected.Setting.String);
            Assert.Equal(varies, selected.Setting.Varies);
        }

        [Fact]
        public void PaletteEvents_RunWithTheArgumentSetBeforeRaising_AndKeepErrorsIn()
        {
            var host = NewHost(TestHost.NewDocument());
            object seen = null;
            var handler = new ChangePartsEventWithArgument("CHANGE CUSTOM DATA VALUE", x => seen = x);
            var change = ExternalEvent.Create(handler);
            // The argument is set before Raise; the action receives it only when the event runs on
            // idling.
            handler.Argument = "12";
            change.Raise();
            host.RaiseIdling();
            Assert.Equal("12", seen);

            // An exception thrown by the action stays inside Execute and does not reach the
            // caller.
            var failing = new ChangePartsEvent("SELECT ITEMS", () => throw new InvalidOperationException());
            Assert.Null(Record.Exception(() => failing.Execute(new UIApplication(VMREVIT.APP))));
        }
    }
}

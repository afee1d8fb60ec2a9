/*
 * Tests for the add-in's view, numbering, package, assembly, schedule and sheet code, run against
 * the test host's in-memory Revit model. Most tests build a fresh document with NewModel and add
 * pipework parts with Pipe. They then either run an IExternalCommand through Run with a chosen
 * selection, or call the package, view and parameter helpers directly. NewPackage and NewAssembly
 * build the fixtures, and Number and Tags read back what the code wrote.
 * PackageMethods.NextPackage is static state shared by every test: NewPackage sets and advances
 * it, so each test that depends on it sets it first. Persisted settings that a test changes are
 * put back in finally blocks.
 */
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELVANOR.Properties;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The VIEW, NUMBER, PACKAGE (and off-ribbon assembly), SCHEDULE, SHEETS and colorize jobs,
    /// each through the first of its own methods that runs without WPF.
    /// </summary>
    public class PackageTests
    {
        /// <summary>
        /// One PackageType object per kind, used throughout the file. "PACKAGE" selects parameter
        /// packages and the parameter that Number reads. "ASSEMBLY" selects packages backed by
        /// assembly instances, whose number is the assembly's type name.
        /// </summary>
        private static readonly PackageType PackageT = new PackageType("PACKAGE");
        private static readonly PackageType AssemblyT = new PackageType("ASSEMBLY");

        // An open project with the VM parameters bound and a plan view active.
        private static Document NewModel()
        {
            var doc = TestHost.NewDocument();
            // The plan view is made active because the commands and several ViewMethods calls
            // below work on doc.ActiveView, such as hiding, overrides and filters.
            doc.ActiveView = doc.AddElement(new ViewPlan());
            // Binds the VM parameters, so that GetParameterForElement in Number and Tags finds a
            // parameter on each part.
            VMParameters.InitializeVmParameters();
            return doc;
        }

        /// <summary>
        /// The custom id defaults to 0. Only the end-coupling test passes another value.
        /// </summary>
        private static FabricationPart Pipe(Document doc, int itemCustomId = 0) =>
            doc.AddElement(new FabricationPart { ItemCustomId = itemCustomId, Category = Category.GetCategory(doc, BuiltInCategory.OST_FabricationPipework) });

        /// <summary>
        /// An element outside any package of this type reads as "", which is what the clearing
        /// tests compare against.
        /// </summary>
        private static string Number(Element e, PackageType type) => VMParameters.GetStringValue(type.GetParameterForElement(e));

        private static Result Run(IExternalCommand command, Document doc, params Element[] selected)
        {
            // The selection is set on the UI document before Execute runs. When no elements are
            // passed it is set to an empty list, so a command sees nothing selected.
            var ui = new UIApplication(doc.Application);
            ui.ActiveUIDocument.Selection.SetElementIds(selected.Select(e => e.Id).ToList());
            string message = "";
            // The message and element set are fresh and empty. Only the returned Result reaches
            // the caller.
            return command.Execute(new ExternalCommandData(ui), ref message, new ElementSet());
        }

        // A parameter package made as CREATE PACKAGE makes it.
        private static List<FabricationPart> NewPackage(Document doc, string number, int count)
        {
            var parts = Enumerable.Range(0, count).Select(_ => Pipe(doc)).ToList();
            // CreateFromSelection takes the package number from NextPackage and then advances it.
            // After this call NextPackage is past the given number; for example, SP-1 leaves SP-2.
            PackageMethods.NextPackage = number;
            Package.CreateFromSelection(PackageT, parts.Cast<Element>().ToList(), null);
            return parts;
        }

        // An assembly whose members carry its name, as Revit shows it on them.
        private static AssemblyInstance NewAssembly(Document doc, string name, params Element[] members)
        {
            var assembly = AssemblyInstance.Create(doc, members.Select(e => e.Id).ToList(), members[0].Category.Id);
            // This is the name that ReNumber overwrites and that assembly creation must avoid:
            // with A1 taken, the next free name is A2.
            assembly.AssemblyTypeName = name;
            foreach (var e in members)
                e.AddParameter(new Parameter(new InternalDefinition("ASSEMBLY CODE", BuiltInParameter.ELEM_ASSEMBLY_CODE_PARAM), StorageType.String)).Set(name);
            return assembly;
        }

        #region VIEW

        [Fact]
        public void ShowHiddenElementsUnhidesWhatTheActiveViewHides()
        {
            var doc = NewModel();
            var pipe = Pipe(doc);
            doc.ActiveView.HideElements(new List<ElementId> { pipe.Id });

            // No elements are selected, yet the command succeeds. It unhides from the active view,
            // not from the selection.
            Assert.Equal(Result.Succeeded, Run(new ShowHiddenElementsCommand(), doc));

            Assert.False(pipe.IsHidden(doc.ActiveView));
        }

        [Fact]
        public void ClearGraphicOverridesClearsOnlyTheSelectedElements()
        {
            var doc = NewModel();
            var (selected, other) = (Pipe(doc), Pipe(doc));
            // Both parts get an override with a valid projection line colour first. The command
            // can then only clear, and the unselected part shows what it left alone.
            ViewMethods.SetGraphicsOverride(new List<Element> { selected, other }, true, false, false);

            Run(new ClearElementGraphicOverridesCommand(), doc, selected);

            Assert.False(doc.ActiveView.GetElementOverrides(selected.Id).ProjectionLineColor.IsValid);
            Assert.True(doc.ActiveView.GetElementOverrides(other.Id).ProjectionLineColor.IsValid);
        }

        [Fact]
        public void ApplyGraphicSpecsTakesStaleVmFiltersOffAndLeavesOthers()
        {
            var doc = NewModel();
            TestHost.NewConfiguration(doc).Services.Add(new FabricationService { Name = "Hvac: Supply Air", ServiceId = 1 });
            var services = new List<VMRDBService> { TestHost.BareService(1) };
            var cats = new List<ElementId> { new ElementId(BuiltInCategory.OST_FabricationPipework) };
            // "VM OLD SERVICE" matches no loaded service, and "VM SUPPLYAIR" matches the service
            // "Hvac: Supply Air". "USER" has no VM prefix, so the VM cleanup must ignore it.
            var stale = ParameterFilterElement.Create(doc, "VM OLD SERVICE", cats, null);
            var kept = ParameterFilterElement.Create(doc, "VM SUPPLYAIR", cats, null);
            var user = ParameterFilterElement.Create(doc, "USER", cats, null);
            doc.ActiveView.AddFilter(stale.Id);
            doc.ActiveView.AddFilter(kept.Id);
            doc.ActiveView.AddFilter(user.Id);

            // Taking the VM filters off the view comes first; deleting abandoned rule filters from
            // the document comes second. Afterwards only USER stays on the view, while the kept
            // filter still exists in the document.
            ApplyGraphicSpecs.ClearVmViewFilters(doc.ActiveView);
            ApplyGraphicSpecs.ClearAbandonedVmRuleFilters(services, new List<WELVANORGraphicSpec>());

            Assert.Equal(new[] { user.Id }, doc.ActiveView.GetFilters());
            Assert.Null(doc.GetElement(stale.Id));
            // The loaded service's filter stays in the document and is taken again.
            Assert.Equal(new[] { kept }, ApplyGraphicSpecs.CreateVmRuleFilters(services, new List<WELVANORGraphicSpec>()));
        }

        [Fact]
        public void ApplyGraphicSpecsMakesOneFilterForServicesOfTheSameName()
        {
            var doc = NewModel();
            var config = TestHost.NewConfiguration(doc);
            config.Services.Add(new FabricationService { Name = "Hvac: Supply", ServiceId = 1 });
            config.Services.Add(new FabricationService { Name = "Plumbing:Supply", ServiceId = 2 });

            // "Hvac: Supply" and "Plumbing:Supply" both map to the name VM SUPPLY. The returned
            // list has one entry per service, but the document holds a single filter element.
            var filters = ApplyGraphicSpecs.CreateVmRuleFilters(new List<VMRDBService> { TestHost.BareService(1), TestHost.BareService(2) }, new List<WELVANORGraphicSpec>());

            Assert.Equal(2, filters.Count);
            Assert.Equal("VM SUPPLY", Assert.Single(doc.Elements.OfType<ParameterFilterElement>()).Name);
        }

        [Fact]
        public void ColorizeGivesEachGroupItsOwnColourAndQcRed()
        {
            var doc = NewModel();
            var (a1, a2, b, qc) = (Pipe(doc), Pipe(doc), Pipe(doc), Pipe(doc));

            // Each SetGraphicsOverride call gives its whole list one colour, and a second call
            // picks a different one. SetRed always gives pure red.
            ViewMethods.SetGraphicsOverride(new List<Element> { a1, a2 }, true, false, false);
            ViewMethods.SetGraphicsOverride(new List<Element> { b }, true, false, false);
            ViewMethods.SetRed(new List<Element> { qc }, true, false);

            Color Of(Element e) => doc.ActiveView.GetElementOverrides(e.Id).ProjectionLineColor;
            // Colours are compared channel by channel as tuples, not as Color objects.
            Assert.Equal((Of(a1).Red, Of(a1).Green, Of(a1).Blue), (Of(a2).Red, Of(a2).Green, Of(a2).Blue));
            Assert.NotEqual((Of(a1).Red, Of(a1).Green, Of(a1).Blue), (Of(b).Red, Of(b).Green, Of(b).Blue));
            Assert.Equal((255, 0, 0), (Of(qc).Red, Of(qc).Green, Of(qc).Blue));
        }

        #endregion

        #region NUMBER

        [Theory]
        [InlineData("IGNORED", "SPECIFICATION,LENGTH")]
        [InlineData("DESCENDING", "LENGTH,SERVICE")]
        public void NumberSortOrderIsSavedAndAppliedLowestPriorityFirst(string serviceOption, string highestTwo)
        {
            // NumberSettings.Default is persisted, so the original sort order and service option
            // are saved here and restored in finally.
            var s = NumberSettings.Default;
            string order = s.SortOrder, option = s.ServiceOption;
            try
            {
                s.ServiceOption = serviceOption;
                // With an empty saved order, Deserialize builds the default priority list, which
                // the test then edits like the sort window does.
                s.SortOrder = "";
                var priority = PartNumberSortPriority.Deserialize();
                // The sort window moves LENGTH to the top and saves the order as XML on closing.
                var length = priority.SortingParameters.Single(p => p.Name == "LENGTH");
                priority.SortingParameters.Remove(length);
                priority.SortingParameters.Insert(0, length);
                // The order saved with LENGTH moved to the top is read back again.
                // GetSortingParameters lists the lowest priority first, so CONNECTOR TYPE comes
                // first and the highest priorities come last.
                s.SortOrder = priority.Serialize();

                var applied = PartNumberSortPriority.Deserialize().GetSortingParameters();

                Assert.Equal("CONNECTOR TYPE", applied.First().Name);
                // With IGNORED, LENGTH is highest and SPECIFICATION second. With DESCENDING,
                // SERVICE is placed above even LENGTH, so the last two are LENGTH then SERVICE.
                Assert.Equal(highestTwo, string.Join(",", applied.TakeLast(2).Select(p => p.Name)));
            }
            finally { s.SortOrder = order; s.ServiceOption = option; }
        }

        [Theory]
        [InlineData("P-09A", "P-10A")]
        [InlineData("AB", "AB 1")]
        public void NextPackageNumberRaisesTheFirstRunOfDigits(string current, string next)
        {
            PackageMethods.NextPackage = current;
            // Only the first run of digits changes, and its width is kept: "09" becomes "10"
            // inside P-09A. With no digits at all, " 1" is appended. The new value is both
            // returned and stored.
            Assert.Equal(next, PackageMethods.IncrementNextPackage());
            Assert.Equal(next, PackageMethods.NextPackage);
        }

        [Fact]
        public void RenumberPackagesNumbersTheSelectedPackagesInTurn()
        {
            var doc = NewModel();
            var a = NewPackage(doc, "A1", 2);
            var b = NewPackage(doc, "B1", 1);

            // As RenumberPackages: the packages of the selection, renamed from the starting name.
            var packages = Package.GetPackagesFromElements(PackageT, new List<Element> { a[0], b[0] });
            PackageMethods.NextPackage = "P1";
            // Each package takes the current NextPackage before it is advanced. A (two parts) gets
            // P1 and B gets P2.
            foreach (var package in packages) { package.ReNumber(PackageMethods.NextPackage); PackageMethods.IncrementNextPackage(); }

            Assert.Equal(new[] { "P1", "P1", "P2" }, a.Concat(b).Select(e => Number(e, PackageT)));
        }

        [Fact]
        public void RenumberAssembliesRenamesTheSelectedAssemblies()
        {
            var doc = NewModel();
            var assembly = NewAssembly(doc, "OLD", Pipe(doc), Pipe(doc));

            // All the assembly's members resolve to the single assembly package, and renumbering
            // it renames the assembly type.
            var packages = Package.GetPackagesFromElements(AssemblyT, assembly.GetElements());
            packages.Single().ReNumber("S1");

            Assert.Equal("S1", assembly.AssemblyTypeName);
        }

        #endregion

        #region PACKAGE

        [Fact]
        public void CreatePackageNumbersTheSelectionAndAdvancesTheNextNumber()
        {
            var doc = NewModel();

            var parts = NewPackage(doc, "SP-1", 2);

            Assert.All(parts, p => Assert.Equal("SP-1", Number(p, PackageT)));
            // Creating a package writes the number both to the VM parameter and to the part's
            // SpoolName.
            Assert.All(parts, p => Assert.Equal("SP-1", p.SpoolName));
            Assert.Equal("SP-2", PackageMethods.NextPackage);
        }

        [Fact]
        public void PickPackageFollowsThePackageSettingsForTapsAndEndCouplings()
        {
            var doc = NewModel();
            var straight = Pipe(doc);
            straight.Button = new FabricationServiceButton { IsStraight = true };
            var tap = Pipe(doc);
            // The straight has a curve connector joined to the tap, so the tap is reached through
            // the straight and is not in the picked list.
            straight.ConnectorManager.AddConnector(new Connector { ConnectorType = ConnectorType.Curve })
                .ConnectTo(tap.ConnectorManager.AddConnector(new Connector()));
            var openCoupling = Pipe(doc, 522);
            // The coupling's only connector is left unconnected.
            openCoupling.ConnectorManager.AddConnector(new Connector());
            // This part already belongs to X1 before the path pick runs.
            var packaged = NewPackage(doc, "X1", 1)[0];

            var s = PackageSettings.Default;
            bool taps = s.IncludeTaps, couplings = s.ExcludeEndCouplings;
            try
            {
                // As the PACKAGE SETTINGS window sets them.
                s.IncludeTaps = s.ExcludeEndCouplings = true;
                PackageMethods.NextPackage = "P1";
                Package.CreateFromPath(PackageT, new List<Element> { straight, openCoupling, packaged }, null);
            }
            finally { s.IncludeTaps = taps; s.ExcludeEndCouplings = couplings; }

            // The tap follows its straight into P1 and the unconnected coupling is left out. The
            // part already packaged keeps X1 and is not renumbered.
            Assert.Equal(new[] { "P1", "P1", "", "X1" }, new Element[] { straight, tap, openCoupling, packaged }.Select(e => Number(e, PackageT)));
        }

        [Fact]
        public void AddToPackageGivesTheNewElementsThePickedPackagesNumber()
        {
            var doc = NewModel();
            var member = NewPackage(doc, "P7", 1)[0];
            var added = Pipe(doc);

            // The picked member's package name is looked up first. GetFromNumber then finds the
            // whole package by that name before AddElements runs.
            string name = PackageMethods.GetPackageNamesFromElements(new List<Element> { member }, PackageT).Single();
            Package.GetFromNumber(PackageT, name).AddElements(new List<Element> { added });

            Assert.Equal("P7", Number(added, PackageT));
        }

        [Fact]
        public void RemoveFromPackageClearsOnlyTheRemovedElements()
        {
            var doc = NewModel();
            var parts = NewPackage(doc, "P3", 2);

            foreach (string name in PackageMethods.GetPackageNamesFromElements(new List<Element> { parts[0] }, PackageT))
                Package.GetFromNumber(PackageT, name).RemoveElements(new List<Element> { parts[0] });

            // Only the removed part loses its number and spool name. Its partner stays in P3.
            Assert.Equal(new[] { "", "P3" }, parts.Select(p => Number(p, PackageT)));
            Assert.Equal("", parts[0].SpoolName);
        }

        [Fact]
        public void SelectPackageFindsEveryMemberFromOneSelectedElement()
        {
            var doc = NewModel();
            var parts = NewPackage(doc, "P4", 3);
            NewPackage(doc, "P5", 1);

            // One selected member is enough to find the package with all three parts. The separate
            // P5 package is not included.
            var package = Package.GetPackagesFromElements(PackageT, new List<Element> { parts[1] }).Single();

            // Ids are compared after sorting by value, since the member order is not fixed.
            Assert.Equal(parts.Select(p => p.Id).OrderBy(i => i.Value), package.Elements.Select(e => e.Id).OrderBy(i => i.Value));
        }

        [Fact]
        public void DeletePackageClearsEveryMember()
        {
            var doc = NewModel();
            var parts = NewPackage(doc, "P6", 2);

            // Clear empties the number on every member, not just on the element used to find the
            // package.
            foreach (var package in Package.GetPackagesFromElements(PackageT, new List<Element> { parts[0] }))
                package.Clear();

            Assert.All(parts, p => Assert.Equal("", Number(p, PackageT)));
        }

        [Fact]
        public void PackageSettingsOffersCustomVmParametersBoundToThePackageCategories()
        {
            // The document itself is not used; the call is made for the host state and parameter
            // binding it sets up.
            NewModel();
            // As CreateCustomVMPackageParameter makes "VM DUCT" for the name "DUCT".
            var duct = new VMParameter("VM DUCT", VMParameter.GenerateGUIDWithString("VM DUCT"), PackageType.ForgeType, PackageType.Categories, true);
            // The parameter takes a GUID generated from its name and is bound to PackageType's
            // categories, as the custom package parameter is.
            duct.EnsureParameterExistsWithTransaction();

            // The custom parameter is listed after the built-in names, without its "VM " prefix.
            Assert.Equal(new[] { "PACKAGE", "SUBPACKAGE", "ASSEMBLY", "SUBASSEMBLY", "DUCT" }, PackageType.GetVMPackageParameterNames());
            Assert.Equal(duct.GetParameterElement().Id, new PackageType("DUCT").GetParameterElementId());
        }

        #endregion

        #region ASSEMBLY (off the ribbon)

        [Fact]
        public void CreateAssemblyNamesTheAssemblyWithTheNextFreeName()
        {
            var doc = NewModel();
            NewAssembly(doc, "A1", Pipe(doc));
            var parts = new List<Element> { Pipe(doc), Pipe(doc) };

            // A1 is already taken by the existing assembly, so creation moves on to A2. It uses A2
            // both for the assembly type and for the package number.
            PackageMethods.NextPackage = "A1";
            var package = Package.CreateFromSelection(AssemblyT, parts, null);

            Assert.Equal("A2", package.AssemblyInstance.AssemblyTypeName);
            Assert.Equal("A2", package.Number);
            Assert.All(parts, p => Assert.Equal(package.AssemblyInstance.Id, p.AssemblyInstanceId));
        }

        [Fact]
        public void PickAssemblyLeavesOutPartsAlreadyInAnAssembly()
        {
            var doc = NewModel();
            var inOther = Pipe(doc);
            var other = NewAssembly(doc, "A1", inOther);
            var free = Pipe(doc);

            PackageMethods.NextPackage = "B1";
            // The part already in assembly A1 is skipped and stays there. Only the free part joins
            // the new assembly.
            var package = Package.CreateFromPath(AssemblyT, new List<Element> { free, inOther }, null);

            Assert.Equal(new[] { free.Id }, package.AssemblyInstance.GetMemberIds());
            Assert.Equal(other.Id, inOther.AssemblyInstanceId);
        }

        [Fact]
        public void AddToAssemblyMovesTheElementsIntoThePickedAssembly()
        {
            var doc = NewModel();
            var member = Pipe(doc);
            var target = NewAssembly(doc, "A1", member);
            var moved = Pipe(doc);
            var source = NewAssembly(doc, "A2", moved, Pipe(doc));

            string name = PackageMethods.GetPackageNamesFromElements(new List<Element> { member }, AssemblyT).Single();
            // AddElements takes the part out of source assembly A2 and puts it into target A1.
            Package.GetFromNumber(AssemblyT, name).AddElements(new List<Element> { moved });

            Assert.Equal(target.Id, moved.AssemblyInstanceId);
            Assert.DoesNotContain(moved.Id, source.GetMemberIds());
        }

        [Fact]
        public void RemoveFromAssemblyTakesOnlyTheRemovedElementsOut()
        {
            var doc = NewModel();
            var (removed, kept) = (Pipe(doc), Pipe(doc));
            var assembly = NewAssembly(doc, "A1", removed, kept);

            // The assembly package is found by the name "A1" alone, and removing one part leaves
            // the other as the only member.
            Package.GetFromNumber(AssemblyT, "A1").RemoveElements(new List<Element> { removed });

            Assert.Equal(new[] { kept.Id }, assembly.GetMemberIds());
        }

        [Fact]
        public void DeleteAssemblyDisassemblesIt()
        {
            var doc = NewModel();
            var part = Pipe(doc);
            var assembly = NewAssembly(doc, "A1", part, Pipe(doc));

            // For assemblies, Clear disassembles: the instance is removed from the document and
            // its members point to no assembly.
            foreach (var package in Package.GetPackagesFromElements(AssemblyT, assembly.GetElements()))
                package.Clear();

            Assert.Null(doc.GetElement(assembly.Id));
            Assert.Equal(ElementId.InvalidElementId, part.AssemblyInstanceId);
        }

        #endregion

        #region SCHEDULE

        // A schedule made as CREATE SCHEDULE makes it, from a template of the pipework category.
        private static ViewSchedule NewVmSchedule(Document doc, string name, params Element[] elements)
        {
            // The pipework template is made once per document. Tests that create two schedules
            // reuse it instead of adding a second template of the same name.
            if (!doc.Elements.OfType<ViewSchedule>().Any(v => v.IsTemplate))
            {
                var template = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_FabricationPipework));
                template.IsTemplate = true;
                template.Name = "PIPE TEMPLATE";
            }
            // The setting refers to the template by name, so it must match the name given above.
            var setting = new VDCScheduleSetting { Template = "PIPE TEMPLATE", Title = name };
            var schedule = ViewMethods.CreateSchedule(name, setting);
            // Tags the given elements with this schedule's name. The schedule's hidden field then
            // uses these tags to pick its rows.
            VMParameters.SetVmScheduleParameter(schedule, elements.ToList());
            return schedule;
        }

        /// <summary>
        /// Tags are stored as upper-case schedule names in brackets, joined with ";" when an
        /// element sits in several schedules.
        /// </summary>
        private static string Tags(Element e) => VMParameters.GetStringValue(VMParameters.VmSchedule().GetParameterForElement(e));

        [Fact]
        public void CreateScheduleTagsTheElementsAndDrivesAHiddenTagField()
        {
            var doc = NewModel();
            var pipe = Pipe(doc);

            var schedule = NewVmSchedule(doc, "Run 1", pipe);

            // The name "Run 1" is stored upper-cased as "[RUN 1]".
            Assert.Equal("[RUN 1]", Tags(pipe));
            var field = schedule.GetFields().Single(f => f.ParameterId == VMParameters.VmSchedule().GetParameterElement().Id);
            Assert.True(field.IsHidden);
            Assert.True(ViewMethods.ScheduleIsVmCompatible(schedule));
        }

        [Fact]
        public void AddToScheduleOffersTheAddInsOwnScheduleAndTagsTheElements()
        {
            var doc = NewModel();
            NewVmSchedule(doc, "RUN 1", Pipe(doc));
            NewVmSchedule(doc, "RUN 2", Pipe(doc));
            var added = Pipe(doc);
            VMParameters.SetVmScheduleParameterForElements(new List<Element> { added }, "RUN 2");

            // Both VM schedules are offered, even the one the element already belongs to.
            Assert.Equal(new[] { "RUN 1", "RUN 2" }, ViewMethods.GetValidVMScheduleNames(new List<Element> { added }));
            // The call returns 1 for the one element changed. The new tag is appended after the
            // existing one.
            Assert.Equal(1, VMParameters.SetVmScheduleParameterForElements(new List<Element> { added }, "RUN 1"));
            Assert.Equal("[RUN 2];[RUN 1]", Tags(added));
        }

        [Fact]
        public void RemoveFromScheduleDropsOnlyThatSchedulesTag()
        {
            var doc = NewModel();
            var pipe = Pipe(doc);
            NewVmSchedule(doc, "RUN 1", pipe);
            var schedule = NewVmSchedule(doc, "RUN 2", pipe);

            // Removing returns the count of elements changed, which is 1 here. Only the [RUN 2]
            // tag goes, so [RUN 1] stays.
            Assert.Equal(1, VMParameters.ClearVmScheduleParameterValueForElements(new List<Element> { pipe }, schedule.Name));

            Assert.Equal("[RUN 1]", Tags(pipe));
        }

        [Fact]
        public void AScheduleWithoutTheTagFilterIsNotVmDriven()
        {
            var doc = NewModel();
            var schedule = ViewSchedule.CreateSchedule(doc, new ElementId(BuiltInCategory.OST_FabricationPipework));
            // The tag field alone does not make a schedule VM-driven.
            var field = schedule.Definition.AddField(ScheduleFieldType.Instance, VMParameters.VmSchedule().GetParameterElement().Id);
            Assert.False(ViewMethods.ScheduleIsVmCompatible(schedule));

            // A BeginsWith filter on that field is not enough either.
            schedule.Definition.AddFilter(new ScheduleFilter { FieldId = field.FieldId, FilterType = ScheduleFilterType.BeginsWith });
            Assert.False(ViewMethods.ScheduleIsVmCompatible(schedule));
        }

        #endregion

        #region SHEETS

        [Fact]
        public void CreateSheetsNumbersPackageSheetsUniquelyAndPlacesTheSchedule()
        {
            var doc = NewModel();
            var pipe = NewPackage(doc, "P1", 1)[0];
            var settings = new VDCSheetSettings { Title = "SPOOL", Prefix = "M", Suffix = "X" };

            // The sheet name comes from the setting's Title. The number joins the prefix, package
            // name and suffix with spaces.
            var first = ViewMethods.CreateSheet("P1", ElementId.InvalidElementId, settings);
            // The second sheet for the same package gets " (2)" so that its number stays unique.
            var second = ViewMethods.CreateSheet("P1", ElementId.InvalidElementId, settings);
            second.Outline = new BoundingBoxUV { Max = new UV(2, 1) };
            var schedule = NewVmSchedule(doc, "P1", pipe);
            // Worked example: the outline runs to (2, 1) and the location is TOP LEFT. The 6"
            // offset is 0.5 ft, so the schedule lands at X 0.5 and at the top edge, Y 1.0.
            ViewMethods.PlaceSchedule(second, new SheetOutline(second), schedule, new VDCScheduleSetting { Location = "TOP LEFT", XOffset = 6 });

            Assert.Equal(("SPOOL", "M P1 X"), (first.Name, first.SheetNumber));
            Assert.Equal("M P1 X (2)", second.SheetNumber);
            var placed = doc.Elements.OfType<ScheduleSheetInstance>().Single();
            Assert.Equal(0.5, ((LocationPoint)placed.Location).Point.X, 6);
            Assert.Equal(1.0, ((LocationPoint)placed.Location).Point.Y, 6);
        }

        [Fact]
        public void PackageViewsAreFilteredToTheirPackageUnlessTheirTemplateControlsFilters()
        {
            var doc = NewModel();
            var template = doc.AddElement(new ViewPlan { IsTemplate = true });
            // This view's template controls all of its parameters, filters included, so the
            // package filter is not applied to it.
            var keptTemplate = doc.AddElement(new ViewPlan { ViewTemplateId = template.Id });
            var noTemplate = doc.AddElement(new ViewPlan());

            ViewMethods.ApplyParameterViewFilter(keptTemplate, PackageT, "P1");
            ViewMethods.ApplyParameterViewFilter(noTemplate, PackageT, "P1");

            Assert.Empty(keptTemplate.GetFilters());
            // The view without a template gets a filter named "VM" plus the package number.
            Assert.Equal("VM P1", doc.GetElement(noTemplate.GetFilters().Single()).Name);
            // A template that leaves filters to its views lets the view take the package filter.
            template.SetNonControlledTemplateParameterIds(new List<ElementId> { new ElementId(BuiltInParameter.VIS_GRAPHICS_FILTERS) });
            ViewMethods.ApplyParameterViewFilter(keptTemplate, PackageT, "P1");
            // Once filters are left to the view, it takes the same filter element the other view
            // already has, not a new one.
            Assert.Equal(noTemplate.GetFilters(), keptTemplate.GetFilters());
        }

        // A scope box's edges, as Revit gives its geometry.
        private class ScopeBox : Element
        {
            /// <summary>
            /// The test host's scope box returns these fixed edges as its geometry, whatever
            /// options are asked for.
            /// </summary>
            public readonly GeometryElement Edges = new GeometryElement();
            public override GeometryElement get_Geometry(Options options) => Edges;
        }

        [Fact]
        public void TopSectionOfARaisedTurnedScopeBoxLooksDownFromItsTop()
        {
            var box = new ScopeBox();
            // The box is turned 30 degrees about Z so that it is not aligned with the axes.
            var turn = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 6);
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 2, 0), new XYZ(0, 2, 0) }.Select(turn.OfPoint).ToList();
            // The 4 by 2 outline is repeated at z 10 and z 14, giving the bottom and top edges of
            // a raised box.
            foreach (double z in new[] { 10.0, 14.0 })
                for (int i = 0; i < 4; i++)
                    box.Edges.Objects.Add(Line.CreateBound(corners[i] + new XYZ(0, 0, z), corners[(i + 1) % 4] + new XYZ(0, 0, z)));

            var section = ViewMethods.GetSectionBoxFromScopeBox(box, "TOP");

            // A TOP section has its origin at the box's top height, 14, and looks down along
            // negative Z.
            Assert.Equal(14, section.Transform.Origin.Z, 6);
            Assert.True(section.Transform.BasisZ.IsAlmostEqualTo(-XYZ.BasisZ));
        }

        [Fact]
        public void SavedSheetSettingsWithoutASheetTypeLoadAsAssemblySheets()
        {
            var serializer = new DataContractSerializer(typeof(VDCSheetSettings));
            var stream = new MemoryStream();
            // SheetType is written as null, as settings saved without a sheet type would be.
            serializer.WriteObject(stream, new VDCSheetSettings { SheetType = null });
            stream.Position = 0;

            var loaded = (VDCSheetSettings)serializer.ReadObject(stream);

            // Loading fills in "ASSEMBLY" where the saved value was null.
            Assert.Equal("ASSEMBLY", loaded.SheetType);
        }

        #endregion
    }
}

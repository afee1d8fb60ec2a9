/*
 * Checks the VM parameter binding, the parameter and point writing, the ribbon toggles, the export
 * and fab status, the QC flags and the view-filter list of the add-in. Every test starts from
 * NewDocument and then adds ducts or fabrication parts through Add, whose connector frames come
 * from the end pairs Run builds, so the expected numbers in the asserts follow from those frames
 * and AddDuct's 10 ft length. Commands run through Run(IExternalCommand) on VMREVIT.APP. Tests
 * that change Settings, PointSettings or QCSettings put the old values back in finally blocks,
 * because those Default instances are shared by every test.
 */
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using WELVANOR.Properties;
using Settings = WELVANOR.Properties.Settings;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The POINTS, VM DATA, EXPORT, QC and FILTER jobs and the VM parameters they rest on.
    /// </summary>
    public class DataTests
    {
        #region SETUP
        /// <summary>
        /// A document with a named fabrication configuration (AutoParameter needs one), and the
        /// updater that VMTransaction pauses registered, as ApplicationInitialized leaves it.
        /// </summary>
        private static Document NewDocument()
        {
            Document doc = TestHost.NewDocument();
            TestHost.NewConfiguration(doc);
            // Reflection reads the private static MEPElementUpdater field of VMMonitor. While it
            // is null, the UI application is created if absent and VMMonitor.Initialize runs. Once
            // the field is set, later documents skip this block, so Initialize runs at most once
            // per field state.
            if (typeof(VMMonitor).GetField("MEPElementUpdater", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
            {
                VMREVIT.UICAPP ??= new UIControlledApplication("2026");
                VMMonitor.Initialize();
            }
            return doc;
        }

        /// <summary>
        /// Adds the element with one rectangular end connector (1 x 0.5) per end, its Z axis
        /// pointing out along the end's direction and its Y axis along ProfileY (up by default).
        /// </summary>
        private static T Add<T>(Document doc, T element, BuiltInCategory category, (XYZ Origin, XYZ Out)[] ends, XYZ ProfileY = null) where T : Element
        {
            element.Category = doc.Settings.Categories.get_Item(category);
            doc.AddElement(element);
            // Fabrication parts and MEP curves expose ConnectorManager on different types, so the
            // element is split by kind. The cast through object lets a generic T be cast to
            // MEPCurve, and any other element type throws InvalidCastException here.
            ConnectorManager manager = element is FabricationPart part ? part.ConnectorManager : ((MEPCurve)(object)element).ConnectorManager;
            for (int i = 0; i < ends.Length; i++)
            {
                // Without ProfileY the profile's Y axis is world Z, so the 0.5 height of each
                // connector stands vertical.
                XYZ y = ProfileY ?? XYZ.BasisZ;
                Transform cs = Transform.Identity;
                // BasisX = Y × Z completes a right-handed frame. For AddDuct's first end, Out is
                // -X and Y is +Z, so X = Z × (-X) = -Y. At the second end, Out is +X and X = Z × X
                // = +Y.
                cs.Origin = ends[i].Origin; cs.BasisZ = ends[i].Out; cs.BasisY = y; cs.BasisX = y.CrossProduct(ends[i].Out);
                // Connector Id and FabricationIndex both take the end's position in ends, and the
                // point asserts read end 0 as C1 and end 1 as C2. The width of 1 is what VmC2Width
                // later reads back.
                Connector connector = manager.AddConnector(new Connector { Id = i, Origin = ends[i].Origin, CoordinateSystem = cs, Shape = ConnectorProfileType.Rectangular, Width = 1, Height = 0.5 });
                connector.GetFabricationConnectorInfo().FabricationIndex = i;
            }
            return element;
        }

        /// <summary>
        /// A run from A to B; its ends face away from each other.
        /// </summary>
        private static (XYZ, XYZ)[] Run(XYZ A, XYZ B) => new[] { (A, (A - B).Normalize()), (B, (B - A).Normalize()) };

        /// <summary>
        /// Location and connectors agree: Run(0, (10, 0, 0)) gives (origin, -X) and ((10, 0, 0),
        /// +X), so the centreline length is 10 and C2 sits at x = 10.
        /// </summary>
        private static Duct AddDuct(Document doc) =>
            Add(doc, new Duct { Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) }, BuiltInCategory.OST_DuctCurves, Run(XYZ.Zero, new XYZ(10, 0, 0)));

        /// <summary>
        /// The straight and hanger flags land on the button, and hanger also decides the category:
        /// hangers go to OST_FabricationHangers, everything else to ductwork.
        /// </summary>
        private static FabricationPart AddPart(Document doc, (XYZ, XYZ)[] ends, bool straight = true, bool hanger = false, XYZ ProfileY = null) =>
            Add(doc, new FabricationPart { Button = new FabricationServiceButton { IsStraight = straight, IsAHanger = hanger } },
                hanger ? BuiltInCategory.OST_FabricationHangers : BuiltInCategory.OST_FabricationDuctwork, ends, ProfileY);

        /// <summary>
        /// Each command gets a fresh UIApplication over VMREVIT.APP and an empty element set. The
        /// message it writes back is dropped; only the Result is returned.
        /// </summary>
        private static Result Run(IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData(new UIApplication(VMREVIT.APP)), ref message, new ElementSet());
        }

        /// <summary>
        /// Replaces the document's UI selection with exactly these elements, which the
        /// selected-update commands act on.
        /// </summary>
        private static void Select(Document doc, params Element[] elements) =>
            new UIDocument(doc).Selection.SetElementIds(elements.Select(x => x.Id).ToList());

        /// <summary>
        /// Unlike Text, the parameter is dereferenced with no null check, so an unbound parameter
        /// fails the test with an exception rather than giving a value.
        /// </summary>
        private static double Value(VMParameter parameter, Element element) => parameter.GetParameterForElement(element).AsDouble();

        /// <summary>
        /// An unbound parameter and an unset string both read as "", which lets the QC asserts
        /// expect "" when no flag was written.
        /// </summary>
        private static string Text(VMParameter parameter, Element element) => parameter.GetParameterForElement(element)?.AsString() ?? "";
        #endregion

        #region VM PARAMETERS
        [Fact]
        public void InitializeVmParameters_BindsEveryParameterAndKeepsOnlyLoadedCustomData()
        {
            Document doc = NewDocument();
            FabricationConfiguration config = doc.FabConfig();
            // Custom data 9 exists only long enough for its VM CD OLD parameter to be created.
            // Removing it afterwards means the initialize below must drop that parameter.
            config.PartCustomData[9] = ("OLD", FabricationCustomDataType.Text);
            VMParameters.VmCustomData(new WELVANORCustomData(9)).EnsureParameterExistsWithTransaction();
            config.PartCustomData.Remove(9);
            // Custom data 5 is loaded at initialize time, and its name appears upper case in the
            // bound name "VM CD WELD COUNT".
            config.PartCustomData[5] = ("Weld Count", FabricationCustomDataType.Integer);
            Duct duct = AddDuct(doc);
            FabricationPart part = AddPart(doc, Run(XYZ.Zero, XYZ.BasisX));

            // The count is taken between two initializations, so the final assert shows that a
            // second run binds no duplicate shared parameters.
            VMParameters.InitializeVmParameters();
            int count = doc.Elements.OfType<SharedParameterElement>().Count();
            VMParameters.InitializeVmParameters();

            Assert.NotNull(VMParameters.VmElevationLow().GetParameterForElement(duct));
            // VM NAME binds only to fabrication parts, while the elevation parameter also reaches
            // the plain duct.
            Assert.Null(VMParameters.VmName().GetParameterForElement(duct));
            Assert.NotNull(VMParameters.VmName().GetParameterForElement(part));
            Assert.True(VMParameters.VmCustomData(new WELVANORCustomData(5)).GetParameterForElement(part).Set(3));
            Assert.False(VMParameters.ParameterNameExists("VM CD OLD"));
            Assert.True(VMParameters.ParameterNameExists("VM CD WELD COUNT"));
            // Point parameters such as VM XYZ C1 X are not bound by this call; only
            // InitializeVmPointParameters adds them.
            Assert.False(VMParameters.ParameterNameExists("VM XYZ C1 X"));
            Assert.Equal(count, doc.Elements.OfType<SharedParameterElement>().Count());
        }

        /// <summary>
        /// The parameter update (UpdateSelected, UpdateWorkset, UpdateAll, the MAJ export). The
        /// duct comes first: here the part's update stops at its service, whose database entry
        /// needs WPF.
        /// </summary>
        [Fact]
        public void AutoParameter_WritesMepAndFabricationValues()
        {
            Document doc = NewDocument();
            VMParameters.InitializeVmParameters();
            Duct duct = AddDuct(doc);
            FabricationPart part = AddPart(doc, Run(XYZ.Zero, new XYZ(5, 0, 0)));
            part.ProductShortDescription = "Straight Duct";
            part.Size = "12x6";

            // The flag pair (true, false) writes the ordinary parameters only. The point tests use
            // (false, true) to write points alone.
            VMParameters.AutoParameter(MepElement.GetMepElements(new List<Element> { duct, part }), true, false, null);

            // The 10 is AddDuct's length. The width 1 is the connector width Add gives every end.
            Assert.Equal(10, Value(VMParameters.VmCenterLineLength(), duct), 6);
            Assert.Equal(1, Value(VMParameters.VmC2Width(), duct), 6);
            Assert.Equal(2, VMParameters.VmConnectorCount().GetParameterForElement(duct).AsInteger());
            // Boolean values are stored as upper-case text, and this duct lying along X reads
            // FALSE.
            Assert.Equal("FALSE", Text(VMParameters.VmIsRiser(), duct));
            Assert.Equal("HVAC", Text(VMParameters.VmDomain(), duct));
            // The description is written upper case, while the size keeps its case, "12x6".
            Assert.Equal("STRAIGHT DUCT", Text(VMParameters.VmName(), part));
            Assert.Equal("12x6", Text(VMParameters.VmSize(), part));
            // STRAIGHT follows from the IsStraight flag AddPart puts on the button by default.
            Assert.Equal("STRAIGHT", Text(VMParameters.VmItemType(), part));
        }
        #endregion

        #region POINTS AND TOGGLES
        /// <summary>
        /// Each ribbon toggle flips and saves only its own setting. The icon swap after it needs
        /// WPF, so here ShowPointsCommand stops before VMGraphicsServer.Toggle (tested below).
        /// </summary>
        [Theory]
        [InlineData(typeof(AutoVMPointCommand), nameof(Settings.AutoPointSetting))]
        [InlineData(typeof(ShowPointsCommand), nameof(Settings.ShowPointsSetting))]
        [InlineData(typeof(AutoVMDataCommand), nameof(Settings.AutoParameterSetting))]
        public void ToggleCommands_FlipTheirOwnSetting(Type command, string setting)
        {
            NewDocument();
            Settings settings = Settings.Default;
            // The indexer reads the setting named by the theory data, so one body serves all three
            // commands.
            bool before = (bool)settings[setting];
            // Snapshot of all three toggles, in a fixed order, for comparison after the command.
            bool[] others = new[] { settings.AutoPointSetting, settings.ShowPointsSetting, settings.AutoParameterSetting };
            try
            {
                Assert.Equal(Result.Succeeded, Run((IExternalCommand)Activator.CreateInstance(command)));
                Assert.Equal(!before, (bool)settings[setting]);
                // Zip pairs each setting with its snapshot. Exactly two unchanged, together with
                // the previous assert, means only the targeted setting flipped.
                Assert.Equal(2, new[] { settings.AutoPointSetting, settings.ShowPointsSetting, settings.AutoParameterSetting }.Zip(others).Count(x => x.First == x.Second));
            }
            finally
            {
                // Saving after restoring puts the persisted value back, so later tests and runs
                // see the original.
                settings[setting] = before;
                settings.Save();
            }
        }

        [Fact]
        public void VMGraphicsServer_Toggle_RegistersTheServerWhilePointsAreShown()
        {
            NewDocument();
            Settings settings = Settings.Default;
            (bool attacher, bool points) = (settings.AttacherSetting, settings.ShowPointsSetting);
            // The DirectContext3D service is a multi-server service, so active and registered
            // server ids can be checked separately.
            var service = (Autodesk.Revit.DB.ExternalService.MultiServerService)Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(
                Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.DirectContext3DService);
            try
            {
                // With the attacher setting held off, only the points setting differs between the
                // two Toggle calls.
                settings.AttacherSetting = false;
                settings.ShowPointsSetting = true;
                VMGraphicsServer.Toggle();
                Assert.NotNull(VMREVIT.GraphicsServer);
                Assert.Contains(VMREVIT.GraphicsServer.GetServerId(), service.GetActiveServerIds());

                settings.ShowPointsSetting = false;
                VMGraphicsServer.Toggle();
                Assert.Null(VMREVIT.GraphicsServer);
                // After the second Toggle, no registered server is a VMGraphicsServer, not just no
                // active one.
                Assert.DoesNotContain(service.GetRegisteredServerIds(), x => service.GetServer(x) is VMGraphicsServer);
            }
            finally
            {
                (settings.AttacherSetting, settings.ShowPointsSetting) = (attacher, points);
                // Toggle runs again after restoring, so the server state matches the restored
                // settings.
                VMGraphicsServer.Toggle();
            }
        }

        /// <summary>
        /// The update commands and UpdateAll's rule under its dialog: point updates add the point
        /// parameters first, parameter updates don't. The jobs' progress window stops their writing
        /// here, so the values go through AutoParameter without one, into what the job set up.
        /// </summary>
        [Theory]
        [InlineData(typeof(UpdateSelectedPointsCommand), true)]
        [InlineData(typeof(UpdateWorksetPointsCommand), true)]
        [InlineData(typeof(UpdateSelectedCommand), false)]
        [InlineData(typeof(UpdateWorksetCommand), false)]
        [InlineData(null, true)]
        [InlineData(null, false)]
        public void UpdateJobs_AddPointParametersOnlyForPointUpdates(Type command, bool points)
        {
            Document doc = NewDocument();
            Duct duct = AddDuct(doc);
            Select(doc, duct);

            if (command != null) { Assert.Equal(Result.Succeeded, Run((IExternalCommand)Activator.CreateInstance(command))); }
            else
            {
                // What UpdateAllCommand and UpdateAllPointsCommand run after their YES.
                VMParameters.InitializeVmParameters();
                // For the null cases the flags mirror the command pair: points true gives (false,
                // true), the point update, and points false gives (true, false), the parameter
                // update.
                VMParameters.UpdateAllMepElements(!points, points);
            }

            // Every path binds the ordinary VM parameters, while the C1 X point parameter exists
            // only after a point update.
            Assert.NotNull(VMParameters.VmElevationLow().GetParameterForElement(duct));
            Assert.Equal(points, VMParameters.VmPointC1X().GetParameterForElement(duct) != null);
            // The job leaves no transaction open on the document.
            Assert.False(doc.IsModifiable);

            // Writing with the same flags: a point update puts C2 at x = 10, a parameter update
            // gives the 10 ft centreline length.
            VMParameters.AutoParameter(new List<MepElement> { MepElement.GetMepElement(duct) }, !points, points, null);
            Assert.Equal(10, Value(points ? VMParameters.VmPointC2X() : VMParameters.VmCenterLineLength(), duct), 6);
        }

        [Fact]
        public void UpdateSelectedCommand_WithNothingSelectedOrPickedFails()
        {
            NewDocument();
            // With nothing selected and nothing picked, the command returns Failed.
            Assert.Equal(Result.Failed, Run(new UpdateSelectedCommand()));
        }

        [Fact]
        public void AutoParameter_WritesLayoutPointsAtC1MidpointAndC2()
        {
            Document doc = NewDocument();
            // Only the point parameters are bound here, and the call below writes points alone.
            VMParameters.InitializeVmPointParameters();
            Duct duct = AddDuct(doc);

            VMParameters.AutoParameter(new List<MepElement> { MepElement.GetMepElement(duct) }, false, true, null);

            // C1 faces -X with its profile's Y up, so A is half the height above and B half the
            // width towards -Y.
            Assert.Equal(0.25, Value(VMParameters.VmPointC1AZ(), duct), 6);
            Assert.Equal(-0.5, Value(VMParameters.VmPointC1BY(), duct), 6);
            // MP is the midpoint at x = 5, and MPC Z of -0.25 is half the 0.5 height below centre.
            // C2 is at x = 10, and its D point at Y 0.5 is half the 1 ft width along C2's frame X,
            // which is +Y.
            Assert.Equal(5, Value(VMParameters.VmPointMPX(), duct), 6);
            Assert.Equal(-0.25, Value(VMParameters.VmPointMPCZ(), duct), 6);
            Assert.Equal(10, Value(VMParameters.VmPointC2X(), duct), 6);
            Assert.Equal(0.5, Value(VMParameters.VmPointC2DY(), duct), 6);
        }

        [Fact]
        public void AutoParameter_HangerPointsGoToMidAndItsOtherEnds()
        {
            Document doc = NewDocument();
            VMParameters.InitializeVmPointParameters();
            // Three connectors: C1 at (1, 2, 3) facing down, and two upper ends at z = 8 facing
            // up. ProfileY along X keeps each frame's Y off the facing axis.
            FabricationPart hanger = AddPart(doc, new[] { (new XYZ(1, 2, 3), -XYZ.BasisZ), (new XYZ(0, 2, 8), XYZ.BasisZ), (new XYZ(2, 2, 8), XYZ.BasisZ) }, false, true, XYZ.BasisX);

            VMParameters.AutoParameter(new List<MepElement> { MepElement.GetMepElement(hanger) }, false, true, null);

            // MP Z equals the first connector's z of 3, while C1 and C2 are written from the two
            // upper ends at x = 0 and x = 2, both at z = 8.
            Assert.Equal(3, Value(VMParameters.VmPointMPZ(), hanger), 6);
            Assert.Equal(0, Value(VMParameters.VmPointC1X(), hanger), 6);
            Assert.Equal(2, Value(VMParameters.VmPointC2X(), hanger), 6);
            Assert.Equal(8, Value(VMParameters.VmPointC2Z(), hanger), 6);
        }

        /// <summary>
        /// PointSettingsWindow's rule: the chosen coordinate system and units decide the values
        /// written to the point parameters.
        /// </summary>
        [Fact]
        public void AutoParameter_WritesPointsInTheChosenCoordinateSystemAndUnits()
        {
            Document doc = NewDocument();
            VMParameters.InitializeVmPointParameters();
            Duct duct = AddDuct(doc);
            // Moving the project base point to (1, 2, 3) shifts the PROJECT BASE POINT
            // coordinates, so C2 at (10, 0, 0) reads as (9, -2, -3) ft.
            BasePoint.GetProjectBasePoint(doc).Position = new XYZ(1, 2, 3);
            (string oldSystem, string oldUnits) = (PointSettings.Default.CoordinateSystem, PointSettings.Default.Units);
            try
            {
                (PointSettings.Default.CoordinateSystem, PointSettings.Default.Units) = ("PROJECT BASE POINT", "METERS");
                VMParameters.AutoParameter(new List<MepElement> { MepElement.GetMepElement(duct) }, false, true, null);
                // METERS scales feet by 0.3048, so C2 X reads 9 × 0.3048 = 2.7432.
                Assert.Equal(9 * 0.3048, Value(VMParameters.VmPointC2X(), duct), 6);
                Assert.Equal(-2 * 0.3048, Value(VMParameters.VmPointC2Y(), duct), 6);
                Assert.Equal(-3 * 0.3048, Value(VMParameters.VmPointC2Z(), duct), 6);
            }
            finally
            {
                (PointSettings.Default.CoordinateSystem, PointSettings.Default.Units) = (oldSystem, oldUnits);
            }
        }
        #endregion

        #region EXPORT
        /// <summary>
        /// EXPORT POINTS acts only from a schedule. Its progress window stops the writing here, so
        /// the values go through AutoParameter without one, into the parameters the job added.
        /// </summary>
        [Fact]
        public void ExportPointsCommand_UpdatesPointsOnlyFromASchedule()
        {
            Document doc = NewDocument();
            // With a plan view active the command still returns Succeeded but binds no point
            // parameters, as the next assert shows.
            doc.ActiveView = doc.AddElement(new ViewPlan());
            Duct duct = AddDuct(doc);
            Assert.Equal(Result.Succeeded, Run(new ExportPointsCommand()));
            Assert.Null(VMParameters.VmPointC1X().GetParameterForElement(duct));

            // With a schedule active the command binds the point parameters, and the direct call
            // below fills them.
            doc.ActiveView = doc.AddElement(new ViewSchedule());
            Assert.Equal(Result.Succeeded, Run(new ExportPointsCommand()));
            // Both flags on write parameters and points in one pass, giving 10 for both C2 X and
            // the centreline length.
            VMParameters.AutoParameter(new List<MepElement> { MepElement.GetMepElement(duct) }, true, true, null);
            Assert.Equal(10, Value(VMParameters.VmPointC2X(), duct), 6);
            Assert.Equal(10, Value(VMParameters.VmCenterLineLength(), duct), 6);
        }

        /// <summary>
        /// ExportMajWindow's rule: after the export, the chosen status is set on each part and
        /// written to its VM FAB STATUS.
        /// </summary>
        [Theory]
        [InlineData(3, "EXPORTED")]
        [InlineData(-1, "NONE")]
        [InlineData(7, "NONE")]
        public void UpdateVmFabStatus_WritesTheStatusName(int status, string expected)
        {
            Document doc = NewDocument();
            // Only status index 3 has a name, so 3 gives "EXPORTED" in upper case, while -1 and
            // the unnamed 7 both fall back to NONE.
            doc.FabConfig().PartStatuses[3] = "Exported";
            VMParameters.InitializeVmParameters();
            FabricationPart part = AddPart(doc, Run(XYZ.Zero, XYZ.BasisX));

            part.PartStatus = status;
            VMParameters.UpdateVmFabStatus(part);

            Assert.Equal(expected, Text(VMParameters.VmFabStatus(), part));
        }
        #endregion

        #region QC
        /// <summary>
        /// Sets the six QC settings the checks read, runs the action, and restores all of them even
        /// if the action throws. The fixed values are a 30° maximum offset angle, a 0.25 boot width
        /// multiplier and a 12 in minimum boot length.
        /// </summary>
        private static void WithQCSettings(Action action, double minimumStraight = 6, bool bootMultiplierCheck = true, bool bootLengthCheck = true)
        {
            QCSettings s = QCSettings.Default;
            var old = (s.MinimumStraightLength, s.MaxTransitionOffsetAngle, s.MinimumBootMultiplier, s.MinimumBootLength, s.MinimumBootMultiplierCheck, s.MinimumBootLengthCheck);
            try
            {
                (s.MinimumStraightLength, s.MaxTransitionOffsetAngle, s.MinimumBootMultiplier, s.MinimumBootLength, s.MinimumBootMultiplierCheck, s.MinimumBootLengthCheck) =
                    (minimumStraight, 30, 0.25, 12, bootMultiplierCheck, bootLengthCheck);
                action();
            }
            finally
            {
                (s.MinimumStraightLength, s.MaxTransitionOffsetAngle, s.MinimumBootMultiplier, s.MinimumBootLength, s.MinimumBootMultiplierCheck, s.MinimumBootLengthCheck) = old;
            }
        }

        /// <summary>
        /// The VM parameters are bound before the part is added, so the part has a VM QC parameter
        /// to write its flags into.
        /// </summary>
        private static FabricationPart NewQCPart(Document doc, (XYZ, XYZ)[] ends, bool straight = true, XYZ ProfileY = null)
        {
            VMParameters.InitializeVmParameters();
            return AddPart(doc, ends, straight, false, ProfileY);
        }

        /// <summary>
        /// QCCommand's checks (the rule under QCWindow), in the command's order: each appends its
        /// flag after a comma.
        /// </summary>
        [Theory]
        [InlineData(3, "", 0, "LENGTH < 6,MISSING PART NUMBER,DISCONNECTED,INVALID MATERIAL THICKNESS")]
        [InlineData(12, "1", 0.05, "DISCONNECTED")]
        public void QCChecks_AppendTheirFlags(double lengthInches, string number, double thickness, string expected)
        {
            Document doc = NewDocument();
            FabricationPart part = NewQCPart(doc, Run(XYZ.Zero, XYZ.BasisX));
            // Length is given in inches and stored in feet. 3 in is 0.25 ft, under the 6 in
            // minimum and flagged "LENGTH < 6", while 12 in passes.
            part.CenterlineLength = lengthInches / 12;
            // An empty item number gives MISSING PART NUMBER; "1" does not.
            part.ItemNumber = number;
            // A thickness of 0 is flagged INVALID MATERIAL THICKNESS, while 0.05 passes.
            part.MaterialThickness = thickness;

            WithQCSettings(() =>
            {
                QC.MinimumStraightCheck(part);
                QC.MissingPartNumberCheck(part);
                // The part is never connected to anything, so DISCONNECTED appears in both cases.
                QC.DisconnectedCheck(part);
                QC.MaterialThicknessCheck(part);
            });

            // Flags are joined by commas in the order the checks ran, with no leading comma when
            // the first check writes nothing.
            Assert.Equal(expected, Text(VMParameters.VmQC(), part));
        }

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, "INVERTED")]
        public void InvertedStraightCheck_FlagsADuctLyingOnItsSide(bool onItsSide, string expected)
        {
            Document doc = NewDocument();
            // ProfileY along +Y lays the profile's height axis horizontal, which the check flags
            // as INVERTED. Along +Z the duct is upright and gets no flag.
            FabricationPart part = NewQCPart(doc, Run(XYZ.Zero, XYZ.BasisX), true, onItsSide ? XYZ.BasisY : XYZ.BasisZ);

            QC.InvertedStraightCheck(part);

            Assert.Equal(expected, Text(VMParameters.VmQC(), part));
        }

        /// <summary>
        /// A boot tap (pattern 7, width 1 ft, top length 0.5 ft) against the 0.25 width multiplier
        /// and the 12 in minimum length: each rule runs only while its own check is on.
        /// </summary>
        [Theory]
        [InlineData(true, false, 0.2, "BOOT < WIDTH*0.25")]
        [InlineData(true, false, 0.5, "")]
        [InlineData(false, true, 0.5, "BOOT < 12")]
        [InlineData(true, true, 2, "BOOT < 12")]
        public void MinimumBootCheck_FollowsItsTwoSettings(bool multiplierCheck, bool lengthCheck, double m, string expected)
        {
            Document doc = NewDocument();
            // straight = false gives a non-straight part, and pattern 7 below makes it the boot
            // tap.
            FabricationPart tap = NewQCPart(doc, Run(XYZ.Zero, XYZ.BasisX), false);
            tap.ItemCustomId = 7;
            // The last value m is what the multiplier rule compares with 0.25 × the 1 ft width:
            // 0.2 is under 0.25 and flagged, while 0.5 and 2 pass. The length rule flags the boot
            // as under 12 in in both cases where it is on, whether m is 0.5 or 2.
            double[] values = { 1, 0, 2, 1.5, m };
            foreach (double value in values)
            {
                var dim = new FabricationDimensionDefinition();
                tap.Dimensions.Add(dim);
                tap.SetDimensionValue(dim, value);
            }

            // Both rules run inside the single MinimumBootMultiplierCheck call. Only their two
            // on/off settings vary across the cases.
            WithQCSettings(() => QC.MinimumBootMultiplierCheck(tap), bootMultiplierCheck: multiplierCheck, bootLengthCheck: lengthCheck);

            Assert.Equal(expected, Text(VMParameters.VmQC(), tap));
        }

        /// <summary>
        /// An offset 1 ft across over a 1 ft run (45°). Patterns 2 and 30 are judged by their angle
        /// dimension, the AllElbowsandTransitions patterns by their connectors.
        /// </summary>
        [Theory]
        [InlineData(2, 45.0, "ANGLE > 30°")]
        [InlineData(2, 20.0, "")]
        [InlineData((int)MIC.AllElbowsandTransitions.Offset, null, "ANGLE > 30°")]
        [InlineData(0, null, "")]
        public void MaxTransitionOffsetAngleCheck_FlagsSteepOffsets(int pattern, double? angleDimension, string expected)
        {
            Document doc = NewDocument();
            // The run from the origin to (1, 1, 0) gives an offset of 1 ft across over 1 ft along,
            // a 45° angle.
            FabricationPart part = NewQCPart(doc, Run(XYZ.Zero, new XYZ(1, 1, 0)), false);
            part.Button.IsStraight = false;
            part.ItemCustomId = pattern;
            // Both ends face along X, as an offset's do.
            foreach (Connector c in part.ConnectorManager.Connectors)
            {
                // The connector with x > 0 faces +X and the one at the origin faces -X. BasisX is
                // recomputed as Z × facing so it stays square to the new facing, and BasisY keeps
                // the +Z that Add gave it.
                XYZ z = c.Origin.X > 0 ? XYZ.BasisX : -XYZ.BasisX;
                Transform frame = c.CoordinateSystem;
                frame.BasisZ = z; frame.BasisX = XYZ.BasisZ.CrossProduct(z);
                c.CoordinateSystem = frame;
            }
            if (angleDimension is double degrees)
            {
                var dim = new FabricationDimensionDefinition { Name = "Angle", UnitType = FabricationDimensionUnitType.Angular };
                part.Dimensions.Add(dim);
                // The angle dimension is stored in radians: 45° is π/4 and 20° is π/9.
                part.SetDimensionValue(dim, degrees * Math.PI / 180);
            }

            // Against the 30° limit, a 45° angle dimension is flagged and 20° is not. The Offset
            // pattern is flagged from its connector geometry alone, and pattern 0 gets no flag.
            WithQCSettings(() => QC.MaxTransitionOffsetAngleCheck(part));

            Assert.Equal(expected, Text(VMParameters.VmQC(), part));
        }
        #endregion

        #region FILTER
        /// <summary>
        /// FilterWindow's list: every view filter of the document, sorted by name and shown upper
        /// case.
        /// </summary>
        [Fact]
        public void FilterWrapper_GetFilters_ListsTheViewFiltersByName()
        {
            Document doc = NewDocument();
            // The names differ in case and are created with b before A. The list shows them upper
            // case with A first.
            ParameterFilterElement b = ParameterFilterElement.Create(doc, "b supply", new List<ElementId>(), null);
            ParameterFilterElement a = ParameterFilterElement.Create(doc, "A return", new List<ElementId>(), null);
            // A duct is added so the list is seen to hold only filter elements.
            AddDuct(doc);

            List<FilterWrapper> filters = FilterWrapper.GetFilters();

            Assert.Equal(new[] { "A RETURN", "B SUPPLY" }, filters.Select(x => x.ToString()));
            // Assert.Same shows each wrapper holds the very filter element that was created.
            Assert.Same(a, filters[0].Filter);
            Assert.Same(b, filters[1].Filter);
        }
        #endregion
    }
}

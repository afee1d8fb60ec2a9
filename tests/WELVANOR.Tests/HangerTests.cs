using Autodesk.Revit.DB;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The HANGERS and OPENINGS pulldowns. Every command there shows a message or the inch/mm
    /// dialog from its ExecuteCommand, so these tests run the rules under them: the run and spacing
    /// of AUTO/MANUAL HANGER, the rack pairing, the rack spec, the rod and bearer rules behind the
    /// inch/mm dialog, the load estimate's weights, and the opening spec and crossing rules.
    /// </summary>
    public class HangerTests
    {
        private const double Inch = 1.0 / 12;

        /// <summary>
        /// A document with an imperial configuration whose service 1 has a "Clevis" hanger button,
        /// and a database holding service 1 with a round hanger spec (up to 12", 48" max and 12" min
        /// spacing, 6" joint offset). The service is made bare: its colour defaults need WPF.
        /// </summary>
        private static (Document Doc, WELVANORDatabase DB, VMRDBService Service) Setup()
        {
            Document doc = TestHost.NewDocument();
            FabricationConfiguration config = TestHost.NewConfiguration(doc);
            WELVANORDatabase db = WELVANORDatabase.GetVDCDatabase();
            var fabService = new FabricationService { Name = "HVAC: SUPPLY", ServiceId = 1 };
            fabService.Palettes.Add(new List<FabricationServiceButton> { new() { Name = "Straight", ServiceId = 1, IsStraight = true }, new() { Name = "Clevis", ServiceId = 1, IsAHanger = true } });
            config.Services.Add(fabService);
            var service = TestHost.BareService(1);
            service.RoundHangerSpecs = new List<WELVANORHangerSpec> { new() { Type = "CLEVIS", MaxSize = 12, MaxSpacing = 48, MinSpacing = 12, JointOffset = 6 } };
            db.Services.Add(service);
            return (doc, db, service);
        }

        private static Connector End(FabricationPart part, int index, XYZ origin, XYZ facing, double radius = 0.25, ConnectorType type = ConnectorType.End)
        {
            XYZ x = (Math.Abs(facing.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(facing).Normalize();
            Transform frame = Transform.Identity;
            frame.Origin = origin; frame.BasisX = x; frame.BasisY = facing.CrossProduct(x); frame.BasisZ = facing;
            Connector c = part.ConnectorManager.AddConnector(new Connector { Origin = origin, CoordinateSystem = frame, Shape = ConnectorProfileType.Round, Radius = radius, ConnectorType = type });
            c.GetFabricationConnectorInfo().FabricationIndex = index;
            return c;
        }

        /// <summary>A 6" round straight of service 1 from A to B.</summary>
        private static FabricationPart Straight(Document doc, XYZ a, XYZ b, BuiltInCategory category = BuiltInCategory.OST_FabricationDuctwork)
        {
            var part = doc.AddElement(new FabricationPart
            {
                ServiceId = 1, Category = Category.GetCategory(doc, category), Origin = (a + b) / 2, CenterlineLength = a.DistanceTo(b),
                Button = new FabricationServiceButton { ServiceId = 1, IsStraight = true },
            });
            XYZ dir = (b - a).Normalize();
            End(part, 0, a, dir.Negate());
            End(part, 1, b, dir);
            return part;
        }

        /// <summary>A hanger whose rod i ends at (3i, 0, 5) with the given length, rods hosted.</summary>
        private static FabricationPart Hanger(Document doc, params double[] rodLengths)
        {
            var hanger = doc.AddElement(new FabricationPart { Category = Category.GetCategory(doc, BuiltInCategory.OST_FabricationHangers), Button = new FabricationServiceButton { IsAHanger = true } });
            End(hanger, 0, XYZ.Zero, XYZ.BasisZ);
            for (int i = 0; i < rodLengths.Length; i++) { hanger.RodInfo.RodEndPositions.Add(new XYZ(3 * i, 0, 5)); hanger.RodInfo.RodLengths.Add(rodLengths[i]); }
            hanger.RodInfo.CanRodsBeHosted = true;
            return hanger;
        }

        private static FabricationDimensionDefinition Dim(FabricationPart part, string name, double value)
        {
            var dim = new FabricationDimensionDefinition { Name = name };
            part.Dimensions.Add(dim);
            part.SetDimensionValue(dim, value);
            return dim;
        }

        private static double[] Xs(IEnumerable<FabricationPart> parts) => parts.Select(p => Math.Round(p.Origin.X, 4)).OrderBy(x => x).ToArray();

        [Fact]
        public void AutoHangerHangsARunFromJointOffsetsAtMaxSpacingAcrossJoints()
        {
            var (doc, db, _) = Setup();
            FabricationPart first = Straight(doc, XYZ.Zero, new XYZ(6, 0, 0));
            FabricationPart second = Straight(doc, new XYZ(6, 0, 0), new XYZ(12, 0, 0));
            first.ConnectorManager.Connectors.GetEndConnectors()[1].ConnectTo(second.ConnectorManager.Connectors.GetEndConnectors()[0]);

            // As AutoHangerCommand runs a pre-selected straight: the whole run both ways, headed
            // along its second end connector.
            SystemPart seed = SystemPart.FromElement(second);
            var run = new SystemRun(seed, seed.ConnectorManager.Connectors.GetEndConnectors()[1].Direction(), true);
            run.HangIt(db, false);

            Assert.Equal(new[] { 0.5, 4.5, 8.5, 11.5 }, Xs(run.HangerRun.Hangers));
            Assert.Equal(new[] { first.Id, first.Id, second.Id, second.Id }, run.HangerRun.Hangers.OrderBy(h => h.Origin.X).Select(h => h.GetHostedInfo().HostId));
        }

        [Fact]
        public void AutoHangerStepsBackOutOfATapClearance()
        {
            var (doc, db, _) = Setup();
            FabricationPart straight = Straight(doc, XYZ.Zero, new XYZ(10, 0, 0));
            // A 1 ft tap centred 4.66665 ft along: its clearance (width + 0.3333) starts at 4 ft.
            var tap = doc.AddElement(new FabricationPart { ServiceId = 1, Button = new FabricationServiceButton { IsATap = true } });
            Connector tapEnd = End(tap, 0, new XYZ(4.66665, 0.25, 0), XYZ.BasisY.Negate(), 0.5);
            End(straight, 2, new XYZ(4.66665, 0.25, 0), XYZ.BasisY, 0.5, ConnectorType.Curve).ConnectTo(tapEnd);

            var run = new SystemRun(SystemPart.FromElement(straight), XYZ.BasisX);
            run.HangIt(db, false);

            Assert.Equal(new[] { 0.5, 4.0, 8.0, 9.5 }, Xs(run.HangerRun.Hangers));
        }

        [Fact]
        public void ABranchRoundAClosedLoopHoldsEachRunOnce()
        {
            var (doc, _, _) = Setup();
            // Four elbows, one at each corner of a square, joined at the middle of each side.
            XYZ[] corners = { XYZ.Zero, new XYZ(4, 0, 0), new XYZ(4, 4, 0), new XYZ(0, 4, 0) };
            var elbows = corners.Select(_ => doc.AddElement(new FabricationPart { ServiceId = 1 })).ToList();
            for (int k = 0; k < 4; k++)
            {
                XYZ a = corners[k], b = corners[(k + 1) % 4], d = (b - a).Normalize();
                End(elbows[k], 1, (a + b) / 2, d).ConnectTo(End(elbows[(k + 1) % 4], 0, (a + b) / 2, d.Negate()));
            }

            // A walk that never met its first run again would not end: it gets ten seconds.
            SystemBranch branch = null;
            SystemTree tree = null;
            List<SystemRun> sequence = null;
            var run = new SystemRun(SystemPart.FromElement(elbows[0]), XYZ.BasisX);
            Assert.True(Task.Run(() => { branch = new SystemBranch(run); sequence = branch.GetSequence(); tree = new SystemTree(branch); }).Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(elbows.Select(e => e.Id), branch.Runs.Select(r => r.StartingPart.ElementId));
            Assert.Equal(4, sequence.Count);
            Assert.Same(branch, Assert.Single(tree.Branches));
        }

        [Fact]
        public void ManualHangerPlacesItsHangerMidStraightOnTheStraight()
        {
            var (doc, db, _) = Setup();
            FabricationPart straight = Straight(doc, new XYZ(2, 0, 0), new XYZ(10, 0, 0));

            // As ManualHangerCommand: the run heads away from the first end connector and the
            // hanger goes at half the centreline length, before the move to the picked point.
            XYZ direction = straight.ConnectorManager.Connectors.GetEndConnectors().First().OppositeDirection();
            var run = new SystemRun(SystemPart.FromElement(straight), direction, false);
            HangerStraight hangerStraight = HangerStraight.GetHangerStraight(straight, new HangerRun(run, db, false), db, false);
            FabricationPart hanger = hangerStraight.PlaceHanger(straight.CenterlineLength / 2);

            Assert.True(hanger.Origin.IsAlmostEqualTo(new XYZ(6, 0, 0)));
            Assert.Equal(straight.Id, hanger.GetHostedInfo().HostId);
            Assert.Equal("Clevis", hanger.Button.Name);
        }

        [Theory]
        [InlineData("CLEVIS", 12, 0.9)]  // shorter than two joint offsets
        [InlineData("TRAPEZE", 12, 6)]   // the spec names no hanger button of the service
        [InlineData("CLEVIS", 4, 6)]     // the 6" straight is bigger than every spec
        public void NoHangerStraightWithoutRoomSpecOrButton(string type, double maxSize, double length)
        {
            var (doc, db, service) = Setup();
            service.RoundHangerSpecs[0].Type = type;
            service.RoundHangerSpecs[0].MaxSize = maxSize;
            FabricationPart straight = Straight(doc, XYZ.Zero, new XYZ(length, 0, 0));
            var run = new SystemRun(SystemPart.FromElement(straight), XYZ.BasisX);

            Assert.Null(HangerStraight.GetHangerStraight(straight, new HangerRun(run, db, false), db, false));
        }

        [Theory]
        [InlineData(3.0, true)]
        [InlineData(13.0, false)]  // more than 12 ft apart: no rack
        public void RackHangersStretchOnlyAsFarAsBothRunsReach(double apart, bool isRack)
        {
            var (doc, _, _) = Setup();
            FabricationPart external = Straight(doc, XYZ.Zero, new XYZ(10, 0, 0));
            FabricationPart opposite = Straight(doc, new XYZ(2, apart, 0), new XYZ(14, apart, 0));

            // As RackHangerCommand: both runs head away from the external end nearest the pick.
            XYZ direction = external.ConnectorManager.Connectors.GetEndConnectorClosestToPoint(new XYZ(0.1, 0, 0)).OppositeDirection();
            var externalRun = new SystemRun(SystemPart.FromElement(external), direction, false);
            var oppositeRun = new SystemRun(SystemPart.FromElement(opposite), direction, false);
            HangerRack rack = HangerRack.GetHangerRack(externalRun, oppositeRun);

            Assert.Equal(isRack, rack != null);
            if (!isRack) return;
            // The opposite run starts later, so it takes the hangers, up to where the external ends.
            Assert.Same(oppositeRun, rack.InsideRun);
            Assert.Equal(8, rack.HangableDistance, 9);
            Assert.True(rack.CanStretchThisHanger(new FabricationPart { Origin = new XYZ(9.5, apart, 0) }));
            Assert.False(rack.CanStretchThisHanger(new FabricationPart { Origin = new XYZ(10.5, apart, 0) }));
        }

        [Fact]
        public void RackHangerSpecFromTheWindowFindsItsButtonInFeet()
        {
            var (doc, db, service) = Setup();
            // RackHangerWindow offers the service's hanger names and keeps the choice, the service
            // and the inch values on the database's spec.
            db.MultiservieceHangerSpec.Type = service.GetHangerList().Single();
            db.MultiservieceHangerSpec.MultiServiceID = service.ID;
            db.MultiservieceHangerSpec.MaxSpacing = 96;
            db.MultiservieceHangerSpec.RodClearance = 3;

            WELVANORHangerSpec spec = db.GetMultiServiceHangerSpec();

            Assert.Same(doc.FabConfig().GetService(1).GetButton(0, 1), HangerStraight.GetHangerButton(spec.MultiServiceID, spec.Type));
            Assert.Equal(8, spec.MaxSpacing, 9);
            Assert.Equal(0.08, spec.MinSpacing, 9);  // the floor for an empty value
            Assert.Equal(0.25, spec.RodClearance, 9);
            Assert.Equal(96, db.MultiservieceHangerSpec.MaxSpacing);
        }

        [Fact]
        public void ExtendToReferenceRaisesRodsToThePlane()
        {
            Document doc = TestHost.NewDocument();
            var plane = new ReferencePlane { BubbleEnd = new XYZ(0, 0, 7), FreeEnd = new XYZ(1, 0, 7), Normal = XYZ.BasisZ };
            FabricationPart trapeze = Hanger(doc, 1, 1.5);
            FabricationPart topRod = Hanger(doc, 1, 1.5);

            HangerMethods.ExtendAllRods(trapeze, plane);
            HangerMethods.ExtendOneRod(topRod, plane);  // for a hanger with a "Top Length"

            Assert.Equal(new[] { 3.0, 3.5 }, trapeze.RodInfo.RodLengths);
            Assert.Equal(new[] { 3.5, 1.5 }, topRod.RodInfo.RodLengths);
            Assert.False(trapeze.RodInfo.CanRodsBeHosted);
        }

        [Fact]
        public void RoundRodsRoundsTheDimensionUpAndKeepsItsOffset()
        {
            Document doc = TestHost.NewDocument();
            FabricationPart hanger = Hanger(doc, 2, 2);
            Dim(hanger, "Length A", 2.3);
            Dim(hanger, "Length B", 2.3);

            HangerMethods.RoundRods(hanger, 0.5);

            Assert.All(hanger.RodInfo.RodLengths, length => Assert.Equal(2.2, length, 9));
        }

        [Theory]
        [InlineData(3.0, 2.7)]
        [InlineData(0.2, 0.0)]  // shorter than the offset: a zero rod
        public void SetRodsSetsTheDimensionLessItsOffset(double entered, double expected)
        {
            Document doc = TestHost.NewDocument();
            FabricationPart hanger = Hanger(doc, 2, 2);
            Dim(hanger, "Length A", 2.3);
            Dim(hanger, "Length B", 2.3);

            HangerMethods.SetRods(hanger, entered);

            Assert.All(hanger.RodInfo.RodLengths, length => Assert.Equal(expected, length, 9));
            Assert.False(hanger.RodInfo.CanRodsBeHosted);
        }

        [Fact]
        public void AddRodLengthAddsToEachRod()
        {
            Document doc = TestHost.NewDocument();
            FabricationPart hanger = Hanger(doc, 2, 1);
            Dim(hanger, "Length A", 2.3);
            Dim(hanger, "Length B", 1.3);

            HangerMethods.AddRodLength(hanger, 1);

            Assert.Equal(new[] { 3.0, 2.0 }, hanger.RodInfo.RodLengths.Select(x => Math.Round(x, 9)));
        }

        [Fact]
        public void RoundBearingLengthGrowsTheBearerToTheNextMultiple()
        {
            Document doc = TestHost.NewDocument();
            FabricationPart hanger = Hanger(doc, 1, 1);
            FabricationDimensionDefinition extension = Dim(hanger, "Bearer Extension", 0.1);
            hanger.HostedInfo.BearerCenterline = Line.CreateBound(new XYZ(2.1, 0, 4), new XYZ(0, 0, 4));

            HangerMethods.RoundBearingLength(hanger, 0.5);

            // 0.4 more reaches 2.5.
            Assert.Equal(0.5, hanger.GetDimensionValue(extension), 9);
        }

        [Theory]
        [InlineData(2, 2.0)]  // the collapsed bearer is 1 ft: 2 ft more gives 3
        [InlineData(1, 0.7)]  // a single rod has no bearer to set
        public void SetBearingLengthSetsTheExtensionBeyondTheCollapsedBearer(int rods, double expected)
        {
            Document doc = TestHost.NewDocument();
            FabricationPart hanger = Hanger(doc, Enumerable.Repeat(1.0, rods).ToArray());
            FabricationDimensionDefinition extension = Dim(hanger, "Bearer Extension", 0.7);
            hanger.HostedInfo.BearerCenterline = Line.CreateBound(new XYZ(1, 0, 4), new XYZ(0, 0, 4));

            HangerMethods.SetBearingLength(hanger, 3);

            Assert.Equal(expected, hanger.GetDimensionValue(extension), 9);
        }

        [Fact]
        public void SetRodToRodChangesTheBearerByTheGapToTheTarget()
        {
            Document doc = TestHost.NewDocument();
            FabricationPart hanger = Hanger(doc, 1, 1);  // rods 3 ft apart
            FabricationDimensionDefinition width = Dim(hanger, "Width", 2);
            // The bearer runs from the second rod to the first, as the rack stretch also takes it.
            hanger.HostedInfo.BearerCenterline = Line.CreateBound(new XYZ(3.5, 0, 4), new XYZ(-0.5, 0, 4));

            HangerMethods.SetRodToRod(hanger, 4);

            Assert.Equal(3, hanger.GetDimensionValue(width), 9);
        }

        [Theory]
        [InlineData(BuiltInCategory.OST_FabricationPipework, true)]
        [InlineData(BuiltInCategory.OST_FabricationDuctwork, false)]
        public void HangerLoadWeighsPipeworkWithItsWater(BuiltInCategory category, bool wet)
        {
            var (doc, _, _) = Setup();
            FabricationPart part = Straight(doc, XYZ.Zero, new XYZ(2, 0, 0), category);
            part.Weight = 10;
            double water = Math.PI * 0.25 * 0.25 * 2 * 62.43 * 0.453592;

            Assert.Equal(10 + (wet ? water : 0), part.WeightOrWetWeight(), 9);
        }

        [Fact]
        public void AutoOpeningPairsEachHostsFacesAndMergesOverlaps()
        {
            Document doc = TestHost.NewDocument();
            Element wall = doc.AddElement(new Element()), slab = doc.AddElement(new Element()), beam = doc.AddElement(new Element());
            Reference Hit(Element host, double x) => new Reference(host) { GlobalPoint = new XYZ(x, 0, 0) };

            // A host hit on three faces keeps its nearest and farthest; a single hit is dropped.
            var hits = new List<ReferenceWithContext> { new(Hit(wall, 2), 2), new(Hit(wall, 2.1), 2.1), new(Hit(wall, 2.3), 2.3), new(Hit(slab, 5), 5) };
            List<ReferenceWithContext> clean = SleeveMethods.CleanIntersections(hits);
            Assert.Equal(new[] { 2.0, 2.3 }, clean.Select(x => x.GetReference().GlobalPoint.X).Distinct().OrderBy(x => x));

            // Crossings within a sleeve length of each other become one.
            var merged = SleeveMethods.MergeOverlapingIntersections(new List<IntersectionData>
                { new(Hit(wall, 2), Hit(wall, 2.3)), new(Hit(beam, 2.4), Hit(beam, 2.6)), new(Hit(slab, 5), Hit(slab, 5.5)) }, 0.1);
            Assert.Equal(new[] { (2.3, 0.6), (5.25, 0.5) }, merged.Select(x => (Math.Round(x.Point.X, 9), Math.Round(x.Thickness, 9))).OrderBy(x => x.Item1));
            Assert.True(SleeveMethods.SleeveExists(new List<XYZ> { new XYZ(2.3, 0, 0) }, new XYZ(2.3005, 0, 0)));
        }

        [Theory]
        [InlineData(false, "HORIZONTAL", 2)]
        [InlineData(true, "VERTICAL", 4)]
        public void ManualOpeningTakesTheSpecForTheStraightsOrientationInFeet(bool riser, string orientation, double addWidth)
        {
            var (doc, db, service) = Setup();
            service.RoundStraightHorizontalOpeningSpec = new WELVANOROpeningSpec("HORIZONTAL") { Type = "OPENING", AddWidth = 2 };
            service.RoundStraightVerticalOpeningSpec = new WELVANOROpeningSpec("VERTICAL") { Type = "OPENING", AddWidth = 4 };
            service.RoundCustomOpeningSpecs = new List<WELVANOROpeningSpec>();
            FabricationPart straight = Straight(doc, XYZ.Zero, riser ? new XYZ(0, 0, 5) : new XYZ(5, 0, 0));

            WELVANOROpeningSpec spec = db.GetOpeningSpec(straight);

            Assert.Equal(orientation, spec.Orientation);
            Assert.Equal(addWidth * Inch, spec.AddWidth, 9);
        }
    }
}

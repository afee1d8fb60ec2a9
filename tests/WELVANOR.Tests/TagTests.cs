using Autodesk.Revit.DB;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The TAGS pulldown. Its commands open through WPF (TagMethods.DoTagCommnad reads the keyboard
    /// and shows messages, and DoTags shows a progress window), so these tests run the work each
    /// one does per part: the tag spec lookup by key, the tag family lookup and the tag placement.
    /// </summary>
    public class TagTests
    {
        private const double Inch = 1.0 / 12;

        /// <summary>
        /// A document with an imperial fabrication configuration, a plan view and a database holding
        /// service 1 with the default tag specs. A VMRDBService can't be constructed here (its colour
        /// defaults come from WPF), so the service is made bare and given the lists its initialisers
        /// give it.
        /// </summary>
        private static (Document Doc, WELVANORDatabase DB, VMRDBService Service) Setup()
        {
            Document doc = TestHost.NewDocument();
            FabricationConfiguration config = TestHost.NewConfiguration(doc);
            doc.ActiveView = doc.AddElement(new ViewPlan());
            WELVANORDatabase db = WELVANORDatabase.GetVDCDatabase();
            config.Services.Add(new FabricationService { Name = "SUPPLY", ServiceId = 1 });
            var service = TestHost.BareService(1);
            service.RectDuctworkTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("DUCT");
            service.RoundPipeworkTagSpecs = WELVANORTagSpec.GetRoundDefaultTagSpecs("PIPE");
            service.OvalElectricalTagSpecs = WELVANORTagSpec.GetRectDefaultTagSpecs("ELECTRICAL");
            service.RectHangerTagSpecs = WELVANORTagSpec.GetDefaultHangerTagSpecs();
            service.RectDuctworkCustomTagSpecs = new List<WELVANORTagSpec>();
            db.Services.Add(service);
            return (doc, db, service);
        }

        private static Transform Frame(XYZ origin, XYZ z)
        {
            XYZ x = (Math.Abs(z.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(z).Normalize();
            Transform t = Transform.Identity;
            t.Origin = origin; t.BasisX = x; t.BasisY = z.CrossProduct(x); t.BasisZ = z;
            return t;
        }

        private static Connector End(FabricationPart part, int index, XYZ origin, XYZ facing, ConnectorProfileType shape, double width = 1)
        {
            Connector c = part.ConnectorManager.AddConnector(new Connector { Origin = origin, CoordinateSystem = Frame(origin, facing), Shape = shape, Width = width, Height = 0.5, Radius = width / 2 });
            c.GetFabricationConnectorInfo().FabricationIndex = index;
            return c;
        }

        /// <summary>A two-ended part of service 1 from A to B, 1 ft wide.</summary>
        private static FabricationPart Part(Document doc, XYZ a, XYZ b, BuiltInCategory category = BuiltInCategory.OST_FabricationDuctwork,
            ConnectorProfileType shape = ConnectorProfileType.Rectangular, bool straight = true, double width2 = 1)
        {
            var part = doc.AddElement(new FabricationPart
            {
                ServiceId = 1, Category = Category.GetCategory(doc, category), Origin = (a + b) / 2,
                Button = new FabricationServiceButton { ServiceId = 1, IsStraight = straight }, CenterlineLength = a.DistanceTo(b),
            });
            XYZ dir = (b - a).Normalize();
            End(part, 0, a, dir.Negate(), shape);
            End(part, 1, b, dir, shape, width2);
            return part;
        }

        private static ElementId TagFamily(Document doc, string name, BuiltInCategory category)
        {
            var family = doc.AddElement(new Family { Name = name, FamilyCategory = Category.GetCategory(doc, category) });
            return family.AddSymbol(new FamilySymbol { Name = name }).Id;
        }

        private static void AssertPoint(double x, double y, double z, XYZ actual) =>
            Assert.True(actual.IsAlmostEqualTo(new XYZ(x, y, z), 1e-6), $"{actual.X}, {actual.Y}, {actual.Z}");

        [Fact]
        public void KeyTagCommandPlacesTheSpecTagOncePerPart()
        {
            // The SIZE, ELEVATION, ... and CUSTOM TAG commands all pass their key to DoTagCommnad,
            // which places on each part the tag its service's spec for that key names.
            var (doc, db, _) = Setup();
            ElementId symbol = TagFamily(doc, "VM FAB DUCT SIZE", BuiltInCategory.OST_FabricationDuctworkTags);
            FabricationPart part = Part(doc, XYZ.Zero, new XYZ(10, 0, 0));

            IndependentTag tag = TagMethods.PlaceFabTag(part, db.GetTagSpec(part, "SIZE"));

            Assert.Equal(symbol, tag.GetTypeId());
            Assert.Equal(part.Id, tag.GetTaggedElementIds().Single().HostElementId);
            // SIZE sits at C1, 2" in from the first end, and turns with the part.
            AssertPoint(2 * Inch, 0, 0, tag.TagHeadPosition);
            Assert.Equal(TagOrientation.AnyModelDirection, tag.TagOrientation);
            Assert.Equal(Math.PI, tag.RotationAngle, 6);
            // A second run leaves the tagged part alone.
            Assert.Null(TagMethods.PlaceFabTag(part, db.GetTagSpec(part, "SIZE")));
            Assert.Single(doc.Elements.OfType<IndependentTag>());
        }

        [Theory]
        [InlineData(BuiltInCategory.OST_FabricationDuctwork, ConnectorProfileType.Rectangular, "SIZE", "VM FAB DUCT SIZE", "C1", "CENTER/ABOVE")]
        [InlineData(BuiltInCategory.OST_FabricationPipework, ConnectorProfileType.Round, "LENGTH", "VM FAB PIPE LENGTH", "CENTER", "CENTER/BELOW")]
        [InlineData(BuiltInCategory.OST_FabricationContainment, ConnectorProfileType.Oval, "EXT2", "VM FAB ELECTRICAL EXT2", "C2", "BOTTOM/BELOW")]
        [InlineData(BuiltInCategory.OST_FabricationHangers, ConnectorProfileType.Rectangular, "POINT LOAD", "VM FAB HANGER POINT LOAD", "SUPPORT A", "CENTER")]
        [InlineData(BuiltInCategory.OST_FabricationHangers, ConnectorProfileType.Rectangular, "LENGTH", null, null, null)]
        [InlineData(BuiltInCategory.OST_FabricationDuctwork, ConnectorProfileType.Rectangular, "0", "SHOP TAG", "C2", "ABOVE")]
        [InlineData(BuiltInCategory.OST_FabricationDuctwork, ConnectorProfileType.Rectangular, "1", null, null, null)]
        public void TagSpecIsLookedUpByKeyShapeAndCategory(BuiltInCategory category, ConnectorProfileType shape, string key, string type, string lengthLocation, string widthLocation)
        {
            var (doc, db, service) = Setup();
            // Custom tag keys are indexes into the custom specs (one definition here).
            service.RectDuctworkCustomTagSpecs.Add(new WELVANORTagSpec("CUSTOM", "SHOP TAG", "C2", 2.0, "ABOVE", 2.0, "FALSE"));
            FabricationPart part = Part(doc, XYZ.Zero, new XYZ(10, 0, 0), category, shape);

            WELVANORTagSpec spec = db.GetTagSpec(part, key);

            Assert.Equal(type, spec?.Type);
            if (spec == null) return;
            Assert.Equal(lengthLocation, spec.LengthLocation);
            Assert.Equal(widthLocation, spec.WidthLocation);
            // Offsets are kept in inches and handed out in feet, on a copy.
            Assert.Equal(2 * Inch, spec.WidthOffset, 9);
            spec.LengthLocation = "CHANGED";
            Assert.Equal(lengthLocation, db.GetTagSpec(part, key).LengthLocation);
        }

        /// <summary>
        /// What a tag command tags per key: its part filter, then the parts that have a spec.
        /// LENGTH only parts with a length dimension, LOAD and POINT LOAD only hangers, a custom
        /// key each part whose service has that custom spec.
        /// </summary>
        [Fact]
        public void TagCommandTagsThePartsEachKeyAppliesTo()
        {
            var (doc, db, service) = Setup();
            service.RectDuctworkCustomTagSpecs.Add(new WELVANORTagSpec("CUSTOM", "SHOP TAG", "C2", 2.0, "ABOVE", 2.0, "FALSE"));
            service.RectHangerCustomTagSpecs = new List<WELVANORTagSpec>();
            FabricationPart straight = Part(doc, XYZ.Zero, new XYZ(10, 0, 0));
            straight.AddParameter(new Parameter(new InternalDefinition("LENGTH", (BuiltInParameter)Autodesk.Revit.DB.Fabrication.FabricationBuiltInParameter.FBR_CONFIG_SEGMENT_LENGTH), StorageType.Double)).Set(10.0);
            FabricationPart fitting = Part(doc, XYZ.Zero, new XYZ(0, 2, 0), straight: false);
            FabricationPart hanger = Part(doc, XYZ.Zero, new XYZ(1, 0, 0), BuiltInCategory.OST_FabricationHangers, straight: false);
            hanger.Button.IsAHanger = true;
            var parts = new List<FabricationPart> { straight, fitting, hanger };

            List<FabricationPart> Tagged(string key) => TagMethods.GetPartsForTagType(key, parts).Where(x => db.GetTagSpec(x, key) != null).ToList();

            Assert.Equal(new[] { straight }, Tagged("LENGTH"));
            Assert.Equal(new[] { hanger }, Tagged("LOAD"));
            Assert.Equal(new[] { hanger }, Tagged("POINT LOAD"));
            Assert.Equal(new[] { straight, fitting }, Tagged("0"));
        }

        [Theory]
        [InlineData(BuiltInCategory.OST_FabricationDuctwork, "VM FAB DUCT SIZE", BuiltInCategory.OST_FabricationDuctworkTags, "VM FAB DUCT SIZE", true)]
        [InlineData(BuiltInCategory.OST_FabricationPipework, "VM FAB PIPE SIZE", BuiltInCategory.OST_FabricationPipeworkTags, "vm fab pipe size", true)]
        [InlineData(BuiltInCategory.OST_FabricationHangers, "SHOP TAG", BuiltInCategory.OST_FabricationHangerTags, "SHOP TAG", true)]
        [InlineData(BuiltInCategory.OST_FabricationContainment, "SHOP TAG", BuiltInCategory.OST_FabricationContainmentTags, "SHOP TAG", true)]
        [InlineData(BuiltInCategory.OST_FabricationPipework, "SHOP TAG", BuiltInCategory.OST_FabricationDuctworkTags, "SHOP TAG", false)]
        [InlineData(BuiltInCategory.OST_PipeCurves, "SHOP TAG", BuiltInCategory.OST_FabricationPipeworkTags, "SHOP TAG", false)]
        public void TagFamilyIsTheNamedFamilyOfThePartsTagCategory(BuiltInCategory partCategory, string family, BuiltInCategory familyCategory, string specType, bool found)
        {
            // Only missing names that start with "VM" are loaded from the add-in's tag families.
            var (doc, _, _) = Setup();
            ElementId symbol = TagFamily(doc, family, familyCategory);
            FabricationPart part = Part(doc, XYZ.Zero, new XYZ(10, 0, 0), partCategory);
            var spec = new WELVANORTagSpec("SIZE", specType, "C1", 0, "CENTER", 0, "FALSE");

            Assert.Equal(found ? symbol : null, ContentManager.GetFabTagIdForPart(part, spec, false));
        }

        [Theory]
        [InlineData("C1", "CENTER", 10, 2.0, 0)]
        [InlineData("C2", "CENTER", 10, 118.0, 0)]
        [InlineData("CENTER", "ABOVE", 10, 60.0, 8)]
        [InlineData("C1", "BELOW", 10, 2.0, -8)]
        [InlineData("C1", "TOP/ABOVE", 10, 2.0, 4)]
        [InlineData("C1", "CENTER/BELOW", 10, 2.0, 0)]
        // Too short for the tag: it stays centred and goes below the part.
        [InlineData("C1", "CENTER/BELOW", 0.1, 0.6, -8)]
        public void TagIsPlacedByTheSpecLocationsAndOffsets(string lengthLocation, string widthLocation, double length, double xInches, double yInches)
        {
            // A 1 ft wide part along the view's right direction, offsets 2".
            var (doc, _, _) = Setup();
            TagFamily(doc, "SHOP TAG", BuiltInCategory.OST_FabricationDuctworkTags);
            FabricationPart part = Part(doc, XYZ.Zero, new XYZ(length, 0, 0));
            var spec = new WELVANORTagSpec("SIZE", "SHOP TAG", lengthLocation, 2 * Inch, widthLocation, 2 * Inch, "FALSE");

            IndependentTag tag = TagMethods.PlaceFabTag(part, spec);

            AssertPoint(xInches * Inch, yInches * Inch, 0, tag.TagHeadPosition);
        }

        [Theory]
        [InlineData("REDUCER", true)]
        [InlineData("STRAIGHT", false)]
        [InlineData("NONE", false)]
        public void AutoTagSizesStraightsJoinedToAChange(string neighbour, bool sized)
        {
            // AUTO TAG puts SIZE, ELEVATION and COMBO tags on straights next to a size, shape,
            // offset, branch or riser change.
            var (doc, _, _) = Setup();
            FabricationPart straight = Part(doc, XYZ.Zero, new XYZ(10, 0, 0));
            if (neighbour != "NONE")
            {
                FabricationPart next = Part(doc, XYZ.Zero, new XYZ(-2, 0, 0), straight: neighbour == "STRAIGHT", width2: neighbour == "REDUCER" ? 0.5 : 1);
                straight.PrimaryConnector().ConnectTo(next.PrimaryConnector());
            }

            Assert.Equal(sized, TagMethods.IsConnectedToChange(straight));
        }

        [Theory]
        [InlineData(0, 0, 10, true)]
        [InlineData(0, 0, -10, true)]
        [InlineData(10, 0, 0, false)]
        public void AutoTagLeavesOutRisersInTheView(double x, double y, double z, bool riser)
        {
            var (doc, _, _) = Setup();
            FabricationPart part = Part(doc, XYZ.Zero, new XYZ(x, y, z));

            Assert.Equal(riser, TagMethods.IsRiserInView(part, doc.ActiveView));
        }

        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(0, 0, 1)]
        public void RackOrdersItsStraightsAcrossTheRack(double x, double y, double z)
        {
            // Three parallel straights along X, stacked 1 ft apart along the given direction and
            // selected out of order.
            var (doc, db, _) = Setup();
            XYZ step = new XYZ(x, y, z);
            var straights = new[] { 0, 2, 1 }.Select(i => Part(doc, step * i, step * i + new XYZ(10, 0, 0))).ToList();

            var rack = new Rack(straights.ToList(), db);

            var order = rack.RackStraights.Select(r => straights.IndexOf(r.Straight)).ToList();
            Assert.True(order.SequenceEqual(new[] { 0, 2, 1 }) || order.SequenceEqual(new[] { 1, 2, 0 }), string.Join(",", order));
            Assert.Equal(1, Math.Abs(rack.WidthVector.DotProduct(step)), 6);
            Assert.Equal(0, rack.Plane.Normal.DotProduct(step), 6);
        }
    }
}

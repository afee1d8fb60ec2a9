using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR.Tests
{
    /// <summary>
    /// The MODEL and CONNECT pulldowns. MOVE, COPY, ALIGN CENTER, CONNECT and DISCONNECT run as
    /// commands on the stand-in, picks queued on the selection; ROTATE (its rule reads WinForms
    /// modifier keys), ALIGN TOP/BOTTOM and SET WORKPLANE (the keyboard) are followed through the
    /// WPF-free methods they rest on; ALIGN (a message box) is followed by reading.
    /// </summary>
    public class ModelTests
    {
        private static Connector End(int id, XYZ origin, XYZ facing, XYZ up, ConnectorProfileType shape)
        {
            Transform cs = Transform.Identity;
            cs.Origin = origin; cs.BasisZ = facing; cs.BasisY = up; cs.BasisX = up.CrossProduct(facing);
            return new Connector { Id = id, Origin = origin, CoordinateSystem = cs, Shape = shape, Radius = 0.5, Width = 2, Height = 1 };
        }

        /// <summary>A straight MEP curve from A to B with an end connector at each end facing out.</summary>
        private static MEPCurve Pipe(XYZ a, XYZ b, XYZ up = null, ConnectorProfileType shape = ConnectorProfileType.Round)
        {
            up ??= XYZ.BasisZ;
            XYZ dir = (b - a).Normalize();
            var pipe = VMREVIT.Document.AddElement(new MEPCurve { Location = new LocationCurve(Line.CreateBound(a, b)) });
            pipe.ConnectorManager.AddConnector(End(1, a, dir.Negate(), up, shape));
            pipe.ConnectorManager.AddConnector(End(2, b, dir, up, shape));
            pipe.BoundingBox = new BoundingBoxXYZ { Min = new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)), Max = new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)) };
            return pipe;
        }

        private static Connector C(MEPCurve pipe, int id) => pipe.ConnectorManager.Connectors.Cast<Connector>().First(x => x.Id == id);

        private static XYZ P(double x, double y, double z) => new XYZ(x, y, z);

        private static void AssertPoint(XYZ expected, XYZ actual) => Assert.True(expected.IsAlmostEqualTo(actual, 1e-6), $"expected {expected}, got {actual}");

        private static void AssertLine(MEPCurve pipe, XYZ start, XYZ end)
        {
            Curve curve = ((LocationCurve)pipe.Location).Curve;
            AssertPoint(start, curve.GetEndPoint(0));
            AssertPoint(end, curve.GetEndPoint(1));
        }

        private static Autodesk.Revit.UI.Selection.Selection Selection() => new UIApplication(VMREVIT.Document.Application).ActiveUIDocument.Selection;

        private static void Pick(Element element, XYZ point) => Selection().Picks.Enqueue(new Reference(element) { GlobalPoint = point });

        private static Result Run(IExternalCommand command)
        {
            string message = "";
            return command.Execute(new ExternalCommandData(new UIApplication(VMREVIT.Document.Application)), ref message, new ElementSet());
        }

        [Fact]
        public void MoveMepBringsTheSetOntoTheDestinationConnectorAndConnectsIt()
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            MEPCurve b = Pipe(P(20, -5, 0), P(20, 5, 0));
            Selection().SetElementIds(new List<ElementId> { a.Id });
            Pick(a, P(9, 0, 0));
            Pick(b, P(20, 4, 0));

            Assert.Equal(Result.Succeeded, Run(new MoveMEPCommand()));

            // Turned a quarter about the destination so the end faces back along +Y.
            AssertLine(a, P(20, 15, 0), P(20, 5, 0));
            Assert.Contains(C(b, 2), C(a, 2).GetConnectedConnectors());
            Assert.Equal(new[] { a.Id }, Selection().GetElementIds());
        }

        [Fact]
        public void MoveMepCancelsWhenTheOriginElementIsNotInTheSet()
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            MEPCurve b = Pipe(P(20, -5, 0), P(20, 5, 0));
            Selection().SetElementIds(new List<ElementId> { a.Id });
            Pick(b, P(20, 4, 0));

            Assert.Equal(Result.Cancelled, Run(new MoveMEPCommand()));
            AssertLine(a, P(0, 0, 0), P(10, 0, 0));
        }

        /// <summary>
        /// MoveMEPTransform: the set (a pipe whose +X end at (10,0,0) is the target, and a point
        /// element 1 ft above its start) goes to a connector at (20,5,0). Facing connectors need no
        /// turn; parallel ones flip about the target's Y; a rectangular end rolls its Y onto the
        /// destination's Y, a round one keeps its own.
        /// </summary>
        [Theory]
        [InlineData(-1, 0, 0, 0, 0, 1, true, 10, 5, 1)]
        [InlineData(1, 0, 0, 0, 0, 1, false, 30, 5, 1)]
        [InlineData(-1, 0, 0, 0, 1, 0, true, 10, 6, 0)]
        [InlineData(-1, 0, 0, 0, 1, 0, false, 10, 5, 1)]
        public void MoveTransformTurnsAndRollsTheSetOntoTheDestination(double dx, double dy, double dz, double yx, double yy, double yz, bool rectangular, double mx, double my, double mz)
        {
            TestHost.NewDocument();
            var shape = rectangular ? ConnectorProfileType.Rectangular : ConnectorProfileType.Round;
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0), null, shape);
            var marker = VMREVIT.Document.AddElement(new FamilyInstance { Location = new LocationPoint(P(0, 0, 1)) });
            marker.MEPModel = new MEPModel(marker);
            XYZ d = P(dx, dy, dz), destination = P(20, 5, 0);
            MEPCurve b = Pipe(destination - d * 10, destination, P(yx, yy, yz), shape);

            ModelingCommandMethods.MoveMEPTransform(MepElement.GetMepElements(new List<Element> { a, marker }),
                ModelingConnector.GetModelingConnector(C(a, 2)), ModelingConnector.GetModelingConnector(C(b, 2)));

            AssertPoint(P(mx, my, mz), ((LocationPoint)marker.Location).Point);
            AssertPoint(destination, C(a, 2).Origin);
            Assert.True(C(a, 2).IsConnected);
        }

        [Fact]
        public void CopyMepPlacesOneCopyPerDestinationUntilEscape()
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            MEPCurve b = Pipe(P(30, 5, 0), P(20, 5, 0));
            MEPCurve c = Pipe(P(0, 30, 0), P(0, 20, 0));
            Selection().SetElementIds(new List<ElementId> { a.Id });
            Pick(a, P(9, 0, 0));
            Pick(b, P(21, 5, 0));
            Pick(c, P(0, 21, 0));

            Assert.Equal(Result.Succeeded, Run(new CopyMEPCommand()));

            AssertLine(a, P(0, 0, 0), P(10, 0, 0));
            var copies = Selection().GetElementIds().Select(x => (MEPCurve)VMREVIT.Document.GetElement(x)).ToList();
            Assert.Equal(2, copies.Count);
            AssertLine(copies[0], P(10, 5, 0), P(20, 5, 0));
            AssertLine(copies[1], P(0, 10, 0), P(0, 20, 0));
            Assert.Contains(C(b, 2), C(copies[0], 2).GetConnectedConnectors());
            Assert.Contains(C(c, 2), C(copies[1], 2).GetConnectedConnectors());
            Assert.False(C(a, 2).IsConnected);
        }

        /// <summary>ROTATE MEP turns the set one step for each repeat pick of the axis element; Escape ends it.</summary>
        [Fact]
        public void RotateMepStepsOncePerRepickUntilEscape()
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            Pick(a, P(1, 0, 0));
            Pick(a, P(2, 0, 0));
            MepElement current = MepElement.GetMepElement(a);
            int steps = 0;
            while ((current = SelectionManager.GetMepElementToggle("", current)) != null)
            {
                Assert.Equal(a.Id, current.Element.Id);
                steps++;
            }
            Assert.Equal(2, steps);
        }

        [Fact]
        public void AlignMepCenterMovesTheOriginElementToTheDestinationHeight()
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 10), P(10, 0, 10));
            MEPCurve b = Pipe(P(20, 0, 12.5), P(30, 0, 12.5));
            Pick(a, P(9, 0, 10));
            Pick(b, P(21, 0, 12.5));

            Assert.Equal(Result.Succeeded, Run(new AlignMEPCenterCommand()));
            AssertLine(a, P(0, 0, 12.5), P(10, 0, 12.5));
            AssertLine(b, P(20, 0, 12.5), P(30, 0, 12.5));
        }

        /// <summary>
        /// ALIGN MEP TOP and BOTTOM move by the difference of these elevations. A connector at
        /// Z = 10 facing +X, its Y pointing down: round 1 ft; 2 × 1 rectangular on its side; a
        /// fabrication pipe adds its material thickness, and its insulation when Shift asks for it.
        /// </summary>
        [Theory]
        [InlineData(false, false, false, false, 10.5, 9.5)]
        [InlineData(true, true, false, false, 11, 9)]
        [InlineData(false, false, true, false, 10.51, 9.49)]
        [InlineData(false, false, true, true, 10.61, 9.39)]
        public void AlignTopAndBottomUseTheConnectorsVerticalExtent(bool rectangular, bool onSide, bool fabricationPipe, bool toInsulation, double top, double bottom)
        {
            TestHost.NewDocument();
            var shape = rectangular ? ConnectorProfileType.Rectangular : ConnectorProfileType.Round;
            Connector connector = End(1, P(0, 0, 10), XYZ.BasisX, onSide ? XYZ.BasisY.Negate() : XYZ.BasisZ.Negate(), shape);
            var part = VMREVIT.Document.AddElement(new FabricationPart { DomainType = ConnectorDomainType.Piping, MaterialThickness = 0.01, InsulationThickness = 0.1 });
            if (fabricationPipe)
                part.ConnectorManager.AddConnector(connector);
            else
                Pipe(P(-10, 0, 10), P(0, 0, 10)).ConnectorManager.AddConnector(connector);

            Assert.Equal(top, connector.GetTopElevation(toInsulation), 9);
            Assert.Equal(bottom, connector.GetBottomElevation(toInsulation), 9);
        }

        /// <summary>
        /// SET MEP WORKPLANE: the marker turns 45° about the connector axis per repeat pick, the
        /// view takes the resulting plane, and the marker goes off.
        /// </summary>
        [Fact]
        public void SetWorkplaneTurnsTheMarkerAndSetsTheViewPlane()
        {
            Document doc = TestHost.NewDocument();
            doc.ActiveView = doc.AddElement(new ViewPlan());
            UIControlledApplication host = VMREVIT.UICAPP;
            VMREVIT.UICAPP = new UIControlledApplication("2026", doc.Application);
            try
            {
                MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
                WorkplaneGraphicsServer.TurnOn(End(2, P(10, 0, 0), XYZ.BasisX, XYZ.BasisZ, ConnectorProfileType.Round).CoordinateSystem, 2);
                WorkplaneGraphicsServer.RotateForwards();
                Transform plane = VMREVIT.WorkplaneGraphicsServer.CoordinateSystem;
                AssertPoint(P(0, -Math.Sqrt(0.5), Math.Sqrt(0.5)), plane.BasisY);
                AssertPoint(XYZ.BasisX, plane.BasisZ);
                AssertPoint(P(10, 0, 0), plane.Origin);

                MepElement.GetMepElement(a).SetWorkPlane(plane);
                // The sketch plane holds the connector axis; its normal is the turned marker's Y.
                Plane sketch = doc.ActiveView.SketchPlane.GetPlane();
                AssertPoint(plane.BasisY, sketch.Normal);
                AssertPoint(XYZ.BasisX, sketch.XVec);
                AssertPoint(P(10, 0, 0), sketch.Origin);
                WorkplaneGraphicsServer.RotateBackwards();
            }
            finally
            {
                WorkplaneGraphicsServer.TurnOff();
                VMREVIT.UICAPP = host;
            }
            Assert.Null(VMREVIT.WorkplaneGraphicsServer);
        }

        /// <summary>The next marker starts at the last angle; turning back from 0° wraps to 315°.</summary>
        [Fact]
        public void WorkplaneMarkerStartsAtTheLastAngleWrappingBackwards()
        {
            Document doc = TestHost.NewDocument();
            UIControlledApplication host = VMREVIT.UICAPP;
            VMREVIT.UICAPP = new UIControlledApplication("2026", doc.Application);
            try
            {
                WorkplaneGraphicsServer.TurnOn(Transform.Identity, 1);
                WorkplaneGraphicsServer.RotateBackwards();
                WorkplaneGraphicsServer.TurnOff();
                WorkplaneGraphicsServer.TurnOn(Transform.Identity, 1);
                AssertPoint(P(Math.Sqrt(0.5), -Math.Sqrt(0.5), 0), VMREVIT.WorkplaneGraphicsServer.CoordinateSystem.BasisX);
                WorkplaneGraphicsServer.RotateForwards();
            }
            finally
            {
                WorkplaneGraphicsServer.TurnOff();
                VMREVIT.UICAPP = host;
            }
        }

        [Fact]
        public void ConnectMepJoinsPreselectedElementsWhereTheyMeet()
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            MEPCurve b = Pipe(P(10, 0, 0), P(20, 0, 0));
            Selection().SetElementIds(new List<ElementId> { a.Id, b.Id });

            Assert.Equal(Result.Succeeded, Run(new ConnectCommand()));
            Assert.Equal(new[] { C(b, 1) }, C(a, 2).GetConnectedConnectors());
            Assert.False(C(a, 1).IsConnected);
        }

        /// <summary>
        /// A free end joins the nearest free end of another element that faces it, within 0.05 ft
        /// and in the same domain.
        /// </summary>
        [Theory]
        [InlineData(0.04, false, false, false, true)]
        [InlineData(0.06, false, false, false, false)]
        [InlineData(0, true, false, false, false)]
        [InlineData(0, false, true, false, false)]
        [InlineData(0, false, false, true, false)]
        public void ConnectJoinsOnlyAFreeFacingEndNearby(double gap, bool sameFacing, bool otherDomain, bool taken, bool joined)
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            MEPCurve b = sameFacing ? Pipe(P(9, 0, 0), P(10, 0, 0)) : Pipe(P(10 + gap, 0, 0), P(20, 0, 0));
            Connector other = C(b, sameFacing ? 2 : 1);
            if (otherDomain) other.Domain = Domain.DomainPiping;
            if (taken) other.ConnectTo(new Connector());

            MepElement.Connect(new List<MepElement> { MepElement.GetMepElement(a) });
            Assert.Equal(joined, C(a, 2).GetConnectedConnectors().Contains(other));
        }

        /// <summary>
        /// Preselected elements lose every connection; a picked element loses only the one at the
        /// end nearest the pick.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DisconnectMepBreaksAllOrThePickedEnd(bool preselect)
        {
            TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            MEPCurve b = Pipe(P(10, 0, 0), P(20, 0, 0));
            MEPCurve c = Pipe(P(20, 0, 0), P(30, 0, 0));
            C(a, 2).ConnectTo(C(b, 1));
            C(b, 2).ConnectTo(C(c, 1));
            if (preselect)
                Selection().SetElementIds(new List<ElementId> { b.Id });
            else
                Pick(b, P(19, 0, 0));

            Assert.Equal(Result.Succeeded, Run(new DisconnectCommand()));
            Assert.Equal(!preselect, C(a, 2).IsConnected);
            Assert.False(C(c, 1).IsConnected);
        }

        [Fact]
        public void GetMepElementsKeepsMepPreselectionElsePromptsAndSelectsThePick()
        {
            Document doc = TestHost.NewDocument();
            MEPCurve a = Pipe(P(0, 0, 0), P(10, 0, 0));
            var plain = doc.AddElement(new FamilyInstance());
            Assert.Null(MepElement.GetMepElement(plain));

            Selection().SetElementIds(new List<ElementId> { plain.Id, a.Id });
            Assert.Equal(new[] { a.Id }, SelectionManager.GetMepElements().Select(x => x.Element.Id));

            Selection().SetElementIds(new List<ElementId> { plain.Id });
            Selection().Picks.Enqueue(new List<Reference> { new Reference(a), new Reference(plain) });
            Assert.Equal(new[] { a.Id }, SelectionManager.GetMepElements().Select(x => x.Element.Id));
            Assert.Equal(new[] { a.Id }, Selection().GetElementIds());

            Selection().SetElementIds(new List<ElementId>());
            Assert.Empty(SelectionManager.GetMepElements());
        }
    }
}

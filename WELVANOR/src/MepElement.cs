using Autodesk.Revit.DB;

namespace WELVANOR
{
    /// <summary>
    /// One MEP element (fabrication part, MEP curve or family instance with an MEP model) and its
    /// connector manager. Fabrication parts hand on to FabricationPartExtensions; the rest is
    /// worked out from the connectors.
    /// </summary>
    public class MepElement
    {
        /// <summary>
        /// The greatest gap between two connector origins that Connect still joins, as in
        /// FabricationPartExtensions.Couple.
        /// </summary>
        private const double ConnectTolerance = 0.05;

        public Element Element { get; }
        public ConnectorManager ConnectorManager { get; }

        private MepElement(Element NewElement, ConnectorManager NewConnectorManager)
        {
            Element = NewElement;
            ConnectorManager = NewConnectorManager;
        }

        /// <summary>
        /// Wraps the element when it has a connector manager, otherwise returns null.
        /// </summary>
        public static MepElement GetMepElement(Element Element)
        {
            ConnectorManager Manager = Element switch
            {
                FabricationPart Part => Part.ConnectorManager,
                MEPCurve Curve => Curve.ConnectorManager,
                FamilyInstance Instance => Instance.MEPModel?.ConnectorManager,
                _ => null
            };
            return Manager == null ? null : new MepElement(Element, Manager);
        }

        public static List<MepElement> GetMepElements(List<Element> Elements)
        {
            return Elements.Select(GetMepElement).Where(x => x != null).ToList();
        }

        private List<Connector> EndConnectors => ConnectorManager.Connectors.GetEndConnectors();

        public FabricationPart GetFabricationPart() => Element as FabricationPart;

        public bool IsFabHanger() => GetFabricationPart()?.IsAHanger() == true;

        /// <summary>
        /// The end connector nearest to Point, or null when there is none.
        /// </summary>
        public Connector GetEndConnectorAtPoint(XYZ Point) => ConnectorManager.Connectors.GetEndConnectorClosestToPoint(Point);

        /// <summary>
        /// Joins every free end connector to the free, facing end connector of another element
        /// at the same point.
        /// </summary>
        public void Connect() => Connect(new List<MepElement> { this });

        /// <summary>
        /// Fabrication parts are coupled together by FabricationPartExtensions.Couple (taps
        /// included); the other elements join each free end connector to its neighbour.
        /// </summary>
        public static void Connect(List<MepElement> MepElements)
        {
            List<MepElement> Valid = MepElements.Where(x => x.Element.IsValidObject).ToList();
            Valid.Select(x => x.GetFabricationPart()).Where(x => x != null).ToList().Couple();
            foreach (MepElement Item in Valid.Where(x => x.GetFabricationPart() == null))
            {
                foreach (Connector Connector in Item.EndConnectors.Where(x => !x.IsConnected))
                {
                    Connector Neighbor = Connector.GetNeighbor(ConnectTolerance);
                    if (Neighbor != null) { Connector.ConnectTo(Neighbor); }
                }
            }
        }

        /// <summary>
        /// Breaks every connection of every element in the list.
        /// </summary>
        public static void Disconnect(List<MepElement> MepElements)
        {
            foreach (MepElement Item in MepElements.Where(x => x.Element.IsValidObject))
            {
                Item.ConnectorManager.Connectors.Disconnect();
            }
        }

        public bool IsRiser() => GetFabricationPart()?.IsRiser() ?? EndConnectors.Any(x => x.IsRiser());

        /// <summary>
        /// Fabrication parts give their bottom elevation; other elements the bottom of their
        /// bounding box above their level (0 when unknown).
        /// </summary>
        public double GetBottom() => GetFabricationPart()?.GetBottom() ?? EndConnectors.FirstOrDefault()?.GetBottomElevationFromLevel() ?? 0;

        public double GetTop() => GetFabricationPart()?.GetTop() ?? EndConnectors.FirstOrDefault()?.GetTopElevationFromLevel() ?? 0;

        /// <summary>
        /// Fabrication parts give their centreline length, MEP curves the length of their location
        /// curve; other elements 0.
        /// </summary>
        public double GetCenterLineLength()
        {
            if (GetFabricationPart() is FabricationPart Part) { return Part.GetCenterLineLength(); }
            return Element is MEPCurve && Element.Location is LocationCurve Location ? Location.Curve.Length : 0;
        }

        /// <summary>
        /// The area of the largest connector times the centreline length, as for fabrication parts.
        /// </summary>
        public double GetVolume()
        {
            if (GetFabricationPart() is FabricationPart Part) { return Part.GetVolume(); }
            Connector Largest = ConnectorManager.Connectors.GetLargestConnector();
            return Largest == null ? 0 : Largest.GetArea() * GetCenterLineLength();
        }

        /// <summary>
        /// The diameter of a round primary connector; for rectangular and oval connectors the
        /// diameter of the round duct of equal friction (1.30·(ab)^0.625/(a+b)^0.25 and
        /// 1.55·A^0.625/P^0.25). 0 when there is no end connector.
        /// </summary>
        public double GetEquivalentDiameter()
        {
            Connector Connector = EndConnectors.FirstOrDefault();
            if (Connector == null) { return 0; }
            switch (Connector.Shape)
            {
                case ConnectorProfileType.Round:
                    return Connector.Radius * 2;
                case ConnectorProfileType.Rectangular:
                    return 1.30 * Math.Pow(Connector.Width * Connector.Height, 0.625) / Math.Pow(Connector.Width + Connector.Height, 0.25);
                case ConnectorProfileType.Oval:
                    return 1.55 * Math.Pow(Connector.GetArea(), 0.625) / Math.Pow(Connector.GetPerimeter(), 0.25);
            }
            return 0;
        }

        /// <summary>
        /// The domain of the primary connector: "HVAC", "PIPING", "ELECTRICAL" or "CABLE TRAY
        /// CONDUIT"; "" when undefined or when there is no end connector.
        /// </summary>
        public string GetDomain()
        {
            Connector Connector = EndConnectors.FirstOrDefault();
            if (Connector == null) { return ""; }
            return Connector.Domain switch
            {
                Domain.DomainHvac => "HVAC",
                Domain.DomainPiping => "PIPING",
                Domain.DomainElectrical => "ELECTRICAL",
                Domain.DomainCableTrayConduit => "CABLE TRAY CONDUIT",
                _ => ""
            };
        }

        /// <summary>
        /// Five points at the primary connector: its origin, then A and C on its profile along
        /// +Y and -Y (half the height), B and D along +X and -X (half the width). Null when the
        /// element has no end connector.
        /// </summary>
        public List<XYZ> GetPrimaryConnectorLayoutPoints()
        {
            Connector Connector = EndConnectors.FirstOrDefault();
            if (Connector == null) { return null; }
            Transform CS = Connector.CoordinateSystem;
            XYZ HalfHeight = CS.BasisY * (Connector.Height() / 2);
            XYZ HalfWidth = CS.BasisX * (Connector.Width() / 2);
            XYZ Origin = Connector.Origin;
            return new List<XYZ> { Origin, Origin + HalfHeight, Origin + HalfWidth, Origin - HalfHeight, Origin - HalfWidth };
        }

        /// <summary>
        /// The primary layout points moved to the midpoint between the first two end connectors.
        /// Null when there are fewer than two.
        /// </summary>
        public List<XYZ> GetMidLayoutPoints(List<XYZ> PrimaryPoints)
        {
            List<Connector> Connectors = EndConnectors;
            if (PrimaryPoints == null || Connectors.Count < 2) { return null; }
            return MoveLayoutPoints(PrimaryPoints, RevitMethods.Midpoint(Connectors[0].Origin, Connectors[1].Origin));
        }

        /// <summary>
        /// The primary layout points moved to the second end connector. Null when there is none.
        /// </summary>
        public List<XYZ> GetC2LayoutPoints(List<XYZ> PrimaryPoints)
        {
            List<Connector> Connectors = EndConnectors;
            if (PrimaryPoints == null || Connectors.Count < 2) { return null; }
            return MoveLayoutPoints(PrimaryPoints, Connectors[1].Origin);
        }

        private static List<XYZ> MoveLayoutPoints(List<XYZ> Points, XYZ NewOrigin)
        {
            XYZ Move = Points[0].VectorTo(NewOrigin);
            return Points.Select(x => x + Move).ToList();
        }

        /// <summary>
        /// Makes the plane through the transform's origin that holds its BasisZ and BasisX (normal
        /// BasisY) the work plane of the active view.
        /// </summary>
        public void SetWorkPlane(Transform CoordinateSystem)
        {
            Plane Plane = Plane.Create(new Frame(CoordinateSystem.Origin, CoordinateSystem.BasisZ, CoordinateSystem.BasisX, CoordinateSystem.BasisY));
            VMREVIT.Document.ActiveView.SketchPlane = SketchPlane.Create(VMREVIT.Document, Plane);
        }
    }
}

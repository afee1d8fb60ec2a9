// Stand-in for the Revit 2026 host API (RevitAPI.dll): MEP connectors, connector sets and managers.
using System.Collections;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
    public enum ConnectorType { End = 1, Curve = 2 }
    public enum Domain { DomainHvac, DomainElectrical, DomainPiping, DomainCableTrayConduit }
    public enum ConnectorDomainType { Undefined, Piping }

    public class Connector
    {
        private FabricationConnectorInfo fabricationInfo;
        /// <summary>
        /// Revit gives Connector no public constructor; this stub allows new connectors, which
        /// AddConnector then ties to an owner.
        /// </summary>
        public Connector() { }
        public int Id { get; set; }
        public Element Owner { get; set; }
        public bool IsValidObject => Owner?.IsValidObject ?? true;
        public ConnectorType ConnectorType { get; set; } = ConnectorType.End;
        public Domain Domain { get; set; } = Domain.DomainHvac;
        public ConnectorProfileType Shape { get; set; } = ConnectorProfileType.Round;
        public XYZ Origin { get; set; } = XYZ.Zero;
        // Revit hands out a new transform on each read, so a caller's changes don't reach the connector.
        public Transform CoordinateSystem { get => coordinateSystem.Multiply(Transform.Identity); set => coordinateSystem = value; }
        private Transform coordinateSystem = Transform.Identity;
        public double Width { get; set; }
        public double Height { get; set; }
        public double Radius { get; set; }
        /// <summary>
        /// Always 0 in this stub, since nothing sets it; Revit reports the connector's engagement
        /// length.
        /// </summary>
        public double EngagementLength { get; }
        public ConnectorSet AllRefs { get; private set; } = new ConnectorSet();
        public bool IsConnected => AllRefs.Size > 0;
        public void ConnectTo(Connector other)
        {
            AllRefs.Insert(other);
            other.AllRefs.Insert(this);
        }
        public void DisconnectFrom(Connector other)
        {
            AllRefs.Erase(other);
            other.AllRefs.Erase(this);
        }
        public FabricationConnectorInfo GetFabricationConnectorInfo() => fabricationInfo ??= new FabricationConnectorInfo();
        // A copied element's connector: same state, connected to nothing.
        internal Connector Copy() { var copy = (Connector)MemberwiseClone(); copy.AllRefs = new ConnectorSet(); return copy; }
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();
        public int Size => items.Count;
        public bool Insert(Connector item)
        {
            if (item == null || items.Contains(item)) return false;
            items.Add(item);
            return true;
        }
        public int Erase(Connector item) => items.Remove(item) ? 1 : 0;
        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
    }

    public class ConnectorManager
    {
        public ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors { get; } = new ConnectorSet();
        public Connector AddConnector(Connector connector)
        {
            connector.Owner = Owner;
            Connectors.Insert(connector);
            return connector;
        }
        internal ConnectorManager Copy(Element owner)
        {
            var copy = new ConnectorManager(owner);
            foreach (Connector connector in Connectors) copy.AddConnector(connector.Copy());
            return copy;
        }
    }
}

/*
 * Wraps one end connector of a fabrication part by its position in the part's end-connector list.
 * The Revit connector is fetched again on every access to Connector, while Info and
 * ConnectorDefinition are captured once in the constructor. GetEndConnectors builds one wrapper
 * per end-type connector and orders them by fabrication index.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORConnector : System.IEquatable<WELVANORConnector>
    {
        /// <summary>
        /// Position in Part.ConnectorManager.Connectors.GetEndConnectors(), not the fabrication
        /// index; it stays correct only while that list keeps its order.
        /// </summary>
        public readonly int Index;
        public readonly FabricationPart Part;
        public readonly WELVANORConnectorDefinition ConnectorDefinition;
        public readonly FabricationConnectorInfo Info;

        public Autodesk.Revit.DB.Connector Connector
        {
            get { return Part.ConnectorManager.Connectors.GetEndConnectors()[Index]; }
        }

        public WELVANORConnector(FabricationPart NewPart, int NewIndex)
        {
            Index = NewIndex;
            Part = NewPart;
            FabricationConnectorInfo TempInfo = Connector.GetFabricationConnectorInfo();
            // Snapshot taken at construction; GetConnectorDefinition reads the current value
            // instead.
            ConnectorDefinition = new WELVANORConnectorDefinition(TempInfo.BodyConnectorId);
            Info = Connector.GetFabricationConnectorInfo();
        }

        public void Disconnect()
        {
            // Removes every connection this end has, leaving the connectors on the other elements
            // unjoined.
            foreach (Autodesk.Revit.DB.Connector Other in Connector.AllRefs)
            {
                Connector.DisconnectFrom(Other);
            }
        }

        public WELVANORConnectorDefinition GetConnectorDefinition()
        {
            return new WELVANORConnectorDefinition(Connector.GetFabricationConnectorInfo().BodyConnectorId);
        }

        public static List<WELVANORConnector> GetEndConnectors(FabricationPart Part)
        {
            List<WELVANORConnector> Result = new();
            // An invalid or deleted part yields an empty list rather than an exception.
            if (!Part.IsValidObject) { return Result; }            
            List<Autodesk.Revit.DB.Connector> PartConnectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            for (int p = 0; p < PartConnectors.Count; p++)
            {
                Autodesk.Revit.DB.Connector C = PartConnectors[p];
                if (C.ConnectorType == ConnectorType.End)
                {
                    // p is the list position, so the Connector property later finds this same
                    // connector.
                    Result.Add(new WELVANORConnector(Part, p));
                }
            }
            // Sorting by FabricationIndex gives a fabrication-defined order; for example,
            // connectors found at positions 0 and 1 with fabrication indices 1 and 0 come back
            // swapped.
            Result = Result.OrderBy(x => x.Info.FabricationIndex).ToList();
            return Result;
        }

        public override string ToString()
        {
            return ConnectorDefinition.ToString();
        }

        public bool Equals(WELVANORConnector OtherObject)
        {
            if (OtherObject == null) { return false; }
            return Connector == OtherObject.Connector;
        }
    }
}

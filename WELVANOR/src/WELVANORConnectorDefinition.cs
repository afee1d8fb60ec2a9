/*
 * Wraps a fabrication connector definition ID and reads its name and group from the document's
 * fabrication configuration on demand. The static list method wraps every definition for a domain
 * and profile, adds an entry with ID 0, and sorts by group name. Equality uses the ID alone.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORConnectorDefinition : System.IEquatable<WELVANORConnectorDefinition>
    {
        public readonly int ID;

        public WELVANORConnectorDefinition(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            return VMREVIT.Document.FabConfig().GetFabricationConnectorName(ID).ToUpper();
        }

        public static List<WELVANORConnectorDefinition> GetConnectorsDefinitions(ConnectorDomainType Domain, ConnectorProfileType Shape)
        {
            List<int> GenericConnectors = VMREVIT.Document.FabConfig().GetAllFabricationConnectorDefinitions(Domain, Shape).ToList();
            List<WELVANORConnectorDefinition> ConnectorList = new();
            foreach (int ConnectorIndex in GenericConnectors)
            {
                ConnectorList.Add(new WELVANORConnectorDefinition(ConnectorIndex));
            }
            WELVANORConnectorDefinition None = new(0);
            ConnectorList.Add(None);
            // Sorting calls GetGroupName per comparison, so each sort queries the configuration
            // repeatedly; entries with an empty group sort under "NONE".
            return ConnectorList.OrderBy(x => x.GetGroupName()).ToList();
        }

        public string GetGroupName()
        {
            string Group = VMREVIT.Document.FabConfig().GetFabricationConnectorGroup(ID).ToUpper();
            // An empty group is shown as "NONE", so callers never see a blank group.
            if (Group == "") { return "NONE"; }
            return Group;
        }

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORConnectorDefinition OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

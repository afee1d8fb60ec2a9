/*
 * Wraps an insulation specification ID with name and group lookups in the document's fabrication
 * configuration. GetInsulationSpecs lists every specification plus an entry with ID 0, sorted by
 * group name. Equality compares IDs only.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORInsulationSpec : System.IEquatable<WELVANORInsulationSpec>
    {
        public readonly int ID;

        public WELVANORInsulationSpec(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            return VMREVIT.Document.FabConfig().GetInsulationSpecificationName(ID).ToUpper();
        }

        public static List<WELVANORInsulationSpec> GetInsulationSpecs()
        {
            List<int> GenericInsulationSpecs = VMREVIT.Document.FabConfig().GetAllInsulationSpecifications(null).ToList();
            List<WELVANORInsulationSpec> SpecificationList = new();
            foreach (int MaterialIndex in GenericInsulationSpecs)
            {
                SpecificationList.Add(new WELVANORInsulationSpec(MaterialIndex));
            }
            WELVANORInsulationSpec None = new(0);
            // Added after the configured specifications, so the list always has at least one entry
            // even when the configuration has none.
            SpecificationList.Add(None);
            return SpecificationList.OrderBy(x => x.GetGroupName()).ToList();
        }

        public string GetGroupName()
        {
            string Group = VMREVIT.Document.FabConfig().GetInsulationSpecificationGroup(ID).ToUpper();
            // An empty group becomes "NONE", and that label takes part in the sort in
            // GetInsulationSpecs.
            if (Group == "") { return "NONE"; }
            return Group;
        }

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORInsulationSpec OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

/*
 * Wraps a fabrication specification ID and reads its upper-cased name and group from the
 * document's configuration. GetSpecs returns every specification plus an entry with ID 0, sorted
 * by group name, and equality compares IDs only.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORSpec : System.IEquatable<WELVANORSpec>
    {
        public readonly int ID;

        public WELVANORSpec(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            return VMREVIT.Document.FabConfig().GetSpecificationName(ID).ToUpper();
        }

        public static List<WELVANORSpec> GetSpecs()
        {
            List<int> GenericSpecs = VMREVIT.Document.FabConfig().GetAllSpecifications(null).ToList();
            List<WELVANORSpec> SpecificationList = new();
            foreach (int SpecificationIndex in GenericSpecs)
            {
                SpecificationList.Add(new WELVANORSpec(SpecificationIndex));
            }
            WELVANORSpec None = new(0);
            // The ID 0 entry is always added, so the list is never empty even without configured
            // specifications.
            SpecificationList.Add(None);
            return SpecificationList.OrderBy(x => x.GetGroupName()).ToList();
        }

        public string GetGroupName()
        {
            string Group = VMREVIT.Document.FabConfig().GetSpecificationGroup(ID).ToUpper();
            // An empty group is replaced by "NONE", which is also the key used when sorting
            // GetSpecs.
            if (Group == "") { return "NONE"; }
            return Group;
        }

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORSpec OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

/*
 * Wraps a fabrication material ID, reading its upper-cased name and group from the document's
 * configuration. GetMaterials lists every configured material sorted by group name. Unlike the
 * specification lists, it adds no ID 0 entry, so an empty configuration yields an empty list.
 * Equality compares IDs only.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    [System.Serializable]
    public class WELVANORMaterial : System.IEquatable<WELVANORMaterial>
    {
        public readonly int ID;

        public WELVANORMaterial(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            return VMREVIT.Document.FabConfig().GetMaterialName(ID).ToUpper();
        }

        public static List<WELVANORMaterial> GetMaterials()
        {
            List<int> GenericMaterials = VMREVIT.Document.FabConfig().GetAllMaterials(null).ToList();
            List<WELVANORMaterial> MatList = new();
            foreach (int MaterialIndex in GenericMaterials)
            {
                MatList.Add(new WELVANORMaterial(MaterialIndex));
            }
            return MatList.OrderBy(x => x.GetGroupName()).ToList();
        }

        public string GetGroupName()
        {
            string Group = VMREVIT.Document.FabConfig().GetMaterialGroup(ID).ToUpper();
            // A material with an empty group is reported and sorted as "NONE".
            if (Group == "") { return "NONE"; }
            return Group;
        }

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORMaterial OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

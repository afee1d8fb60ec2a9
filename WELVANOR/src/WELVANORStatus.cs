/*
 * Wraps a part status ID and reads its description from the document's fabrication configuration.
 * The ID -1 is reserved for an entry named "NONE". GetStatuses lists every configured status plus
 * that entry, sorted by name. Equality compares IDs only.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORStatus : System.IEquatable<WELVANORStatus>
    {
        public readonly int ID;

        public WELVANORStatus(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            // -1 short-circuits before any configuration lookup; an empty description for a real
            // ID is also shown as "NONE".
            if (ID == -1) { return "NONE"; }
            string Result = VMREVIT.Document.FabConfig().GetPartStatusDescription(ID).ToUpper();
            if (string.IsNullOrEmpty(Result)) { return "NONE"; }
            return Result;
        }

        public static List<WELVANORStatus> GetStatuses()
        {
            List<int> CustomDataIndexes = VMREVIT.Document.FabConfig().GetAllPartStatuses().ToList();
            List<WELVANORStatus> WELVANORStatus = new();
            foreach (int x in CustomDataIndexes)
            {
                WELVANORStatus.Add(new WELVANORStatus(x));
            }
            // Added after the configured statuses; after sorting it sits among them by its "NONE"
            // name, not at a fixed position.
            WELVANORStatus.Add(new WELVANORStatus(-1));
            return WELVANORStatus.OrderBy(x => x.GetName()).ToList();
        }

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORStatus OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

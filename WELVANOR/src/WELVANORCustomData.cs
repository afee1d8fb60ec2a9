/*
 * Wraps a part custom-data ID, reading its upper-cased name and data type from the document's
 * fabrication configuration on each call. FromName searches the full name-sorted list produced by
 * GetAllCustomData. Two instances are equal when their IDs match.
 */
using Autodesk.Revit.DB.Fabrication;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class WELVANORCustomData : System.IEquatable<WELVANORCustomData>
    {
        public readonly int ID;

        public WELVANORCustomData(int NewID)
        {
            ID = NewID;
        }

        public string GetName()
        {
            string Result = VMREVIT.Document.FabConfig().GetPartCustomDataName(ID).ToUpper();
            return Result;
        }

        public FabricationCustomDataType GetDataType()
        {
            return VMREVIT.Document.FabConfig().GetPartCustomDataType(ID);
        }

        public static WELVANORCustomData FromName(string NewName)
        {
            List<WELVANORCustomData> AllData = GetAllCustomData();
            // Both sides are upper-cased, so the lookup ignores case; the first match wins, and
            // null comes back when no name matches.
            return AllData.FirstOrDefault(x => x.GetName() == NewName.ToUpper());
        }

        public static List<WELVANORCustomData> GetAllCustomData()
        {
            List<int> CustomDataIndexes = VMREVIT.Document.FabConfig().GetAllPartCustomData().ToList();
            List<WELVANORCustomData> WELVANORData = new();
            foreach (int x in CustomDataIndexes)
            {
                WELVANORData.Add(new WELVANORCustomData(x));
            }
            // Ordered alphabetically by upper-cased name, with each comparison fetching names from
            // the configuration.
            return WELVANORData.OrderBy(x => x.GetName()).ToList();
        }        

        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORCustomData OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

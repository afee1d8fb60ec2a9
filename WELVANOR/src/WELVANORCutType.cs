/*
 * Maps a numeric cut-type ID to a fixed upper-case label without touching the document, and
 * compares cut types by ID alone.
 */
namespace WELVANOR
{
    public class WELVANORCutType : System.IEquatable<WELVANORCutType>
    {
        public readonly int ID;

        public WELVANORCutType(int NewID)
        {
            ID = NewID;
        }

        /// <summary>
        /// IDs 0 to 10 have their own labels, for example 4 gives "OVAL STRAIGHT". Any other value,
        /// such as 11 or -1, falls through the switch to "OTHER".
        /// </summary>
        public string GetName()
        {
            switch (ID)
            {
                case 0:
                    return "NOT SET";
                case 1:
                    return "MACHINE";
                case 2:
                    return "DECOILED STRAIGHT";
                case 3:
                    return "ROUND STRAIGHT";
                case 4:
                    return "OVAL STRAIGHT";
                case 5:
                    return "DRAW ONLY";
                case 6:
                    return "GUILLOTINE";
                case 7:
                    return "EQUIPMENT";
                case 8:
                    return "PIPEWORK";
                case 9:
                    return "WRAPPED";
                case 10:
                    return "ROTARY";
            }

            return "OTHER";
        }



        public override string ToString()
        {
            return GetName();
        }

        public bool Equals(WELVANORCutType OtherObject)
        {
            if (OtherObject == null) { return false; }
            return ID == OtherObject.ID;
        }
    }
}

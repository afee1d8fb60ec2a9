/*
 * Lists the product-list entries of a fabrication part as ID-and-name pairs and compares them by
 * both values.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WELVANOR
{
    public class WELVANORProduct : System.IEquatable<WELVANORProduct>
    {
        public readonly int ID;
        public readonly string Name;

        public WELVANORProduct(int NewID, string NewName)
        {
            ID = NewID;
            Name = NewName;
        }

        public static List<WELVANORProduct> GetProducts(FabricationPart Part)
        {
            List<WELVANORProduct> Result = new();
            // A ProductListEntry of -1 yields an empty list; otherwise there is one product per
            // entry, with ID equal to its position, so a part with 3 entries gives IDs 0, 1 and 2.
            if (Part.ProductListEntry != -1)
            {
                for (int x = Part.GetProductListEntryCount(), i = 0; i < x; i++)
                {
                    string ProductName = Part.GetProductListEntryName(i).ToUpper();
                    Result.Add(new WELVANORProduct(i, ProductName));
                }
            }
            return Result;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(WELVANORProduct OtherObject)
        {
            if (OtherObject == null) { return false; }
            // Both ID and name must match, so the same position on a part with different entry
            // names is a different product.
            return ID == OtherObject.ID && Name == OtherObject.Name;
        }
    }
}

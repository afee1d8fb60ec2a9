/*
 * Holds the line colour, fill colour, line weight, material and active flag for one service type,
 * identified by ServiceTypeID. Names are resolved on demand through WELVANORServiceType, and
 * equality compares ServiceTypeID alone.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Windows.Media;
using WELVANOR;

namespace WELVANOR
{
    [Serializable]
    public class WELVANORGraphicSpec : IEquatable<WELVANORGraphicSpec>
    {
        public bool IsActive { get; set; }
        /// <summary>
        /// Stays -1 unless the constructor supplies another ID; VMRDBService creates its specs with
        /// -1.
        /// </summary>
        public readonly int ServiceTypeID = -1;
        public string LineColor { get; set; } = Colors.White.ToString();
        public string FillColor { get; set; } = Colors.White.ToString();
        public int LineWeight { get; set; } = 4;
        public WELVANORRevitMaterial RevitMaterial { get; set; } = new WELVANORRevitMaterial(null);

        public WELVANORGraphicSpec(int NewID)
        {
            this.ServiceTypeID = NewID;
        }
        public WELVANORGraphicSpec Copy()
        {
            // The ID is passed to the constructor because ServiceTypeID is readonly and cannot be
            // set afterwards.
            WELVANORGraphicSpec Output = new WELVANORGraphicSpec(this.ServiceTypeID);
            Output.IsActive = this.IsActive;
            Output.LineColor = this.LineColor;
            Output.FillColor = this.FillColor;
            Output.LineWeight = this.LineWeight;
            Output.RevitMaterial = this.RevitMaterial;
            return Output;
        }
        public string GetServiceTypeName()
        {
            WELVANORServiceType ServiceType = new WELVANORServiceType(this.ServiceTypeID);
            return ServiceType.GetName();
        }
        public string GetRuleFilterName()
        {
            WELVANORServiceType ServiceType = new WELVANORServiceType(this.ServiceTypeID);
            // Same form as VMRDBService.GetRuleFilterName: the letters and digits of the type
            // name, upper-cased, after "VM ". Example: "Supply Air" gives "VM SUPPLYAIR".
            String Name = new String(ServiceType.GetName().Where(x => Char.IsLetterOrDigit(x)).ToArray()).ToUpper();
            Name = "VM " + Name;
            return Name;
        }
        /// <summary>
        /// Null returns false; colours, weight and material are not compared.
        /// </summary>
        public bool Equals(WELVANORGraphicSpec OtherObject)
        {
            if (OtherObject == null)
            {
                return false;
            }

            if (this.ServiceTypeID == OtherObject.ServiceTypeID)
            {
                return true;
            }
            return false;
        }
    }
}

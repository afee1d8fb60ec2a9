/*
 * Identifies a fabrication service button by service ID, palette index and button index, and
 * fetches the live Revit button from the document's fabrication configuration whenever it is
 * needed. The static helpers build the button list through WELVANORService.GetButtons. Opening
 * candidates are filtered by creating a temporary part for each button and rolling it back.
 * Equality and the display name both go back to the configuration each time.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    [System.Serializable]
    public class WELVANORButton : System.IEquatable<WELVANORButton>
    {
        public readonly int ServiceID;
        public readonly int PaletteIndex;
        public readonly int ButtonIndex;

        public WELVANORButton(int NewServiceID, int NewPaletteInxex, int NewButtonIndex)
        {
            ServiceID = NewServiceID;
            PaletteIndex = NewPaletteInxex;
            ButtonIndex = NewButtonIndex;
        }

        /// <summary>
        /// Nothing is cached: each call looks up the service and the button again, so the indices
        /// must still be valid in the current configuration.
        /// </summary>
        public FabricationServiceButton GetFabButton()
        {
            FabricationService FabService = VMREVIT.Document.FabConfig().GetService(ServiceID);
            FabricationServiceButton Button = FabService.GetButton(PaletteIndex, ButtonIndex);
            return Button;
        }

        public static List<WELVANORButton> GetOpeningButtons(int ServiceID)
        {
            FabricationService FabService = VMREVIT.Document.FabConfig().GetService(ServiceID);
            WELVANORService Service = new WELVANORService(FabService);
            List<WELVANORButton> ServiceButtons = Service.GetButtons();
            ServiceButtons = ServiceButtons.Where((x) => x.IsValidForOpening()).ToList();
            return ServiceButtons;
        }

        /// <summary>
        /// Only the button name is upper-cased before the comparison, so Name must already be
        /// upper-case to match; with no match the result is null.
        /// </summary>
        public static FabricationServiceButton GetFabButton(int ServiceID, string Name)
        {
            FabricationService FabService = VMREVIT.Document.FabConfig().GetService(ServiceID);
            WELVANORService Service = new WELVANORService(FabService);
            List<WELVANORButton> ServiceButtons = Service.GetButtons();
            List<FabricationServiceButton> ValidFabricationButtons = ServiceButtons.Select(x => x.GetFabButton()).ToList();
            return ValidFabricationButtons.FirstOrDefault(x => x.Name.ToUpper() == Name);
        }

        /// <summary>
        /// A button qualifies only when a first level exists and the button is a valid straight. It
        /// also needs a part, created from it on that level inside a transaction that is always
        /// aborted, to not be a product list. The temporary part therefore never stays in the
        /// model.
        /// </summary>
        public bool IsValidForOpening()
        {
            bool Result = false;
            ElementId SelectedLevelObject = RevitMethods.GetFirstLevel();
            if (SelectedLevelObject == null) { return false; }
            FabricationServiceButton Button = GetFabButton();
            if (Button.IsValidObject && Button.IsStraight)
            {
                using (VMTransaction TempTransaction = new VMTransaction("TEMP", false))
                {
                    FabricationPart Part = FabricationPart.Create(VMREVIT.Document, Button, 0, SelectedLevelObject);
                    Result = !Part.IsProductList();
                    TempTransaction.Abort();
                }
            }
            return Result;
        }

        public override string ToString()
        {
            FabricationServiceButton TempFabButton = GetFabButton();
            // Upper-cased, so names differing only in case compare equal in Equals.
            return TempFabButton.Name.ToUpper();
        }

        public bool Equals(WELVANORButton OtherObject)
        {
            if(OtherObject == null) { return false; }
            // Beyond the three indices, the resolved names must match too, so every comparison
            // queries the configuration twice.
            return OtherObject.ServiceID == ServiceID
                && OtherObject.PaletteIndex == PaletteIndex
                && OtherObject.ButtonIndex == ButtonIndex
                && OtherObject.ToString() == ToString();
        }
    }
}

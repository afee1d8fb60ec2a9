/*
 * Tags a group of parallel fabrication straights as one rack. The shared tag view checks and the
 * database lookup run first, and then the selected straights are validated. A Rack built from the
 * straights and the database places its tags at a point the user picks on the rack's plane, all
 * inside one transaction. Any exception becomes the command's message with a Failed result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using static WELVANOR.SelectionManager;
using static WELVANOR.VMREVIT;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class RackTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                if (!TagMethods.CanDoTagCommand())
                {
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                WELVANORDatabase DB = WELVANORDatabase.GetVDCDatabase();
                if (DB == null)
                {
                    MessageBox MB = new MessageBox(ProductName, ProductName, "INVALID DATABASE", true);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                List<FabricationPart> StraightsToTag = GetStraights();
                // A rack needs at least two straights; a smaller selection is rejected before
                // anything is built.
                if (StraightsToTag.Count < 2)
                {
                    MessageBox MB = new MessageBox(ProductName, ProductName, "INVALID SELECTION", true);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                foreach (FabricationPart Part in StraightsToTag)
                {
                    // Every straight is compared with the first within a 0.02 tolerance, so a
                    // single off-angle straight cancels the whole command; the first straight
                    // compares with itself.
                    if (!Part.IsParallelWith(StraightsToTag[0], 0.02))
                    {
                        MessageBox MB = new MessageBox(ProductName, ProductName, "THE SELECTED STRAIGHTS ARE NOT PARALLEL", true);
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }
                }
                using (VMTransaction T = new VMTransaction("RACK TAG"))
                {
                    // The rack is built inside the transaction, so the Abort below also undoes any
                    // change made while building it if the user cancels the pick.
                    Rack NewRack = new Rack(StraightsToTag, DB);
                    // The pick is limited to the rack's plane, and a null result means the user
                    // cancelled.
                    XYZ TagLocation = GetPointOnPlane(NewRack.Plane, "SELECT PLACEMENT POINT");
                    if (TagLocation == null)
                    {
                        T.Abort();
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }
                    NewRack.PlaceTags(TagLocation);
                    T.Commit();
                }
            }
            catch (Exception ex)
            {
                // The exception text goes back through the ref message parameter together with a
                // Failed result.
                message = ex.Message;
                return Autodesk.Revit.UI.Result.Failed;
            }
            // Exceptions are reported as Failed above, so reaching here means tagging completed.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

/*
 * Sets the bearing length of selected bearing hangers to a typed value, while keeping each bearer
 * centred where it was. Selected parts are filtered down to hangers. A length is read from an
 * inch-or-millimetre window, and each bearing hanger is changed inside one transaction. Exceptions
 * are reported through VMREVIT.HandleError.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class SetBearingLengthCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                List<FabricationPart> First = SelectionManager.GetHangers();
                if (First.Count < 1) { return Result.Cancelled; }

                var fabricationParts = from element in First
                                       where (element.IsAHanger())
                                       select element;

                int fabricationPartsCount = fabricationParts.Count();

                if (fabricationPartsCount < 1)
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO HANGERS WERE SELECTED", true);
                }

                InputInchOrMMWindow window = new InputInchOrMMWindow("SET BEARING LENGTH", "LENGTH");
                // Closing with X, or entering zero or a negative length, cancels before any
                // transaction starts.
                if (window.Window.ClosedWithX) { return Result.Cancelled; }
                double length = window.GetUnit();
                if (length <= 0) { return Result.Cancelled; }

                using (VMTransaction tx = new VMTransaction("SET BEARING LENGTH", false))
                {
                    foreach (FabricationPart fab in fabricationParts)
                    {
                        // Hangers without a bearer are skipped, because the bearer centerline is
                        // needed to restore their position.
                        if (fab.IsBearingHanger())
                        {
                            FabricationHostedInfo info = fab.GetHostedInfo();
                            Line centerline = info.GetBearerCenterline();
                            // The old bearer midpoint is the anchor. If changing the length shifts
                            // the midpoint 3 in along the bearer, the move below brings the hanger
                            // 3 in back.
                            XYZ fromPoint = RevitMethods.Midpoint(centerline.GetEndPoint(0), centerline.GetEndPoint(1));

                            HangerMethods.SetBearingLength(fab, length);
                            Line newcenterline = fab.GetHostedInfo().GetBearerCenterline();
                            XYZ toPoint = RevitMethods.Midpoint(newcenterline.GetEndPoint(0), newcenterline.GetEndPoint(1));
                            fab.Location.Move(RevitMethods.VectorTo(toPoint, fromPoint));
                        }
                    }

                    tx.Commit();
                }

            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;

        }
    }
}

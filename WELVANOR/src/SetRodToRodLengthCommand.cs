/*
 * Sets the rod-to-rod distance of selected bearing hangers to a typed length, while keeping each
 * bearer's midpoint in place. The selection, hanger filter and length prompt match
 * SetBearingLengthCommand. Only the change applied to each hanger differs.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class SetRodToRodLengthCommand : WELVANORExternalCommand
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

                InputInchOrMMWindow window = new InputInchOrMMWindow("SET ROD TO ROD LENGTH", "LENGTH");
                // A window closed with X, or a length that is not positive, ends the command
                // before any model change.
                if (window.Window.ClosedWithX) { return Result.Cancelled; }
                double length = window.GetUnit();
                if (length <= 0) { return Result.Cancelled; }


                using (VMTransaction tx = new VMTransaction("SET ROD TO ROD LENGTH", false))
                {
                    foreach (FabricationPart fab in fabricationParts)
                    {
                        // Only bearing hangers are changed. Other hangers in the selection are
                        // left as they are.
                        if (fab.IsBearingHanger())
                        {
                            Line centerline = fab.GetHostedInfo().GetBearerCenterline();
                            // The bearer midpoint is recorded before SetRodToRod, which can shift
                            // the bearer.
                            XYZ fromPoint = RevitMethods.Midpoint(centerline.GetEndPoint(0), centerline.GetEndPoint(1));

                            HangerMethods.SetRodToRod(fab, length);

                            Line newcenterline = fab.GetHostedInfo().GetBearerCenterline();
                            XYZ toPoint = RevitMethods.Midpoint(newcenterline.GetEndPoint(0), newcenterline.GetEndPoint(1));
                            // The hanger is moved by the vector from the new midpoint back to the
                            // old one. For example, a midpoint that drifted 2 in is moved 2 in
                            // back.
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

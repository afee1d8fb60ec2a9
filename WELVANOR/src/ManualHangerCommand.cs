/*
 * Places one hanger on a straight the user picks, at a point the user picks along it. The straight
 * is first wrapped as a MepElement so a point can be picked along it. A single-part SystemRun, a
 * HangerRun and a HangerStraight are then built around the straight. The hanger is placed at the
 * straight's mid-length, then moved by the vector from the straight's center point to the picked
 * point.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ManualHangerCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            WELVANORDatabase database = WELVANORDatabase.GetVDCDatabase();
            if (database == null)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return Result.Cancelled;
            }

            FabricationPart? Straight = SelectionManager.GetStraight("SELECT FABRICATION STRAIGHT");
            if (Straight == null) { return Result.Cancelled; }

            // GetPointAlongPart needs the MepElement, so a straight that cannot be wrapped stops
            // the command with a message.
            MepElement? mep = MepElement.GetMepElement(Straight);
            if (mep == null)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID ELEMENT", true);
                return Result.Cancelled;
            }

            try
            {
                using (VMTransaction tx = new VMTransaction("MANUAL HANGER", false))
                {
                    // The point is picked after the transaction object is created, so a cancelled
                    // pick must abort it before returning.
                    XYZ selectionPoint = SelectionManager.GetPointAlongPart(mep, "SELECT POINT");
                    if (selectionPoint == null)
                    {
                        tx.Abort();
                        return Result.Cancelled;
                    }

                    SystemPart systemPart = SystemPart.FromElement(Straight);
                    // The run direction is the reverse of the first end connector's direction.
                    XYZ Direction = Straight.ConnectorManager.Connectors.GetEndConnectors().First().OppositeDirection();

                    SystemRun systemRun = new SystemRun(systemPart, Direction, false);
                    HangerRun hangerSet = new HangerRun(systemRun, database, false);
                    HangerStraight hanger = HangerStraight.GetHangerStraight(Straight, hangerSet, database, false);

                    if (hanger != null)
                    {
                        // The move below is measured from the straight's center point, so the
                        // hanger is first placed at half the centerline length. For example, a 10
                        // ft straight gets the hanger at 5 ft, and it is then shifted by the
                        // offset from the center to the picked point.
                        FabricationPart? newHanger = hanger.PlaceHanger(Straight.CenterlineLength / 2);
                        if (newHanger != null)
                        {
                            ElementTransformUtils.MoveElement(VMREVIT.Document, newHanger.Id, RevitMethods.VectorTo(TagMethods.CenterPoint(Straight), selectionPoint));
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

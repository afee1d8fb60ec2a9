/*
 * Prompts for an increment and rounds the bearer length of each selected bearing hanger up to a
 * multiple of it, in one transaction. After HangerMethods.RoundBearingLength lengthens a bearer,
 * the hanger is moved so the bearer's midpoint goes back to where it was.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Linq;

namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class RoundBearingLengthCommand : WELVANORExternalCommand {
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements) {
        try {

            var hangerElements = SelectionManager.GetHangers();
            if (hangerElements.Count < 1)
                return Result.Cancelled;


            var hangers = hangerElements.Where(x => x.IsAHanger());
            // When no selection passes IsAHanger, the message is shown but the command does not
            // return.
            if (hangers.Count() < 1)
                new MessageBox(
                    VMREVIT.ProductName,
                    VMREVIT.ProductName,
                    "NO HANGERS WERE SELECTED",
                    true);

            var window = new InputInchOrMMWindow("ROUND BEARING LENGTH", "LENGTH");
            if (window.Window.ClosedWithX) return Result.Cancelled;
            double roundingIncrement = window.GetUnit();

            // Zero is refused as well as negatives, since the increment is used as a divisor.
            if (roundingIncrement <= 0.0) return Result.Cancelled;

            using (var transaction = new VMTransaction("ROUND BEARING LENGTH", false)) {

                foreach (var hanger in hangers) {
                    if (hanger.IsBearingHanger()) {
                        var hostedInfo = hanger.GetHostedInfo();
                        var bearer = hostedInfo.GetBearerCenterline();
                        // Midpoint before rounding, used as the target for the move below.
                        var location = RevitMethods.Midpoint(bearer.GetEndPoint(0), bearer.GetEndPoint(1));
                        HangerMethods.RoundBearingLength(hanger, roundingIncrement);
                        var movedBearer = hostedInfo.GetBearerCenterline();
                        var moveLocation = RevitMethods.Midpoint(movedBearer.GetEndPoint(0), movedBearer.GetEndPoint(1));
                        // Moves the hanger by the vector from the new midpoint to the old one,
                        // which cancels the midpoint's shift.
                        hanger.Location.Move(moveLocation.VectorTo(location));
                    }
                }

                transaction.Commit();
            }

        } catch (Exception ex) {
            VMREVIT.HandleError(ex.ToString());
        }

        return Result.Succeeded;
    }
}

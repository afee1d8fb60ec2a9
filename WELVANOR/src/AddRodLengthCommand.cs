/*
 * Asks for a length and adds it to the rods of every selected hanger in one transaction, through
 * HangerMethods.AddRodLength. An empty selection, a window closed with X or a negative entry
 * cancels before any change, while zero is accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class AddRodLengthCommand : WELVANORExternalCommand {
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements) {
        try {

            var hangers = SelectionManager.GetHangers();
            if (hangers.Count < 1)
                return Result.Cancelled;

            var window = new InputInchOrMMWindow("ADD ROD LENGTH", "ADD LENGTH");
            if (window.Window.ClosedWithX) return Result.Cancelled;
            double num = window.GetUnit();

            if (num < 0.0) return Result.Cancelled;

            using (var transaction = new VMTransaction("ADD ROD LENGTH", false)) {

                foreach (var hanger in hangers) {
                    HangerMethods.AddRodLength(hanger, num);
                }

                transaction.Commit();
            }

        } catch (Exception ex) {
            // Errors are reported here and the command still returns Succeeded.
            VMREVIT.HandleError(ex.ToString());
        }

        return Result.Succeeded;
    }
}

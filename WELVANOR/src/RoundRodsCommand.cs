/*
 * Prompts for a rounding increment and passes it to HangerMethods.RoundRods for each selected
 * element that IsAHanger accepts, all in one transaction. Zero or negative increments cancel,
 * since RoundRods divides by the value.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using MELRALOR.UI;

namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class RoundRodsCommand : WELVANORExternalCommand {
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements) {
        try {

            var hangerElements = SelectionManager.GetHangers();
            if (hangerElements.Count < 1)
                return Result.Cancelled;


            var hangers = hangerElements.Where(x => x.IsAHanger());
            // An empty filtered set shows a message, and the command then carries on with a loop
            // over no hangers.
            if (hangers.Count() < 1)
                new MessageBox(
                    VMREVIT.ProductName,
                    VMREVIT.ProductName,
                    "NO HANGERS WERE SELECTED",
                    true);

            var window = new InputInchOrMMWindow("ROUND ROD LENGTH", "ROUNDING INCREMENT");
            if (window.Window.ClosedWithX) return Result.Cancelled;
            double roundingIncrement = window.GetUnit();

            if (roundingIncrement <= 0.0) return Result.Cancelled;

            using (var transaction = new VMTransaction("ROUND ROD LENGTH", false)) {

                foreach (var hanger in hangers) {
                    HangerMethods.RoundRods(hanger, roundingIncrement);
                }

                transaction.Commit();
            }

        } catch (Exception ex) {
            // Exceptions are reported and the command still returns Succeeded.
            VMREVIT.HandleError(ex.ToString());
        }

        return Result.Succeeded;
    }
}

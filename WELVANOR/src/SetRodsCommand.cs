/*
 * Prompts for a rod length and applies it through HangerMethods.SetRods to every selected hanger
 * in one transaction. Unlike the rounding commands, it applies no IsAHanger filter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class SetRodsCommand : WELVANORExternalCommand {
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements) {
        try {

            var hangers = SelectionManager.GetHangers();
            if (hangers.Count < 1)
                return Result.Cancelled;

            var window = new InputInchOrMMWindow("SET ROD LENGTH", "ROD LENGTH");
            if (window.Window.ClosedWithX) return Result.Cancelled;
            double num = window.GetUnit();

            // Zero is accepted, and SetRods then sets each rod to 0 unless its dimension is
            // shorter than the rod.
            if (num < 0.0) return Result.Cancelled;

            using (var transaction = new VMTransaction("SET ROD LENGTH", false)) {

                foreach (var hanger in hangers) {
                    HangerMethods.SetRods(hanger, num);
                }

                transaction.Commit();
            }

        } catch (Exception ex) {
            VMREVIT.HandleError(ex.ToString());
        }

        return Result.Succeeded;
    }
}

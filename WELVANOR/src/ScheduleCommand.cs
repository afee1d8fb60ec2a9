/*
 * Revit external commands that add elements to or remove them from schedules through a VM schedule
 * parameter, plus one command that only opens the schedule window. Add and Remove validate in
 * steps: selection, category, schedule category and VM compatibility. At the first failing step
 * they show a message and return Cancelled. Otherwise they change the parameter inside one
 * VMTransaction and commit it. Any exception goes to VMREVIT.HandleError, and the command still
 * returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ScheduleCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Constructing ScheduleWindow is the whole command. Errors from it are reported
            // through HandleError rather than returned to Revit as a failure.
            try {
                new ScheduleWindow();
            } catch (Exception ex) {
                VMREVIT.HandleError(ex.ToString());
            }
            // Reached after an exception as well, so Revit sees success either way.
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class AddToScheduleCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements) {
            try {
                List<Element> Elements = SelectionManager.GetElements("SELECT ELEMENTS TO ADD");
                if (Elements.Count < 1) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                    return Result.Cancelled;
                }
                // True when any two selected elements differ in category, found by comparing every
                // pair. Two ducts and a pipe fail this test; three ducts pass.
                if (Elements.Any(x => Elements.Any(y => y.Category.Id != x.Category.Id))) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "MORE THAN ONE CATEGORY IS SELECTED", true);
                    return Result.Cancelled;
                }
                // The picker offers only the names returned here, so the user cannot choose a
                // schedule outside this list.
                List<String> ScheduleNames = ViewMethods.GetValidVMScheduleNames(Elements);
                if (ScheduleNames.Count < 1) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO VALID SCHEDULES FOR SELECTED ELEMENTS", true);
                    return Result.Cancelled;
                }
                SelectScheduleWindow selectScheduleWindow = new SelectScheduleWindow(ScheduleNames);
                // Closing the picker with the X counts as a cancel. Otherwise the choice is read
                // from SelectScheduleWindow.ScheduleName, which is accessed on the type rather
                // than on this instance.
                if (selectScheduleWindow.Window.ClosedWithX) {
                    return Result.Cancelled;
                }
                ViewSchedule Schedule = ViewMethods.GetSchedule(SelectScheduleWindow.ScheduleName);
                if (Schedule == null) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SCHEDULE SELECTION", true);
                    return Result.Cancelled;
                }
                ScheduleDefinition definition = Schedule.Definition;
                // An invalid CategoryId means the schedule has no single category, and the
                // category filter below needs one.
                if (definition.CategoryId == ElementId.InvalidElementId) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SCHEDULE SELECTION", true);
                    return Result.Cancelled;
                }
                if (!ViewMethods.ScheduleIsVmCompatible(Schedule)) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THIS SCHEDULE IS NOT DRIVEN BY THE VM SCHEDULE PARAMETER", true);
                    return Result.Cancelled;
                }
                using (VMTransaction transaction = new VMTransaction("ADD ELEMENTS TO SCHEDULE", false)) {
                    // All selected elements share one category, so this keeps either all of them
                    // or none, depending on whether that category is the schedule's.
                    List<Element> eles = Elements.Where(x => x.Category.Id == Schedule.Definition.CategoryId).ToList();
                    int count = VMParameters.SetVmScheduleParameterForElements(eles, Schedule.Name);
                    // The count message is shown while the transaction is still open; Commit runs
                    // after it.
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, $"{count} ELEMENTS ADDED TO {Schedule.Name.ToUpper()}", true);
                    transaction.Commit();
                }
            } catch (Exception ex) {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class RemoveFromScheduleCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements) {
            try {
                UIApplication uiApplication = new UIApplication(VMREVIT.Document.Application);
                View View = uiApplication.ActiveUIDocument.ActiveGraphicalView;
                // A null ActiveGraphicalView also fails this test, because "is" returns false for
                // null.
                if (!(View is ViewSchedule)) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "ACTIVE VIEW MUST BE A SCHEDULE", true);
                    return Result.Cancelled;
                }
                ViewSchedule Schedule = View as ViewSchedule;
                ScheduleDefinition definition = Schedule.Definition;
                if (definition.CategoryId == ElementId.InvalidElementId) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INCOMPATIBLE SCHEDULE", true);
                    return Result.Cancelled;
                }
                if (!ViewMethods.ScheduleIsVmCompatible(Schedule)) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THIS SCHEDULE IS NOT DRIVEN BY THE VM SCHEDULE PARAMETER", true);
                    return Result.Cancelled;
                }
                // The selection is taken after the schedule checks, so the user is asked to pick
                // only once the active schedule is known to qualify.
                List<Element> Elements = SelectionManager.GetElements("SELECT ELEMENTS");
                if (Elements.Count < 1) {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                    return Result.Cancelled;
                }
                using (VMTransaction transaction = new VMTransaction("REMOVE ELEMENTS FROM SCHEDULE", false)) {
                    // Unlike the add command, mixed categories are allowed here. Elements outside
                    // the schedule's category are dropped and not passed on to be cleared.
                    List<Element> eles = Elements.Where(x => x.Category.Id == Schedule.Definition.CategoryId).ToList();
                    int count = VMParameters.ClearVmScheduleParameterValueForElements(eles, Schedule.Name);
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, $"{count} ELEMENTS REMOVED FROM {Schedule.Name.ToUpper()}", true);
                    transaction.Commit();
                }
            } catch (Exception ex) {
                VMREVIT.HandleError(ex.ToString());
            }
            // As in the other commands, Succeeded is returned even after HandleError has reported
            // an exception.
            return Result.Succeeded;
        }
    }
}

/*
 * Refreshes point parameters on the elements of the active schedule, then hands off to the
 * built-in schedule export. When any other view is active, the command does nothing and returns
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ExportPointsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            View NewView = VMREVIT.Document.ActiveView;

            if (NewView is ViewSchedule NewSchedule)
            {
                List<Element> Elements = new FilteredElementCollector(VMREVIT.Document, NewSchedule.Id)
                    .ToElements().ToList();
                List<MepElement> MepElements = MepElement.GetMepElements(Elements);
                // An empty schedule ends the command here, before any parameters are initialised
                // or a transaction is opened.
                if (MepElements.Count < 1)
                { return Result.Succeeded; }

                VMParameters.InitializeVmPointParameters();

                using (VMTransaction VMTransaction = new VMTransaction("POINT EXPORT UPDATE", true))
                {
                    VMParameters.AutoParameter(MepElements, true, true, VMTransaction);

                    VMTransaction.Commit();
                }

                // PostCommand only queues the export, which runs after this command returns, so it
                // sees the committed parameter values.
                commandData.Application.PostCommand(RevitCommandId.LookupPostableCommandId(PostableCommand.ExportReportsSchedule));
            }
            return Result.Succeeded;
        }
    }
}

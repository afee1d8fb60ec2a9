/*
 * Updates parameters for fabrication items in all worksets after the user confirms with YES, while
 * NO returns Failed. The update runs through VMParameters.UpdateAllMepElements, and no transaction
 * is opened here.
 */
#region Namespaces

using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateAllCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var choice = new ChoiceWindow(VMREVIT.ProductName, VMREVIT.ProductName, $"THIS WILL UPDATE PARAMETERS FOR FABRICATION ITEMS IN ALL WORKSETS.{Environment.NewLine}{Environment.NewLine}WOULD YOU LIKE TO CONTINUE?", "YES", "NO");
                if (!choice.Result) return Result.Failed;
                VMParameters.UpdateAllMepElements(true, false);
            }
            catch(Exception exception)
            {
                VMREVIT.HandleError(exception.ToString());
            }
            return Result.Succeeded;
        }
    }
}

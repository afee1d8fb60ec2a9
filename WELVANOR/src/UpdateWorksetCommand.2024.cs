/*
 * Runs VMParameters.UpdateWorksetElements with the same two flags as the other update commands. No
 * transaction is opened here, and any error is passed to HandleError.
 */
#region Namespaces

using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateWorksetCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                VMParameters.UpdateWorksetElements(true, false);
            }
            catch (Exception exception)
            {
                VMREVIT.HandleError(exception.ToString());
            }
            return Result.Succeeded;
        }
    }
}

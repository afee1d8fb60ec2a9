/*
 * Ribbon command that calls VMParameters.UpdateWorksetElements. Any exception is passed as text to
 * VMREVIT.HandleError, and the command returns Result.Succeeded every time.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateWorksetPointsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                VMParameters.UpdateWorksetElements(false, true);
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

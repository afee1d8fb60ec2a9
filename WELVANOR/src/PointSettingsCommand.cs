/*
 * Ribbon command that creates a PointSettingsWindow inside a try block. Any exception is passed as
 * text to VMREVIT.HandleError, and the command still reports Result.Succeeded.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class PointSettingsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                PointSettingsWindow Window = new PointSettingsWindow();
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

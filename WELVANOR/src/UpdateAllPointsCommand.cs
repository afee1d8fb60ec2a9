/*
 * Ribbon command that asks for confirmation before updating VM points on MEP elements in every
 * workset through VMParameters.UpdateAllMepElements. Exceptions are reported through
 * VMREVIT.HandleError.
 */
using System;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateAllPointsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                ChoiceWindow CW = new ChoiceWindow(VMREVIT.ProductName, VMREVIT.ProductName,
                    "THIS WILL UPDATE VM POINTS FOR ELEMENTS IN ALL WORKSETS." + Environment.NewLine + Environment.NewLine + "WOULD YOU LIKE TO CONTINUE?", "YES", "NO", true);

                // Choosing NO returns Cancelled before any element is touched.
                if (!CW.Result) return Result.Cancelled;
                VMParameters.UpdateAllMepElements(false, true);
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

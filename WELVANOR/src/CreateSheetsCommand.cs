/*
 * Constructs a sheet settings window and keeps no reference to it, so the command's effect comes
 * from constructing it. Exceptions go to the shared error handler, and the command returns
 * Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using DB = Autodesk.Revit.DB;


namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class CreateSheetsCommand : WELVANORExternalCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        try
        {
            SheetSettingsWindow sheetSettingsWindow = new();
        }
        catch (Exception e)
        {
            VMREVIT.HandleError(e.ToString());
        }

        return Result.Succeeded;
    }
}

/*
 * Toggles the item properties palette reached through VMREVIT; any exception goes to the shared
 * error handler, and the command still returns Succeeded to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;

using DB = Autodesk.Revit.DB;


namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class ItemPropertiesCommand : WELVANORExternalCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        try
        {
            VMREVIT.ItemPropertiesPalette.Toggle();
        }
        catch (Exception e)
        {
            VMREVIT.HandleError(e.ToString());
        }

        return Result.Succeeded;
    }
}

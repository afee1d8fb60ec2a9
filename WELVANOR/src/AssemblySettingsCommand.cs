/*
 * Revit command that opens the assembly settings dialog; the AssemblySettingsWindow constructor
 * shows it modally, so constructing it is the whole action and execution waits here until the
 * dialog closes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AssemblySettingsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                AssemblySettingsWindow WIN = new AssemblySettingsWindow();

            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;
        }
    }
}

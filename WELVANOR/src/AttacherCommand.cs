/*
 * Flips the saved attacher setting, saves it, and swaps the ribbon icon to match; errors go to the
 * shared handler and the command returns Succeeded either way.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;

using DB = Autodesk.Revit.DB;


namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class AttacherCommand : WELVANORExternalCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        try
        {
            if (Properties.Settings.Default.AttacherSetting == true)
            {
                Properties.Settings.Default.AttacherSetting = false;
                Properties.Settings.Default.Save();

                VMRibbon.SetButtonIcon("ATTACHER", "ATTACHEROFF.PNG");
            }
            else
            {
                Properties.Settings.Default.AttacherSetting = true;
                Properties.Settings.Default.Save();

                VMRibbon.SetButtonIcon("ATTACHER", "ATTACHERON.PNG");
            }

            // Runs after either branch, so the graphics server is toggled on every invocation,
            // whatever the saved value now is.
            VMGraphicsServer.Toggle();
        }
        catch (Exception e)
        {
            VMREVIT.HandleError(e.ToString());
        }

        return Result.Succeeded;
    }
}

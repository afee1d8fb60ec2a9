/*
 * Flips the saved auto-segment setting, saves it straight away, and sets the "AUTO OPTIMIZE"
 * ribbon button icon to ON or OFF to match the new value. Unlike the attacher toggle, nothing else
 * is triggered; errors go to the shared handler and the command returns Succeeded even after one.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;

using DB = Autodesk.Revit.DB;


namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class AutoSegmentCommand : WELVANORExternalCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        try
        {
            if (Properties.Settings.Default.AutoSegmentSetting == true)
            {
                Properties.Settings.Default.AutoSegmentSetting = false;
                Properties.Settings.Default.Save();

                VMRibbon.SetButtonIcon("AUTO OPTIMIZE", "AUTOSEGMENTOFF.PNG");
            }
            else
            {
                Properties.Settings.Default.AutoSegmentSetting = true;
                Properties.Settings.Default.Save();

                VMRibbon.SetButtonIcon("AUTO OPTIMIZE", "AUTOSEGMENTON.PNG");
            }
        }
        catch (Exception e)
        {
            VMREVIT.HandleError(e.ToString());
        }

        return Result.Succeeded;
    }
}

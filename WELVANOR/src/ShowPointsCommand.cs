/*
 * Ribbon command that flips the stored ShowPointsSetting flag, saves it and sets the SHOW POINTS
 * icon to match. It then toggles VMGraphicsServer. Exceptions go to VMREVIT.HandleError, and the
 * command still returns Result.Succeeded.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ShowPointsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                if (Properties.Settings.Default.ShowPointsSetting)
                {
                    Properties.Settings.Default.ShowPointsSetting = false;
                    Properties.Settings.Default.Save();
                    VMRibbon.SetButtonIcon("SHOW POINTS", "POINTSOFF.PNG");
                }
                else
                {
                    Properties.Settings.Default.ShowPointsSetting = true;
                    Properties.Settings.Default.Save();
                    VMRibbon.SetButtonIcon("SHOW POINTS", "POINTSON.PNG");
                }
                // Called after the new flag is saved, whichever direction it was flipped.
                VMGraphicsServer.Toggle();
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

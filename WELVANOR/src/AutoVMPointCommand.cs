/*
 * Ribbon command that flips the stored AutoPointSetting flag, saves it at once and swaps the AUTO
 * POINT UPDATE button icon to match the new state. Any exception goes as text to
 * VMREVIT.HandleError, and the command returns Result.Succeeded every time.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class AutoVMPointCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                if (Properties.Settings.Default.AutoPointSetting)
                {
                    Properties.Settings.Default.AutoPointSetting = false;
                    // Saving before the icon change keeps the new flag stored even if
                    // SetButtonIcon throws.
                    Properties.Settings.Default.Save();
                    VMRibbon.SetButtonIcon("AUTO POINT UPDATE", "AUTOFABDATAOFF.PNG");
                }
                else
                {
                    Properties.Settings.Default.AutoPointSetting = true;
                    Properties.Settings.Default.Save();
                    VMRibbon.SetButtonIcon("AUTO POINT UPDATE", "AUTOFABDATAON.PNG");
                }
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

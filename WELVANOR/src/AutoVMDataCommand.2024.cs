/*
 * Toggles the saved automatic-parameter setting and swaps the AUTO UPDATE ribbon icon to match.
 * The new value is saved to user settings at once, so it persists across sessions. No document
 * change is made, so no transaction is opened.
 */
#region Namespaces

using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Settings = WELVANOR.Properties.Settings;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class AutoVMDataCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                if (Settings.Default.AutoParameterSetting)
                {
                    Settings.Default.AutoParameterSetting = false;
                    Settings.Default.Save();
                    VMRibbon.SetButtonIcon("AUTO UPDATE", "AUTOFABDATAOFF.PNG");
                }
                else
                {
                    Settings.Default.AutoParameterSetting = true;
                    Settings.Default.Save();
                    VMRibbon.SetButtonIcon("AUTO UPDATE", "AUTOFABDATAON.PNG");
                }
            }
            catch (Exception exception)
            {
                // A failure is reported, but the command still returns Succeeded; if saving
                // throws, the icon is left unchanged.
                VMREVIT.HandleError(exception.ToString());
            }
            return Result.Succeeded;
        }
    }
}

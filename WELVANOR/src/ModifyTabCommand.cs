/*
 * Toggles whether a panel taken from the product's own ribbon tab also appears on Revit's Modify
 * tab, saving the choice and updating the button icon. Both tabs are looked up in the
 * Autodesk.Windows ribbon, the product tab by automation name and Modify by id; if a tab is
 * missing, the panel step is skipped while the setting and icon still change.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using WELVANOR.Properties;
using System;
using System.Linq;
using DB = Autodesk.Revit.DB;


namespace WELVANOR;

[Transaction(TransactionMode.Manual)]
public class ModifyTabCommand : WELVANORExternalCommand
{
    protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, DB.ElementSet elements)
    {
        try
        {
            Autodesk.Windows.RibbonTab vdcTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.Where(x => x.AutomationName == VMREVIT.ProductShortName).FirstOrDefault();
            Autodesk.Windows.RibbonTab modifyTab = Autodesk.Windows.ComponentManager.Ribbon.Tabs.Where(x => x.Id == "Modify").FirstOrDefault();

            if (WELVANOR.Properties.Settings.Default.ModifyTabSetting == true)
            {
                WELVANOR.Properties.Settings.Default.ModifyTabSetting = false;
                WELVANOR.Properties.Settings.Default.Save();

                if (modifyTab != null)
                {
                    // The added panel is recognized by its source name "VM", and only the first
                    // match is removed.
                    var vmPanel = modifyTab.Panels.Where(x => x.Source.Name == "VM").FirstOrDefault();

                    if (vmPanel != null)
                        modifyTab.Panels.Remove(vmPanel);
                }

                VMRibbon.SetButtonIcon("MODIFY TAB", "MODIFYTABOFF.PNG");
            }
            else
            {
                WELVANOR.Properties.Settings.Default.ModifyTabSetting = true;
                WELVANOR.Properties.Settings.Default.Save();

                if (modifyTab != null)
                {
                    var vmPanel = modifyTab.Panels.Where(x => x.Source.Name == "VM").FirstOrDefault();

                    // Adding only when no "VM" panel is present keeps repeated enabling from
                    // duplicating it; the product tab's first panel is the one added.
                    if (vmPanel == null && vdcTab != null)
                    {
                        var panel = vdcTab.Panels.FirstOrDefault();
                        modifyTab.Panels.Add(panel);
                    }
                }

                VMRibbon.SetButtonIcon("MODIFY TAB", "MODIFYTABON.PNG");
            }
        }
        catch (Exception e)
        {
            VMREVIT.HandleError(e.ToString());
        }

        return Result.Succeeded;
    }
}

/*
 * Asks the user to pick fabrication parts, refreshes their parameters, then opens the MAJ export
 * window on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ExportMajCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                List<FabricationPart> Parts = SelectionManager.GetParts("SELECT FABRICATION PARTS");
                // When no parts are selected, the command cancels before any transaction is
                // opened.
                if (Parts.Count < 1)
                { return Result.Cancelled; }

                List<Element> Elements = Parts.Cast<Element>().ToList();
                List<MepElement> VmElements = MepElement.GetMepElements(Elements);

                using (VMTransaction VMTransaction = new VMTransaction("MAJ EXPORT UPDATE", true))
                {
                    // The parameter refresh is committed before the window opens, so the export
                    // works on the updated parts.
                    VMParameters.AutoParameter(VmElements, true, false, VMTransaction);

                    VMTransaction.Commit();
                }

                ExportMajWindow NewWindow = new ExportMajWindow(Parts);
            }
            catch (Exception ex) { VMREVIT.HandleError(ex.ToString()); }
            // Errors are passed to HandleError, and the command still returns Succeeded.
            return Result.Succeeded;
        }
    }
}

/*
 * A placeholder command: it only shows an under-development message and touches no elements.
 */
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
    public class ExportTigerStopCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The command returns Succeeded even though nothing was exported.
            new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, 
                "THIS FEATURE IS UNDER DEVELOPMENT", true);
            return Result.Succeeded;
        }
    }
}

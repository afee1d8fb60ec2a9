/*
 * Opens the filter window. Any exception thrown while creating it goes to HandleError, and the
 * command returns Succeeded either way.
 */
using System;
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
    public class FilterCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                FilterWindow NewWindow = new FilterWindow();
            }
            catch (Exception ex) { VMREVIT.HandleError(ex.ToString()); }
            return Result.Succeeded;
        }
    }
}

/*
 * Revit external command that opens the services window, with transactions left to manual control.
 */
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ServicesCommand:WELVANORExternalCommand
    {        
        /// <summary>
        /// Any exception from creating the window is reported through VMREVIT.HandleError, and the
        /// command returns Succeeded in every case.
        /// </summary>
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {            
            try
            {
                new ServicesWindow();
            }
            catch(System.Exception Ex)
            {
                VMREVIT.HandleError(Ex.ToString());
            }

            return Result.Succeeded;
        }
    }
}

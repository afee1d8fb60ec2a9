/*
 * A Revit command that opens part numbering by creating a NumberWindow. Any exception goes to
 * VMREVIT.HandleError as full text, and the command reports Succeeded either way.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#region Namespaces
using System;
#endregion

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class NumberPartsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                NumberWindow NumberWindow = new NumberWindow();
            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }
            return Result.Succeeded;
        }
    }
}

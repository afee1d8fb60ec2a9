/*
 * Runs the shared tag command with the LOAD key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class LoadTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends LOAD tags only for hangers whose load parameter has a value.
            TagMethods.DoTagCommnad("LOAD");

            return Result.Succeeded;
        }
    }
}

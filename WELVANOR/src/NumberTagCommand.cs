/*
 * Runs the shared tag command with the NUMBER key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class NumberTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends NUMBER tags for every selected part that is not a riser.
            TagMethods.DoTagCommnad("NUMBER");

            return Result.Succeeded;
        }
    }
}

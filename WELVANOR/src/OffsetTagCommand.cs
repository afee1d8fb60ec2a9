/*
 * Runs the shared tag command with the OFFSET key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class OffsetTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends OFFSET tags only for parts that pass IsOffset.
            TagMethods.DoTagCommnad("OFFSET");

            return Result.Succeeded;
        }
    }
}

/*
 * Runs the shared tag command with the POINT LOAD key; the command reports success whatever
 * happens inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class PointLoadTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The key contains a space, and it must match the string AutoTagCommand uses exactly.
            TagMethods.DoTagCommnad("POINT LOAD");

            return Result.Succeeded;
        }
    }
}

/*
 * Runs the shared tag command with the SIZE key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class SizeTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends SIZE tags only for hangers and for straights connected to a
            // change.
            TagMethods.DoTagCommnad("SIZE");

            return Result.Succeeded;
        }
    }
}

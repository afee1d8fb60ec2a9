/*
 * Runs the shared tag command with the SLOPE key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class SlopeTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends SLOPE tags only for parts that pass HasSlope.
            TagMethods.DoTagCommnad("SLOPE");

            return Result.Succeeded;
        }
    }
}

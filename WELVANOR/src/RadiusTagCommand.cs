/*
 * Runs the shared tag command with the RADIUS key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class RadiusTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends RADIUS tags only for parts that have a radius dimension.
            TagMethods.DoTagCommnad("RADIUS");

            return Result.Succeeded;
        }
    }
}

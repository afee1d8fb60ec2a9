/*
 * Runs the shared tag command with the ANGLE key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AngleTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The key string selects the tag kind, and AutoTagCommand passes the same string to
            // DoTags.
            TagMethods.DoTagCommnad("ANGLE");

            return Result.Succeeded;
        }
    }
}

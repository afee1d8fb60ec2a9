/*
 * Runs the shared tag command with the LENGTH key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class LengthTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends LENGTH tags only for parts that have a length dimension.
            TagMethods.DoTagCommnad("LENGTH");

            return Result.Succeeded;
        }
    }
}

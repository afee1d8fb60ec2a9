/*
 * Runs the shared tag command with the EXT1 key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class Ext1TagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends EXT1 tags only for elbows that have a first extension.
            TagMethods.DoTagCommnad("EXT1");

            return Result.Succeeded;
        }
    }
}

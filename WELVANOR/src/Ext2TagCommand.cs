/*
 * Runs the shared tag command with the EXT2 key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class Ext2TagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends EXT2 tags only for elbows that have a second extension.
            TagMethods.DoTagCommnad("EXT2");

            return Result.Succeeded;
        }
    }
}

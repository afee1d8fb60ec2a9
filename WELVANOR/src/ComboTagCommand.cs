/*
 * Runs the shared tag command with the COMBO key; the command reports success whatever happens
 * inside that call.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ComboTagCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // AutoTagCommand sends COMBO tags only for parts that pass the size test.
            TagMethods.DoTagCommnad("COMBO");

            return Result.Succeeded;
        }
    }
}

/*
 * Asks the user to select elements, then clears their graphic overrides in the active view inside
 * one transaction. Any exception, including one raised during selection, is passed to HandleError,
 * and the command returns Succeeded.
 */
#region Namespaces

using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ClearElementGraphicOverridesCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var ActiveViewElements = SelectionManager.GetElements("SELECT ELEMENTS");
                using (VMTransaction TX = new VMTransaction("CLEAR ELEMENT GRAPHIC OVERRIDES"))
                {
                    // Selection happens before the transaction opens, so only the clearing itself
                    // is committed.
                    ViewMethods.ClearElementOverridesForActiveView(ActiveViewElements);
                    TX.Commit();
                }
            }
            catch (Exception exception)
            {
                VMREVIT.HandleError(exception.ToString());
            }
            return Result.Succeeded;
        }
    }
}

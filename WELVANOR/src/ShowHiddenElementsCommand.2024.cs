/*
 * Unhides elements through ViewMethods.UnhideAll inside one transaction. Errors are reported, and
 * the command still returns Succeeded.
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
    public class ShowHiddenElementsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                using (VMTransaction TX = new VMTransaction("UNHIDE ELEMENTS"))
                {
                    ViewMethods.UnhideAll();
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

/*
 * Updates parameters on the MEP elements the user selects, inside one transaction. An empty
 * selection returns Failed before the transaction starts.
 */
#region Namespaces

using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateSelectedCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var mepElements = SelectionManager.GetMepElements("SELECT MEP ELEMENTS");
                if(mepElements.Count < 1)
                {
                    return Result.Failed;
                }

                using (VMTransaction trans = new VMTransaction("UPDATE SELECTED PARAMETERS", true))
                {
                    // The transaction is passed to AutoParameter so it works within it, and it is
                    // committed only after AutoParameter returns.
                    VMParameters.AutoParameter(mepElements, true, false, trans);
                    trans.Commit();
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

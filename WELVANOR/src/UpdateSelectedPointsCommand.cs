/*
 * Ribbon command that has the user pick MEP elements and updates their VM points with
 * VMParameters.AutoParameter inside one named VMTransaction, which is committed at the end.
 * Exceptions go to VMREVIT.HandleError.
 */
using System;
using MELRALOR.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class UpdateSelectedPointsCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                List<MepElement> Elements = SelectionManager.GetMepElements("SELECT MEP ELEMENTS");
                // An empty selection returns Cancelled before the parameters are initialised or a
                // transaction is opened.
                if (Elements.Count < 1) return Result.Cancelled;
                VMParameters.InitializeVmPointParameters();

                using (VMTransaction Trans = new VMTransaction("UPDATE SELECTED POINTS", true))
                {
                    VMParameters.AutoParameter(Elements, false, true, Trans, 1d);
                    Trans.Commit();
                }
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

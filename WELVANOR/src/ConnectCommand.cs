/*
 * Lets the user pick MEP elements and joins them through MepElement.Connect inside one
 * VMTransaction named "CONNECT MEP". An empty pick returns Cancelled before any transaction opens.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace WELVANOR
{
    /// <summary>
    /// Connects the selected MEP elements wherever their open connectors meet.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ConnectCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                var MepElements = SelectionManager.GetMepElements("SELECT MEP ELEMENTS TO CONNECT");
                if (MepElements.Count < 1)
                    return Result.Cancelled;

                using (VMTransaction transaction = new VMTransaction("CONNECT MEP"))
                {
                    MepElement.Connect(MepElements);
                    // Commit is reached only when Connect returns without throwing.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from selection or from connecting all end here. After HandleError the
                // method still falls through and returns Succeeded.
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace WELVANOR
{
    /// <summary>
    /// Preselected MEP elements lose all their connections; with nothing preselected, the element
    /// picked is disconnected only at the connector nearest the pick.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class DisconnectCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                var (MepElements, PickPoint) = SelectionManager.GetPreselectedMepElementsOrElementAndSelectionPoint(
                    "SELECT MEP ELEMENT NEAR CONNECTOR TO DISCONNECT");
                if (MepElements == null || MepElements.Count < 1 || MepElements[0] == null)
                    return Result.Cancelled;

                // A pick point comes only with a picked element: that one connector is disconnected.
                Connector TargetConnector = null;
                if (PickPoint != null)
                {
                    TargetConnector = MepElements[0].GetEndConnectorAtPoint(PickPoint);
                    if (TargetConnector == null)
                        return Result.Cancelled;
                }

                using (VMTransaction transaction = new VMTransaction("DISCONNECT MEP"))
                {
                    if (TargetConnector != null)
                        TargetConnector.Disconnect();
                    else
                        MepElement.Disconnect(MepElements);
                    transaction.Commit();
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

/*
 * Moves one MEP element straight up or down so the top of a picked connector lines up with the top
 * of a connector picked on a second element. The user picks the element to move near a connector,
 * then the destination element near its connector. A null pick or a null connector lookup at
 * either step cancels. Only the Z offset between the two top elevations is applied, in one
 * transaction, so the moved element keeps its plan position.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using static WELVANOR.SelectionManager;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AlignMEPTopCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                // SELECT ORIGIN ELEMENT AND POINT
                var (TargetElement, TargetConnectorPoint) = GetMepElementAndSelectionPoint(
                    "SELECT ORIGIN ELEMENT NEAR DESIRED CONNECTOR");

                if (TargetElement == null || TargetConnectorPoint == null)
                    return Result.Cancelled;

                var StartConnector = TargetElement.GetEndConnectorAtPoint(TargetConnectorPoint);
                if (StartConnector == null)
                    return Result.Cancelled;


                // SELECT DESTINATION ELEMENT AND POINT
                var (DestinationElement, DestinationConnectorPoint) = GetMepElementAndSelectionPoint(
                    "SELECT OR SHIFT SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR");


                if (DestinationElement == null || DestinationConnectorPoint == null)
                    return Result.Cancelled;

                var EndConnector = DestinationElement.GetEndConnectorAtPoint(DestinationConnectorPoint);
                if (EndConnector == null)
                    return Result.Cancelled;


                // Positive when the destination top is higher, so the origin element moves up; for
                // example, tops at 8.0 and 6.5 give -1.5, a move down.
                double elevationDelta = EndConnector.GetTopElevation() - StartConnector.GetTopElevation();

                // Shift is read just after the destination pick returns, so holding it while
                // picking makes both elevations use GetTopElevation(true) instead.
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                {
                    elevationDelta = EndConnector.GetTopElevation(true) - StartConnector.GetTopElevation(true);
                }

                var translationVector = XYZ.BasisZ * elevationDelta;

                using (VMTransaction transaction = new VMTransaction("ALIGN MEP TOP"))
                {
                    ElementTransformUtils.MoveElement(VMREVIT.Document, TargetElement.Element.Id, translationVector);

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to VMREVIT.HandleError, and control then falls through to
                // return Succeeded.
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

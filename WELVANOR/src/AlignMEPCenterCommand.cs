/*
 * Moves one MEP element vertically so the origin of a picked connector sits at the same height as
 * a connector picked on a second element. Each pick takes an element near the wanted connector and
 * then the end connector at that point. A null at any step cancels without changes. The move is a
 * pure Z translation made in a single transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using static WELVANOR.SelectionManager;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AlignMEPCenterCommand : WELVANORExternalCommand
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
                    "SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR");


                if (DestinationElement == null || DestinationConnectorPoint == null)
                    return Result.Cancelled;

                var EndConnector = DestinationElement.GetEndConnectorAtPoint(DestinationConnectorPoint);
                if (EndConnector == null)
                    return Result.Cancelled;

                // Compares connector origins rather than bottoms or tops, so differing sizes do
                // not shift the result; origins at Z 4.0 and 5.5 move the origin element up by
                // 1.5.
                var elevationDelta = EndConnector.Origin.Z - StartConnector.Origin.Z;

                var translationVector = XYZ.BasisZ * elevationDelta;

                using (VMTransaction transaction = new VMTransaction("ALIGN MEP CENTER"))
                {
                    // Only the origin element moves; the destination element is left where it is.
                    ElementTransformUtils.MoveElement(VMREVIT.Document, TargetElement.Element.Id, translationVector);

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to VMREVIT.HandleError, and the command still returns
                // Succeeded.
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }


}

/*
 * Moves a selected set of MEP elements so that a connector on one of them meets a connector picked
 * on another element. The user selects the elements, then picks an origin connector and a
 * destination connector; any null or unmatched pick cancels.
 * ModelingCommandMethods.MoveMEPTransform then makes the move inside one transaction, and the
 * moved elements are selected again afterward.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class MoveMEPCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                // Select pieces to move
                var MepElements = SelectionManager.GetMepElements("SELECT ELEMENTS TO MOVE");
                if (MepElements == null)
                    return Result.Cancelled;

                // SELECT ORIGIN ELEMENT AND POINT
                var (TargetElement, TargetConnectorPoint) = SelectionManager.GetMepElementAndSelectionPoint(
                    "SELECT ORIGIN ELEMENT NEAR DESIRED CONNECTOR");

                if (TargetElement == null || TargetConnectorPoint == null)
                    return Result.Cancelled;

                // The origin element must be one of the selected elements; otherwise the command
                // cancels without changes.
                bool isValidElement = MepElements.Any(x => x.Element.Id == TargetElement.Element.Id);
                if (!isValidElement)
                    return Result.Cancelled;

                var StartConnector = TargetElement.GetEndConnectorAtPoint(TargetConnectorPoint);
                if (StartConnector == null)
                    return Result.Cancelled;

                // SELECT DESTINATION ELEMENT AND POINT
                var (DestinationElement, DestinationConnectorPoint) = SelectionManager.GetMepElementAndSelectionPoint(
                    "SELECT DESTINATION ELEMENT NEAR DESIRED CONNECTOR");

                if (DestinationElement == null || DestinationConnectorPoint == null)
                    return Result.Cancelled;

                var EndConnector = DestinationElement.GetEndConnectorAtPoint(DestinationConnectorPoint);
                if (EndConnector == null)
                    return Result.Cancelled;

                using (VMTransaction transaction = new VMTransaction("MOVE MEP", false))
                {
                    // Modeling connectors are built from the two picked connectors inside the
                    // transaction and passed straight to the move.
                    ModelingCommandMethods.MoveMEPTransform(MepElements,
                        ModelingConnector.GetModelingConnector(StartConnector),
                        ModelingConnector.GetModelingConnector(EndConnector));

                    // reset original selection
                    SelectionManager.SetSelection(MepElements
                        .Where(x => x.Element.IsValidObject)
                        .Select(y => y.Element.Id).ToList());

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any exception is passed to VMREVIT.HandleError, after which the command still
                // returns Succeeded.
                VMREVIT.HandleError(ex.ToString());
            }
            return Result.Succeeded;
        }
    }
}

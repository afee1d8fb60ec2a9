/*
 * Rotates a selected set of MEP elements in steps about a connector on one of them. The user
 * chooses the elements, an axis element among them near a connector, and a positive increment
 * (default 45, or the last value entered). All the elements are then disconnected, and each
 * further toggle pick applies one increment until the pick returns null. Finally the elements are
 * reconnected and reselected, all within the same transaction.
 */
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using MELRALOR.UI;
using static WELVANOR.SelectionManager;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class RotateMEPCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                // Select pieces to rotate
                var MepElements = GetMepElements("SELECT ELEMENTS TO ROTATE");
                if (MepElements == null)
                    return Result.Cancelled;

                // SELECT AXIS ELEMENT AND POINT
                var (AxisElement, AxisConnectorPoint) = GetMepElementAndSelectionPoint(
                    "SELECT AXIS ELEMENT NEAR DESIRED CONNECTOR");

                if (AxisElement == null || AxisConnectorPoint == null)
                    return Result.Cancelled;

                bool isValidElement = MepElements.Any(x => x.Element.Id == AxisElement.Element.Id);
                if (!isValidElement)
                    return Result.Cancelled;

                var AxisConnector = AxisElement.GetEndConnectorAtPoint(AxisConnectorPoint);
                if (AxisConnector == null)
                    return Result.Cancelled;


                // get rotation increment
                InputNumberWindow window = new InputNumberWindow(VMREVIT.ProductName, "DEGREE INCREMENT", 45);

                if (window.Window.ClosedWithX)
                    return Result.Cancelled;

                double unit = window.GetNumber();
                // This also catches unparsable input, since GetNumber returns 0 in that case.
                if (unit <= 0)
                    return Result.Cancelled;


                using (VMTransaction transaction = new VMTransaction("ROTATE MEP"))
                {
                    MepElement.Disconnect(MepElements);

                    MepElement tempElement = AxisElement;

                    // Each non-null pick makes one RotateMEPTransform call with the same
                    // increment, so three picks with 45 entered make three calls with 45; a null
                    // from the toggle ends the loop.
                    while (tempElement != null)
                    {
                        tempElement = GetMepElementToggle("SELECT AGAIN TO ROTATE - ESCAPE TO COMPLETE COMMAND", tempElement);

                        if (tempElement != null)
                            ModelingCommandMethods.RotateMEPTransform(MepElements, AxisConnector, unit);
                    }

                    // Reconnects only after the last rotation, so the elements stay disconnected
                    // from their neighbours throughout the turning.
                    MepElement.Connect(MepElements);

                    // reset original selection
                    SelectionManager.SetSelection(MepElements
                        .Where(x => x.Element.IsValidObject)
                        .Select(y => y.Element.Id).ToList());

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

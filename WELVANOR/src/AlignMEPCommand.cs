/*
 * Moves an MEP element so that a picked connector lands on an opposing connector of another
 * element, then reconnects it. After both picks, the two connectors' Z axes must point roughly
 * against each other; otherwise a message is shown and the command cancels. Inside one transaction
 * both connectors are disconnected and the element is translated by the origin difference. If the
 * element is a fabrication straight whose far end still has a neighbour, it is moved a second time
 * toward that neighbour before the final connect.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System;
using System.Linq;
using static WELVANOR.SelectionManager;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AlignMEPCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                // SELECT ELEMENT TO ALIGN AND POINT
                var (ElementToAlign, ElementToAlignConnectorPoint) = GetMepElementAndSelectionPoint(
                    "SELECT ELEMENT TO ALIGN NEAR DESIRED CONNECTOR");

                if (ElementToAlign == null || ElementToAlignConnectorPoint == null)
                    return Result.Cancelled;

                var TargetConnector = ElementToAlign.GetEndConnectorAtPoint(ElementToAlignConnectorPoint);
                if (TargetConnector == null)
                    return Result.Cancelled;


                // SELECT ELEMENT TO ALIGN TO AND POINT
                var (TargetElement, TargetConnectorPoint) = GetMepElementAndSelectionPoint(
                    "SELECT ELEMENT TO ALIGN TO NEAR DESIRED CONNECTOR");

                if (TargetElement == null || TargetConnectorPoint == null)
                    return Result.Cancelled;

                var EndConnector = TargetElement.GetEndConnectorAtPoint(TargetConnectorPoint);
                if (EndConnector == null)
                    return Result.Cancelled;


                // Negating the other axis turns "facing each other" into "equal": axes (0,0,1) and
                // (0,0,-1) pass, while two axes that are both (0,0,1) fail.
                if (!TargetConnector.CoordinateSystem.BasisZ
                    .IsAlmostEqualTo(EndConnector.CoordinateSystem.BasisZ.Negate(), 0.5))
                {
                    _ = new MessageBox(VMREVIT.ProductName,
                        VMREVIT.ProductName,
                        "CONNECTORS MUST BE OPPOSING",
                        true);
                    return Result.Cancelled;
                }

                // Full 3D offset, not just Z; origins at (0,0,0) and (2,1,0) move the element by
                // (2,1,0).
                XYZ TranslationVector = EndConnector.Origin - TargetConnector.Origin;

                using (VMTransaction transaction = new VMTransaction("ALIGN CONNECT"))
                {
                    // Only the two picked connectors are disconnected here, so the far end of the
                    // element keeps its existing connection, which the straight case below relies
                    // on.
                    TargetConnector.Disconnect();
                    EndConnector.Disconnect();
                    ElementTransformUtils.MoveElement(VMREVIT.Document,
                        ElementToAlign.Element.Id,
                        TranslationVector);

                    // Check for further adjustments for custom fittings
                    if (ElementToAlign.GetFabricationPart() is FabricationPart fab &&
                        fab.IsAStraight())
                    {
                        // First throws when the straight has no other end connector, and that
                        // lands in the catch below.
                        var FURTHERCONNECT = fab.ConnectorManager.Connectors.GetEndConnectors().First(x => x.Id != TargetConnector.Id);
                        var NEIGHBOR = FURTHERCONNECT.GetConnectedConnectors().FirstOrDefault() as Connector;
                        if (NEIGHBOR != null)
                        {
                            ElementToAlign.Connect();
                            FURTHERCONNECT.DisconnectFrom(NEIGHBOR);
                            // Gap between the far connector and its former neighbour, applied as a
                            // second move after Connect.
                            XYZ MOVEVEC = NEIGHBOR.Origin - FURTHERCONNECT.Origin;
                            ElementTransformUtils.MoveElement(VMREVIT.Document,
                                ElementToAlign.Element.Id, MOVEVEC);
                        }
                    }

                    ElementToAlign.Connect();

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

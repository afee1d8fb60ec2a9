/*
 * Copies a set of MEP elements repeatedly, placing each copy so that a chosen connector on the
 * originals meets a connector picked on another element. The user selects the elements, then an
 * origin element among them near a connector, then a first destination. Inside one transaction,
 * each round copies the originals in place, moves the copies from the origin connector to the
 * destination, and asks for the next destination until Escape or an unusable pick. Every copy made
 * in the session is selected at the end.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class CopyMEPCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                // Select pieces to copy
                var MepElements = SelectionManager.GetMepElements("SELECT ELEMENTS TO COPY");
                if (MepElements == null)
                    return Result.Cancelled;

                // SELECT ORIGIN ELEMENT AND POINT
                var (TargetElement, TargetConnectorPoint) = SelectionManager.GetMepElementAndSelectionPoint(
                    "SELECT ORIGIN ELEMENT NEAR DESIRED CONNECTOR");

                if (TargetElement == null || TargetConnectorPoint == null)
                    return Result.Cancelled;

                // The origin connector must belong to the elements being copied, because each copy
                // is moved from that connector's position; any other pick cancels.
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



                // Start data is taken once from the original connector and reused every round,
                // which matches each copy because the copies are made at zero offset on top of the
                // originals.
                ModelingConnector StartModConn = ModelingConnector.GetModelingConnector(StartConnector);
                ModelingConnector EndModConn = ModelingConnector.GetModelingConnector(EndConnector);


                List<ElementId> EleIds = MepElements.Select(x => x.Element.Id).ToList();
                List<MepElement> CopiedElements = new List<MepElement>();
                List<MepElement> newElements = new List<MepElement>();

                using (VMTransaction transaction = new VMTransaction("COPY MEP"))
                {
                    // Runs only while the last destination gave a modeling connector, so a null
                    // from GetModelingConnector for the first destination skips copying entirely.
                    while (EndModConn != null)
                    {
                        // Copies the original ids every round, never the previous copies, so each
                        // placement starts from the same origin geometry.
                        ICollection<ElementId> copiedIds = ElementTransformUtils.CopyElements(VMREVIT.Document,
                            EleIds,
                            XYZ.Zero);

                        // Regenerates so the new elements are up to date in the document before
                        // they are read and moved.
                        VMREVIT.Document.Regenerate();

                        // Recreated each round so MoveMEPTransform moves only this round's copies,
                        // while CopiedElements collects every copy for the final selection.
                        newElements = new List<MepElement>();

                        foreach (var item in copiedIds)
                        {
                            Element e = VMREVIT.Document.GetElement(item);
                            if (e == null) continue;
                            MepElement ele = MepElement.GetMepElement(e);
                            if (ele != null)
                            {
                                newElements.Add(ele);
                                CopiedElements.Add(ele);
                            }
                        }

                        ModelingCommandMethods.MoveMEPTransform(newElements,
                            StartModConn,
                            EndModConn);

                        // Cleared before prompting, so Escape, a null pick or a missing connector
                        // ends the loop.
                        EndModConn = null;

                        (DestinationElement, DestinationConnectorPoint) = SelectionManager.GetMepElementAndSelectionPoint(
                            "SELECT DESTINATION OBJECT NEAR DESIRED CONNECTOR OR ESC");

                        if (DestinationElement != null && DestinationConnectorPoint != null)
                        {
                            EndConnector = DestinationElement.GetEndConnectorAtPoint(DestinationConnectorPoint);
                            if (EndConnector != null)
                            {
                                EndModConn = ModelingConnector.GetModelingConnector(EndConnector);
                            }
                        }


                    }

                    // select copied elements
                    SelectionManager.SetSelection(CopiedElements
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

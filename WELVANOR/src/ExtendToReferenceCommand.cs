/*
 * Extends the rods of selected hangers to a reference plane the user picks. The selected parts are
 * filtered down to hangers. The nested ReferenceFilter limits the pick to reference planes, and
 * every hanger is then extended inside one transaction. Hangers with a "Top Length" dimension have
 * a single rod extended; all others have every rod extended.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ExtendToReferenceCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            List<FabricationPart> First = SelectionManager.GetHangers();
            if (First.Count < 1) { return Result.Cancelled; }

            // This is a deferred LINQ query, so it is evaluated again by Count() and again by the
            // foreach inside the transaction.
            var fabricationParts = from element in First
                                   where (element.IsAHanger())
                                   select element;

            int fabricationPartsCount = fabricationParts.Count();

            if (fabricationPartsCount < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO HANGERS WERE SELECTED", true);
            }


            ReferenceFilter referenceFilter = new ReferenceFilter();
            Reference reference = null;

            try
            {
                UIApplication uiApp = new UIApplication(VMREVIT.Document.Application);
                // PickObject throws when the user cancels the pick. The catch turns that into
                // Cancelled before any transaction exists.
                reference = uiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, referenceFilter, "SELECT REFERENCE PLANE");
            }
            catch (Exception)
            {
                return Result.Cancelled;
            }

            try
            {
                ReferencePlane r = VMREVIT.Document.GetElement(reference.ElementId) as ReferencePlane;
                using (VMTransaction tx = new VMTransaction("EXTEND RODS TO REFERENCE", false))
                {
                    foreach (FabricationPart fab in fabricationParts)
                    {
                        IList<FabricationDimensionDefinition> dimensions = fab.GetDimensions();
                        // The presence of the "Top Length" dimension picks the mode: one rod is
                        // extended when it exists, all rods when it does not.
                        FabricationDimensionDefinition dimension = dimensions.FirstOrDefault(x => x.Name == "Top Length");
                        if (dimension == null)
                        {
                            HangerMethods.ExtendAllRods(fab, r);
                        }
                        else
                        {
                            HangerMethods.ExtendOneRod(fab, r);
                        }
                    }
                    tx.Commit();
                }
            }
            catch (Exception e)
            {
                // An error here skips Commit and is reported, yet the command still returns
                // Succeeded.
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;

        }

        /// <summary>
        /// Selection filter for the PickObject call above; it admits only ReferencePlane elements.
        /// </summary>
        class ReferenceFilter : ISelectionFilter
        {
            public bool AllowElement(Element SelectedElement)
            {
                if (SelectedElement is ReferencePlane)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Sub-element references are always refused, so only whole elements accepted by
            /// AllowElement can be picked.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }


        }
    }
}

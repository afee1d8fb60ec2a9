/*
 * Splits the user's picked fabrication parts into hangers and other parts, spreads the combined
 * weight of the other parts evenly over the hangers, and writes each share plus the hanger's own
 * weight into a hanger load parameter. All picked parts then get a graphics override in the view.
 * The work runs inside one named transaction, which is committed when CalculateHangerLoad returns
 * normally, including its early returns, and aborted when it throws.
 */
using Autodesk.Revit.Attributes;

using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Mechanical;

using Autodesk.Revit.UI;

using Autodesk.Revit.UI.Selection;

using MELRALOR.UI;

using System;

using System.Collections.Generic;

using System.Linq;

namespace WELVANOR

{

    [Transaction(TransactionMode.Manual)]

    public class EstimateHangerLoadCommand : WELVANORExternalCommand

    {

        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)

        {

            using VMTransaction Transaction = new("ESTIMATE HANGER LOAD");

            try

            {

                CalculateHangerLoad();

                Transaction.Commit();

            }

            catch (Exception e)

            {

                Transaction.Abort();

                VMREVIT.HandleError(e.ToString());

            }

            // Succeeded is returned on both paths, so a failure shows only through HandleError
            // after the abort.
            return Result.Succeeded;

        }

        private void CalculateHangerLoad()

        {

            UIApplication UIDoc = new(VMREVIT.Document.Application);

            double TotalLoadWeight = 0;

            List<FabricationPart> partsSelected = SelectionManager.GetParts("SELECT FABRICATION PARTS AND HANGERS");

            IEnumerable<FabricationPart> SelectedFabParts = partsSelected.Where(x => !x.IsAHanger());

            IEnumerable<FabricationPart> SelectedHangers = partsSelected.Where(x => x.IsAHanger());

            // Either missing group ends the calculation with a message, and the caller then
            // commits a transaction that holds no changes.
            if (SelectedFabParts.Count() < 1)

            {

                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO PARTS WERE SELECTED");

                return;

            }

            if (SelectedHangers.Count() < 1)

            {

                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO HANGERS WERE SELECTED");

                return;

            }

            foreach (FabricationPart part in SelectedFabParts)

            {

                TotalLoadWeight += part.WeightOrWetWeight();

            }

            // Both counts are at least one here, so the divisor is never zero. For example, parts
            // weighing 120 and 80 spread over 4 hangers give 50 each, and a hanger that weighs 2
            // is set to 52.
            double NewHangerLoad = TotalLoadWeight / SelectedHangers.Count();

            foreach (FabricationPart HangerPart in SelectedHangers)

            {

                // The null-conditional call skips hangers that lack the parameter.
                VMParameters.VmHangerLoad().GetParameterForElement(HangerPart)?.Set(NewHangerLoad + HangerPart.Weight);

            }

            List<FabricationPart> Parts = SelectedFabParts.Concat(SelectedHangers).ToList();

            List<Element> ElementsToColor = Parts.Cast<Element>().ToList();

            ViewMethods.SetGraphicsOverride(ElementsToColor, false, false, true);

        }

    }

}

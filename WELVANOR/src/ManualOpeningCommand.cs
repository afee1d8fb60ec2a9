/*
 * Adds one opening to a single picked fabrication part at a point the user picks along it. Before
 * the transaction opens, the command checks for a database, a selected part, at least two end
 * connectors and an MepElement wrapper. The point pick and the spec lookup run inside the
 * transaction, and each aborts it on a null result. Sizing repeats the connector-plus-margin and
 * increment rounding used for automatic openings. The value passed as the last argument of
 * AddOpening is the integer 1, not a thickness-based length.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using MELRALOR.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class ManualOpeningCommand : WELVANORExternalCommand
    {
        protected override Autodesk.Revit.UI.Result ExecuteCommand(ExternalCommandData commandData,
            ref string message, ElementSet elements)
        {
            UIApplication UIApplication = commandData.Application;

            WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();

            if (Database == null)
            {
                MELRALOR.UI.MessageBox MB = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName,
                        "INVALID DATABASE", true);

                return Autodesk.Revit.UI.Result.Cancelled;
            }

            FabricationPart FabricationPart = SelectionManager.GetPartNoHanger("SELECT FABRICATION PART");

            if (FabricationPart == null)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            List<Connector> Connectors = FabricationPart.ConnectorManager.Connectors.GetEndConnectors();

            // Parts with fewer than two end connectors are rejected with a message before anything
            // else is asked of the user.
            if (Connectors.Count < 2)
            {
                MELRALOR.UI.MessageBox MB = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName,
                    "INVALID ELEMENT", true);

                return Autodesk.Revit.UI.Result.Cancelled;
            }

            // The wrapper is needed for GetPointAlongPart below; a null result cancels with a
            // message.
            MepElement Element = MepElement.GetMepElement(FabricationPart);

            if (Element == null)
            {
                MELRALOR.UI.MessageBox MB = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName,
                    "INVALID ELEMENT", true);

                return Autodesk.Revit.UI.Result.Cancelled;
            }

            try
            {
                using (VMTransaction Transaction = new VMTransaction("PICK OPENING", false))
                {
                    // The pick happens inside the open transaction, so a null point must abort it
                    // before returning Cancelled.
                    XYZ Vertex = SelectionManager.GetPointAlongPart(Element, "SELECT POINT");

                    if (Vertex == null)
                    {
                        Transaction.Abort();

                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                    // Looked up only after the point pick; a part without a spec cancels silently
                    // after the user has already picked.
                    WELVANOROpeningSpec Spec = Database.GetOpeningSpec(FabricationPart);

                    if (Spec == null)
                    {
                        Transaction.Abort();

                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                    ConnectorProfileType ProfileType = Connectors[0].Shape;

                    double Insulation = 0;

                    // Only the exact string "TRUE" turns on insulation, which is then added on
                    // both sides.
                    if (Spec.IncludeInsulation == "TRUE")
                    {
                        Insulation = FabricationPart.InsulationThickness;
                    }

                    if (ProfileType == Autodesk.Revit.DB.ConnectorProfileType.Oval ||
                        ProfileType == Autodesk.Revit.DB.ConnectorProfileType.Rectangular)
                    {
                        double Width = Connectors[0].Width + (Insulation * 2) + Spec.AddWidth;
                        double Height = Connectors[0].Height + (Insulation * 2) + Spec.AddHeight;

                        // This value fills the length slot of AddOpening, so the opening length
                        // here never comes from Spec.LengthIncrement or AddLength.
                        int Increment = 1;

                        // Rounds up to a multiple of SizeIncrement, e.g. increment 0.25 and width
                        // 0.6 give 2.4, ceiling 3, width 0.75. A width below the increment is left
                        // unrounded.
                        if (Spec.SizeIncrement != 0 && Spec.SizeIncrement <= Width)
                        {
                            double Ratio = Math.Round(Width / Spec.SizeIncrement, 6);
                            double Quotient = Math.Ceiling(Ratio);
                            Width = Spec.SizeIncrement * Quotient;
                        }

                        if (Spec.SizeIncrement != 0 && Spec.SizeIncrement <= Height)
                        {
                            double Ratio = Math.Round(Height / Spec.SizeIncrement, 6);
                            double Quotient = Math.Ceiling(Ratio);
                            Height = Spec.SizeIncrement * Quotient;
                        }

                        SleeveMethods.AddOpening(FabricationPart, Spec, Vertex, Width, Height, Increment);
                    }
                    else if (ProfileType == Autodesk.Revit.DB.ConnectorProfileType.Round)
                    {
                        double Width = Connectors[0].Radius * 2 + (Insulation * 2) + Spec.AddWidth;

                        int Increment = 1;

                        if (Spec.SizeIncrement != 0 && Spec.SizeIncrement <= Width)
                        {
                            double Ratio = Math.Round(Width / Spec.SizeIncrement, 6);
                            double Quotient = Math.Ceiling(Ratio);
                            Width = Spec.SizeIncrement * Quotient;
                        }

                        // The width is passed twice, so the opening is square in section.
                        SleeveMethods.AddOpening(FabricationPart, Spec, Vertex, Width, Width, Increment);
                    }

                    // For profile types other than oval, rectangular or round, this commits with
                    // nothing added.
                    Transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // There is no explicit Abort here; the using block has already disposed of the
                // transaction before this handler runs, and the method still returns Succeeded.
                VMREVIT.HandleError(ex.ToString());
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

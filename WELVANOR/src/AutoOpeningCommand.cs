/*
 * Places openings on a selection of fabrication parts at each intersection that
 * SleeveMethods.GetIntersections reports against the 3D view. Each opening is sized from the
 * part's first end connector plus margins from the opening spec the database returns for that
 * part. The command checks for a database, a 3D view and a non-empty selection, and cancels if any
 * is missing. It then does all placements inside one transaction with a progress window. A list of
 * placed points is shared across all parts, so an intersection already given an opening is
 * skipped. An exception aborts the transaction as a whole.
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
    public class AutoOpeningCommand : WELVANORExternalCommand
    {
        protected override Autodesk.Revit.UI.Result ExecuteCommand(ExternalCommandData commandData,
            ref string message, ElementSet elements)
        {
            WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();

            if (Database == null)
            {
                MELRALOR.UI.MessageBox MB = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName,
                        "INVALID DATABASE", true);

                return Autodesk.Revit.UI.Result.Cancelled;
            }

            // The view returned here is the one later handed to GetIntersections; a null result
            // ends the command with the 3D-view message.
            Autodesk.Revit.DB.View3D View3d = SleeveMethods.GetView();

            if (View3d == null)
            {
                MELRALOR.UI.MessageBox MB = new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName,
                    "THE CURRENT VIEW MUST BE 3D", true);

                return Autodesk.Revit.UI.Result.Cancelled;
            }

            // Hangers are left out by this selection call; an empty list cancels without any
            // message.
            List<FabricationPart> Parts = SelectionManager.GetPartsNoHangers("SELECT FABRICATION PARTS");

            if (Parts.Count < 1)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            using (VMTransaction Transaction = new VMTransaction("AUTO OPENING", false))
            {
                // Not reset per part, so a point reached by two parts gets a single opening.
                List<XYZ> Points = new List<XYZ>();

                Transaction.StartProgressWindow("AUTOMATING OPENINGS", Parts.Count, 100);

                try
                {

                    foreach (FabricationPart Part in Parts)
                    {
                        // Parts for which the database returns no spec are skipped entirely and do
                        // not advance the progress window.
                        WELVANOROpeningSpec Spec = Database.GetOpeningSpec(Part);

                        if (Spec != null)
                        {
                            // Spec.AddLength goes into the intersection search here and is also
                            // added to the opening length below.
                            List<IntersectionData> InfoList = SleeveMethods.GetIntersections(Part,
                                View3d, Spec.AddLength);

                            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();

                            // Shape and every dimension used below come from the first end
                            // connector only.
                            ConnectorProfileType ProfileType = Connectors[0].Shape;

                            foreach (IntersectionData Info in InfoList)
                            {
                                if (SleeveMethods.SleeveExists(Points, Info.Point) == false)
                                {
                                    double Insulation = 0;

                                    // An exact, case-sensitive string match: any value other than
                                    // "TRUE" leaves insulation at zero.
                                    if (Spec.IncludeInsulation == "TRUE")
                                    {
                                        Insulation = Part.InsulationThickness;
                                    }

                                    // Oval is sized the same way as rectangular; any other profile
                                    // type gets no opening and its point is not recorded.
                                    if (ProfileType == Autodesk.Revit.DB.ConnectorProfileType.Oval ||
                                        ProfileType == Autodesk.Revit.DB.ConnectorProfileType.Rectangular)
                                    {
                                        // Insulation is doubled because it sits on both sides of
                                        // the connector.
                                        double Width = Connectors[0].Width + (Insulation * 2) + Spec.AddWidth;
                                        double Height = Connectors[0].Height + (Insulation * 2) + Spec.AddHeight;
                                        double Length = Info.Thickness + Spec.AddLength;

                                        // Rounds up to the next multiple of SizeIncrement, e.g.
                                        // increment 0.5 and width 1.2 give a ratio of 2.4, ceiling
                                        // 3, width 1.5. Rounding the ratio to 6 places stops float
                                        // noise such as 2.0000001 from rising to 3. A zero
                                        // increment, or a width smaller than the increment, leaves
                                        // the width as is.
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

                                        // Length starts as the intersection thickness plus
                                        // AddLength and is rounded up to LengthIncrement in the
                                        // same way as width.
                                        if (Spec.LengthIncrement != 0 && Spec.LengthIncrement <= Length)
                                        {
                                            double Ratio = Math.Round(Length / Spec.LengthIncrement, 6);
                                            double Quotient = Math.Ceiling(Ratio);
                                            Length = Spec.LengthIncrement * Quotient;
                                        }

                                        SleeveMethods.AddOpening(Part, Spec, Info.Point, Width, Height, Length);

                                        // The point is recorded only after AddOpening returns, so
                                        // an exception there leaves it unrecorded.
                                        Points.Add(Info.Point);
                                    }
                                    else if (ProfileType == Autodesk.Revit.DB.ConnectorProfileType.Round)
                                    {
                                        // The diameter plus insulation and margin; it serves as
                                        // both width and height.
                                        double Width = Connectors[0].Radius * 2 + (Insulation * 2) + Spec.AddWidth;
                                        double Length = Info.Thickness + Spec.AddLength;

                                        if (Spec.SizeIncrement != 0 && Spec.SizeIncrement <= Width)
                                        {
                                            double Ratio = Math.Round(Width / Spec.SizeIncrement, 6);
                                            double Quotient = Math.Ceiling(Ratio);
                                            Width = Spec.SizeIncrement * Quotient;
                                        }

                                        if (Spec.LengthIncrement != 0 && Spec.LengthIncrement <= Length)
                                        {
                                            double Ratio = Math.Round(Length / Spec.LengthIncrement, 6);
                                            double Quotient = Math.Ceiling(Ratio);
                                            Length = Spec.LengthIncrement * Quotient;
                                        }

                                        SleeveMethods.AddOpening(Part, Spec, Info.Point, Width, Width, Length);

                                        Points.Add(Info.Point);
                                    }
                                }
                            }

                            Transaction.Progress();
                        }
                    }

                    // A single commit after every part is processed.
                    Transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Aborting discards openings already added for earlier parts too; the error is
                    // reported and the method still returns Succeeded.
                    Transaction.Abort();

                    VMREVIT.HandleError(ex.ToString());
                }
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

/*
 * Lets the user pick an MEP element, shows rotatable workplane graphics at its first end
 * connector, and sets the element's work plane to the orientation the user settles on, then starts
 * Revit's aligned dimension tool. A null from the selection helpers cancels the first pick and
 * also ends the rotation loop. The workplane graphics server holds the current coordinate system
 * from TurnOn, through each rotate call, until TurnOff in the finally block.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using MELRALOR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using static WELVANOR.RevitMethods;
using static WELVANOR.SelectionManager;
using static WELVANOR.VMREVIT;
using static WELVANOR.WorkplaneGraphicsServer;

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class DimensionMEPCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            UIApp.ActiveUIDocument.RefreshActiveView();
            MepElement Element = GetMepElement("SELECT MEP ELEMENT", true);
            if(Element == null)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            List<Connector> Connectors = Element.ConnectorManager.Connectors.GetEndConnectors();
            if(Connectors.Count < 1)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            using (VMTransaction T = new VMTransaction("SET MEP WORKPLANE"))
            {
                try
                {
                    // M keeps the picked element, because the loop below overwrites Element and
                    // leaves it null when the user finishes rotating.
                    MepElement M = Element;
                    Connector con = Connectors[0];
                    Transform trans = con.CoordinateSystem;
                    double max = Math.Max(con.Width(), con.Height());
                    // The graphics radius is half the connector's larger side plus 1; for example,
                    // width 0.5 and height 0.25 give 0.25 + 1 = 1.25.
                    double radius = (max / 2) + 1;
                    TurnOn(Connectors.First().CoordinateSystem, radius);
                    while (Element != null)
                    {
                        // Each re-pick of the same element turns the plane one step, and holding
                        // either Shift key turns it the other way.
                        Element = GetMepElementToggle("SELECT AGAIN TO ROTATE - ESCAPE TO COMPLETE ROTATION", Element);
                        if (Element != null)
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            {
                                RotateBackwards();
                            }
                            else
                            {
                                RotateForwards();
                            }
                        }
                    }
                    // Reads the coordinate system the rotations left in the graphics server, so
                    // this must run before TurnOff in the finally block clears the graphics.
                    M.SetWorkPlane(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem);
                    T.Commit();
                    // A posted command is queued and starts only after this command returns, so
                    // the commit above is already done when the dimension tool runs.
                    RevitCommandId dimcommand = RevitCommandId.LookupPostableCommandId(PostableCommand.AlignedDimension);
                    UIApp.PostCommand(dimcommand);
                }
                catch (Exception)
                {
                    // A failure while rotating or setting the plane is reported as an invalid view
                    // direction, and the transaction is undone.
                    HandleError("INVALID VIEW DIRECTION");
                    T.Abort();
                }
                finally
                {
                    TurnOff();
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}

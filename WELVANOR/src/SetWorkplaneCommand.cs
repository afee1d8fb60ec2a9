/*
 * Shows a temporary workplane at an MEP element's first end connector, lets the user turn it, then
 * applies it to that element. Each repeated pick of the element rotates the displayed plane
 * forwards, or backwards with Shift held, until the pick returns null. The final coordinate system
 * is then set on the element in one transaction. The workplane graphics are turned off whether the
 * command commits or fails.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using static WELVANOR.SelectionManager;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class SetWorkplaneCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            MepElement Part = GetMepElement("SELECT MEP ELEMENT", true);
            if (Part == null)
                return Result.Cancelled;

            var EndConnectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (EndConnectors.Count < 1)
                return Result.Cancelled;


            using (VMTransaction transaction = new VMTransaction("SET MEP WORKPLANE"))
            {
                try
                {
                    // Kept because Part is reused by the loop below and is null once that loop
                    // ends.
                    MepElement SelectedPart = Part;
                    Transform proxyTransform = EndConnectors.First().CoordinateSystem;

                    // Size comes from the larger connector dimension: width 2 and height 3 give 3
                    // / 2 + 1 = 2.5.
                    var max = Math.Max(EndConnectors[0].Width(), EndConnectors[0].Height());
                    var width = max / 2 + 1d;

                    WorkplaneGraphicsServer.TurnOn(EndConnectors.First().CoordinateSystem, width);

                    while (Part != null)
                    {
                        Part = GetMepElementToggle("SELECT AGAIN TO ROTATE - ESCAPE TO COMPLETE COMMAND", Part);

                        if (Part != null)
                        {
                            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
                            {
                                WorkplaneGraphicsServer.RotateBackwards();
                            }
                            else
                            {
                                WorkplaneGraphicsServer.RotateForwards();
                            }
                        }
                    }

                    SelectedPart.SetWorkPlane(VMREVIT.WorkplaneGraphicsServer.CoordinateSystem);

                    transaction.Commit();
                }
                catch (Exception)
                {
                    // Any exception in this block is reported with this one message and the
                    // transaction is aborted; the command still returns Succeeded.
                    VMREVIT.HandleError("INVALID VIEW DIRECTION");
                    transaction.Abort();
                }
                finally
                {
                    WorkplaneGraphicsServer.TurnOff();
                }
            }
            return Result.Succeeded;
        }
    }
}

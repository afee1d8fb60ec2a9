/*
 * Places hangers automatically along runs of fabrication straights. It uses the pre-selected
 * straights, or asks for one straight and a point. Each straight is wrapped as a SystemPart, and
 * the parts are grouped into SystemRun objects so each run is hung once. All runs are then hung
 * inside one transaction with a progress window. An exception aborts the whole transaction and is
 * reported through VMREVIT.HandleError.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class AutoHangerCommand: WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Without the database there is no hanger spec to read, so the command stops before
            // asking for any selection.
            WELVANORDatabase database = WELVANORDatabase.GetVDCDatabase();
            if (database == null)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return Result.Cancelled;
            }

            List<FabricationPart> SelectedStraights = SelectionManager.GetPreSelectedStraights();
            XYZ? SelectPoint = null;

            // The user picks a straight only when nothing is pre-selected. In that case the picked
            // point also decides which end the run starts from.
            if (SelectedStraights.Count < 1)
            {
                (FabricationPart? SelectedStraight, XYZ? point) = SelectionManager.GetStraightAndSelectionPoint("SELECT STRAIGHT NEAR STARTING CONNECTOR");

                if (SelectedStraight == null || point == null) { return Result.Cancelled; }
                SelectedStraights.Add(SelectedStraight);
                SelectPoint = point;
            }

            if (SelectedStraights.Count < 1) { return Result.Cancelled; }

            List<SystemPart> systemParts = new List<SystemPart>();
            foreach (Element e in SelectedStraights)
            {
                // SystemPart.FromElement may return null, and those elements are left out, so
                // systemParts can be shorter than the selection.
                SystemPart? systemPart = SystemPart.FromElement(e);
                if (systemPart != null) { systemParts.Add(systemPart); }
            }

            List<SystemRun> systemRuns = new List<SystemRun>();

            // Each pass seeds a run from the first unassigned part, then removes every part that
            // run collected. Straights that share a run therefore give one SystemRun, and the loop
            // ends once systemParts is empty.
            SystemPart? systemPa = systemParts.FirstOrDefault();
            while (systemPa != null)
            {
                // Pre-selected straights have no pick point, so their default direction is taken
                // from the second end connector.
                XYZ direction = systemPa.ConnectorManager.Connectors.GetEndConnectors()[1].Direction();

                SystemRun? systemRun = new SystemRun(systemPa, direction, true);

                // With a pick point, the run instead points away from the end connector nearest
                // the click, so hanging starts at the chosen end; the last constructor argument
                // becomes false.
                if (SelectPoint != null)
                {
                    var conn = systemPa.ConnectorManager.Connectors.GetEndConnectorClosestToPoint(SelectPoint);
                    direction = conn.OppositeDirection();
                    systemRun = new SystemRun(systemPa, direction, false);
                }


                if (systemRun != null)
                {
                    systemRuns.Add(systemRun);
                    foreach (SystemPart system in systemRun.Parts)
                    {
                        systemParts.Remove(system);
                    }
                }

                systemPa = systemParts.FirstOrDefault();
            }

            using (VMTransaction tx = new VMTransaction("HANGER COMMAND", false))
            {
                try
                {
                    // The progress range is the number of runs, and tx.Progress advances it once
                    // per run.
                    tx.StartProgressWindow("AUTOMATING HANGERS", systemRuns.Count, 1d);
                    List<FabricationPart> hangers = new List<FabricationPart>();

                    foreach (SystemRun system in systemRuns)
                    {
                        system.HangIt(database, false);
                        if (system.HangerRun != null) { hangers.AddRange(system.HangerRun.Hangers); }
                        tx.Progress();
                    }
                    tx.Commit();
                }
                catch (Exception e)
                {
                    // All runs share this transaction, so aborting also rolls back hangers already
                    // placed on earlier runs.
                    tx.Abort();
                    VMREVIT.HandleError(e.ToString());
                }
            }

            return Result.Succeeded;
        }
    }
}

/*
 * Hangs a rack of parallel straights with shared hangers. The user picks an outside straight near
 * its start, then the opposite outside straight, and HangerRack pairs their runs. The inside run
 * is hung, keeping only hangers the rack can stretch plus one extra near the far end. For a
 * multi-service type, each kept hanger's rods are spread over both outer straights plus clearance,
 * its bearing is rounded, and it is re-centred at its original bearer height. For the
 * service-specified type, matching hangers go on the outside run and on any internal runs picked
 * later. All of this shares one transaction that is rolled back on error.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;

namespace WELVANOR
{
    [Transaction(TransactionMode.Manual)]
    public class RackHangerCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            WELVANORDatabase database = WELVANORDatabase.GetVDCDatabase();
            if (database == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return Result.Cancelled;
            }

            WELVANORHangerSpec spec = database.GetMultiServiceHangerSpec();
            // RodClearance is added on both sides of the measured span below. A BearingIncrement
            // of zero or less turns off bearing rounding.
            double clearance = spec.RodClearance;
            double increment = spec.BearingIncrement;

            FabricationServiceButton? Button = null;

            // This exact string selects the service-specified branch. Any other type must resolve
            // to a fabrication button, or the command cancels.
            if (spec.Type != "USE SERVICE SPECIFIED HANGER")
            {
                Button = HangerStraight.GetHangerButton(spec.MultiServiceID, spec.Type);

                if (Button == null)
                {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID MULTISERVICE HANGER SPEC", true);
                    return Result.Cancelled; 
                }
            }

            (FabricationPart? ExternalStraight, XYZ? point) = SelectionManager.GetStraightAndSelectionPoint("SELECT EXTERNAL STRAIGHT NEAR STARTING CONNECTOR");
            if (ExternalStraight == null || point == null) { return Result.Cancelled; }

            (FabricationPart? OppositeStraight, XYZ? OppositePoint) = SelectionManager.GetStraightAndSelectionPoint("SELECT OPPOSITE EXTERNAL STRAIGHT");
            if (OppositeStraight == null || OppositePoint == null) { return Result.Cancelled; }

            // 0.02 is the tolerance passed to IsParallelWith, so nearly parallel straights are
            // still accepted.
            if (!ExternalStraight.IsParallelWith(OppositeStraight, 0.02))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THE SELECTED STRAIGHTS ARE NOT PARALLEL", true);
                return Result.Cancelled;
            }

            SystemPart systemPart = SystemPart.FromElement(ExternalStraight);
            // This direction points away from the end nearest the first pick. It is reused for
            // both outside runs and for every internal run added later, so all of them advance the
            // same way.
            XYZ OppositeDirection = ExternalStraight.ConnectorManager.Connectors.GetEndConnectorClosestToPoint(point).OppositeDirection();
            SystemRun ExternalSystemRun = new SystemRun(systemPart, OppositeDirection, false);

            SystemPart systemPart2 = SystemPart.FromElement(OppositeStraight);
            SystemRun OppositeSystemRun = new SystemRun(systemPart2, OppositeDirection, false);


            using (VMTransaction tx = new VMTransaction("RACK HANGERS", false))
            {
                try
                {
                    // A null rack means there is nothing to hang, so the empty transaction is
                    // committed and Succeeded is returned.
                    HangerRack? rack = HangerRack.GetHangerRack(ExternalSystemRun, OppositeSystemRun);
                    if (rack == null)
                    {
                        tx.Commit();
                        return Result.Succeeded;
                    }

                    rack.InsideRun.HangIt(database, true);

                    List<FabricationPart> hangerStraights = rack.InsideRun.HangerRun.Hangers;
                    // The loop iterates a copy, because removing from hangerStraights while
                    // enumerating it would throw.
                    List<FabricationPart> HangerStraights = hangerStraights.ToList();
                    foreach (FabricationPart fab in HangerStraights)
                    {
                        if(!rack.CanStretchThisHanger(fab))
                        {
                            // hangerStraights is the HangerRun's own list, so the removal shortens
                            // that list as well as deleting the hanger from the model.
                            hangerStraights.Remove(fab);
                            VMREVIT.Document.Delete(fab.Id);
                        }
                    }

                    //PLACE ANOTHER HANGER BEYOND THE LAST ONE
                    XYZ hangerpoint = rack.InsideStartConnector.Origin;
                    // The target point lies HangableDistance minus JointOffset from the inside
                    // start connector, along the run. For example, 20 ft hangable with a 1 ft
                    // joint offset gives a point 19 ft along.
                    var transform = Transform.CreateTranslation(rack.InsideRun.Direction * (rack.HangableDistance - spec.JointOffset));
                    XYZ OutOfRangePoint = transform.OfPoint(hangerpoint);

                    FabricationPart lastHanger = hangerStraights.LastOrDefault();
                    if (lastHanger != null)
                    {
                        // The extra hanger is added only if it would be at least MinSpacing beyond
                        // the last kept hanger.
                        double ForwardDistance = RevitMethods.VectorDistance(lastHanger.Origin, OutOfRangePoint, rack.InsideRun.Direction);

                        if (ForwardDistance >= spec.MinSpacing)
                        {
                            HangerStraight hanger = rack.InsideRun.HangerRun.GetStraightClosestToPoint(OutOfRangePoint);

                            if (hanger != null)
                            {
                                // Abs keeps the placement offset positive whichever side of the
                                // straight's start connector the point falls on.
                                double upDistance = Math.Abs(RevitMethods.VectorDistance(hanger.TraversalConnectors.StartConnector.Origin, OutOfRangePoint, rack.InsideRun.Direction));
                                FabricationPart insideNewHanger = hanger.PlaceHanger(upDistance);
                                if (insideNewHanger != null) { hangerStraights.Add(insideNewHanger); }
                            }
                        }
                    }

                    if (spec.Type != "USE SERVICE SPECIFIED HANGER")
                    {
                        //THIS IS FOR STRETCHING MULTISERVICE RACKS
                        foreach (FabricationPart Hanger in hangerStraights)
                        {
                            /////SET HANGER ROD LENGTH/////
                            FabricationRodInfo RodInfo = Hanger.GetRodInfo();
                            // Finds which rod end is nearer the outside run's first straight. A
                            // result other than 0 flips the bearer direction used below.
                            int ClosestRodIndex = GetClosestRodIndex(RodInfo, rack.OutsideRun.Straights[0]);
                            FabricationHostedInfo HostedInfo = Hanger.GetHostedInfo();
                            Line BearerCenterline = HostedInfo.GetBearerCenterline();
                            // The bearer height is recorded before any change, so it can be
                            // restored after the rod and position edits.
                            double BearerElevation = BearerCenterline.GetEndPoint(0).Z;
                            FabricationPart? InsideStraight = rack.GetClosesetStraight(Hanger.Origin, rack.InsideRun.Straights);
                            FabricationPart? OutsideStraight = rack.GetClosesetStraight(Hanger.Origin, rack.OutsideRun.Straights);
                            // If either run has no straight near this hanger, the loop stops, and
                            // the hangers already adjusted are kept by committing.
                            if(InsideStraight == null || OutsideStraight == null)
                            {
                                tx.Commit();
                                return Result.Succeeded;
                            }

                            XYZ direction = BearerCenterline.Direction;
                            if (ClosestRodIndex != 0) { direction = BearerCenterline.Direction.Negate(); }
                            // This is the inside straight's far face: half its width plus
                            // insulation, measured backwards along direction.
                            double InsideDistance = (InsideStraight.PrimaryWidth() / 2) + InsideStraight.InsulationThickness;
                            XYZ backTranslation = direction.Negate() * InsideDistance;
                            var Translation = Transform.CreateTranslation(backTranslation);
                            XYZ InsideTransformed = Translation.OfPoint(InsideStraight.Origin);
                            // In the same way, this is the outside straight's outer face, measured
                            // forward along direction.
                            double OutsideDistance = (OutsideStraight.PrimaryWidth() / 2) + OutsideStraight.InsulationThickness;
                            XYZ outDirection = direction * OutsideDistance;
                            var OutTranslation = Transform.CreateTranslation(outDirection);
                            XYZ OutsideTransformed = OutTranslation.OfPoint(OutsideStraight.Origin);
                            double Distance = RevitMethods.VectorDistance(InsideTransformed, OutsideTransformed, direction);
                            // The rod length is the span between the two faces plus clearance on
                            // each side. For example, 30 in between the faces with 2 in clearance
                            // gives 34 in rod to rod.
                            double rodLength = Distance + (clearance * 2);
                            HangerMethods.SetRodToRod(Hanger, rodLength);

                            /////ROUND BEARING/////
                            if (increment > 0) { HangerMethods.RoundBearingLength(Hanger, increment); }
                            // Regenerate lets the connector and bearer geometry read below reflect
                            // the new rod length and bearing.
                            VMREVIT.Document.Regenerate();

                            /////PLACE HANGERS PERPENDICULAR/////
                            XYZ xyz = direction * (Distance / 2);
                            var other = Transform.CreateTranslation(xyz);
                            // newpoint is midway between the two faces. The hanger is moved along
                            // direction until its first end connector sits level with that point.
                            XYZ newpoint = other.OfPoint(InsideTransformed);
                            double dist = RevitMethods.VectorDistance(Hanger.ConnectorManager.Connectors.GetEndConnectors()[0].Origin, newpoint, direction);
                            Hanger.Location.Move(direction * dist);

                            /////CORRECT BEARER ELEVATION/////
                            var newLine = Hanger.GetHostedInfo().GetBearerCenterline();
                            double newElevation = newLine.GetEndPoint(0).Z;
                            // The moves above can change the bearer height, so the hanger is
                            // shifted vertically back to the recorded elevation.
                            Hanger.Location.Move(XYZ.BasisZ * (BearerElevation - newElevation));

                        }
                    }
                    else
                    {
                        //THIS IS FOR PLACING HANGERS ON INSIDE AND OUTSIDE STRAIGHTS FOR USER SPECIFIED SERVICES
                        foreach (FabricationPart Hanger in hangerStraights)
                        {
                            //SET ELEVATION
                            rack.OutsideRun.InitHangerRun(database, true);
                            // Each kept inside hanger is matched to the nearest outside straight.
                            // Its origin is projected onto that straight's centerline to place the
                            // new hanger.
                            HangerStraight close = rack.OutsideRun.HangerRun.GetStraightClosestToPoint(Hanger.Origin);
                            if (close != null)
                            {
                                XYZ newhangerpoint = RevitMethods.ProjectPointToLine(Hanger.Origin, close.Straight.PrimaryConnector().Origin, close.Straight.SecondaryConnector().Origin);
                                // The placement distance is measured along the inside run
                                // direction from the straight's start connector and taken as
                                // absolute.
                                double OutsideHeight = Math.Abs(RevitMethods.VectorDistance(close.TraversalConnectors.StartConnector.Origin, newhangerpoint, rack.InsideRun.Direction));
                                FabricationPart outsideNewHanger = close.PlaceHanger(OutsideHeight);
                            }

                        }

                        //ADD MORE INTERNAL SERVICES
                        List<SystemRun> systemRuns = new List<SystemRun>() { rack.InsideRun, rack.OutsideRun };
                        // The loop keeps asking for internal straights until a pick returns null.
                        // Each accepted straight gets its own run and a hanger at every kept
                        // inside hanger position.
                        while(true)
                        {
                            FabricationPart? AdditionalSelectedStraight = SelectionManager.GetStraight("SELECT INTERNAL RUNS");
                            // The selection is cleared after every pick, including the one that
                            // ends the loop.
                            SelectionManager.ClearSelection();
                            if (AdditionalSelectedStraight == null) { break; }

                            // A straight that is not parallel is rejected with a message, and the
                            // loop asks again.
                            if (!ExternalStraight.IsParallelWith(AdditionalSelectedStraight, 0.02))
                            {
                                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THE SELECTED STRAIGHTS ARE NOT PARALLEL", true);
                                continue;
                            }
                            
                            
                            bool invalid = false;
                            // A straight already in any known run, including internal runs added
                            // earlier, is refused.
                            foreach (SystemRun run in systemRuns)
                            {
                                if(run.Straights.Any(x => x.Id == AdditionalSelectedStraight.Id)) 
                                { 
                                    invalid = true; 
                                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                                    break;
                                }
                            }

                            if (invalid == false)
                            {
                                //CREATE A NEW SYSTEMRUN
                                SystemPart systemPa = SystemPart.FromElement(AdditionalSelectedStraight);
                                // The new run reuses the outside runs' direction.
                                SystemRun system = new SystemRun(systemPa, OppositeDirection, true);

                                system.InitHangerRun(database, true);
                                // Adding the run to systemRuns makes later picks of any of its
                                // straights invalid.
                                systemRuns.Add(system);
                                foreach (FabricationPart Hanger in hangerStraights)
                                {
                                    //SET ELEVATION
                                    HangerStraight close = system.HangerRun.GetStraightClosestToPoint(Hanger.Origin);
                                    if (close != null)
                                    {
                                        XYZ newhangerpoint = RevitMethods.ProjectPointToLine(Hanger.Origin, close.Straight.PrimaryConnector().Origin, close.Straight.SecondaryConnector().Origin);
                                        double OutsideHeight = Math.Abs(RevitMethods.VectorDistance(close.TraversalConnectors.StartConnector.Origin, newhangerpoint, rack.InsideRun.Direction));
                                        FabricationPart outsideNewHanger = close.PlaceHanger(OutsideHeight);
                                    }
                                }

                            }                       
                        }     
                    }


                }
                catch (Exception ex)
                {
                    // A failure rolls back everything placed by this command. The result is
                    // Failed, and the error is passed back to the host.
                    tx.Abort();
                    message = ex.Message;
                    return Result.Failed;
                }
                // Commit is reached only when the try block finishes without returning; the early
                // returns inside it commit on their own.
                tx.Commit();
            }

            return Result.Succeeded;
        }




        /// <summary>
        /// Returns the index of whichever of the first two rod ends is nearer the straight's first
        /// end connector. Ties go to rod 0, and a hanger with fewer than two rods returns 0.
        /// </summary>
        private int GetClosestRodIndex(FabricationRodInfo RodInfo, FabricationPart Straight)
        {
            if (RodInfo.RodCount > 1)
            {
                XYZ startorigin = Straight.ConnectorManager.Connectors.GetEndConnectors()[0].Origin;
                double zeroDist = RodInfo.GetRodEndPosition(0).DistanceTo(startorigin);
                double oneDist = RodInfo.GetRodEndPosition(1).DistanceTo(startorigin);
                if (zeroDist <= oneDist) { return 0; }
                else { return 1; }
            }
            return 0;
        }
    }
}

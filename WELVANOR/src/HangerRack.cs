/*
 * GetHangerRack screens two runs and builds a rack only when they pass. The private constructor
 * then decides which run is inside and measures the limit, and CanStretchThisHanger tests a
 * hanger's position along the inside run against that limit.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR;

/// <summary>
/// Pairs two parallel runs so hangers on the inside run can be stretched across to the outside run.
/// Inside is the run whose start lies further along the first run's direction.
/// </summary>
public class HangerRack
{


    public readonly SystemRun InsideRun;
    public readonly Connector InsideStartConnector;

    public readonly SystemRun OutsideRun;
    public readonly Connector OutsideStartConnector;

    /// <summary>
    /// Signed distance from the first run's start to the second run's start, measured along the
    /// first run's direction and kept whichever run ended up inside.
    /// </summary>
    public readonly double InsideOffset;
    /// <summary>
    /// Distance along the inside run from its start connector to the connector on the outside run's
    /// last straight that faces along the outside run.
    /// </summary>
    public readonly double HangableDistance;

    private HangerRack(SystemRun Run1, SystemRun Run2) {
        
        // Both starts are picked as the end connector facing against Run1's direction, within 0.1.
        // First throws if none matches, and GetHangerRack tests the same condition beforehand.
        var run1_start = Run1.Straights.First().ConnectorManager.Connectors.GetEndConnectors().First(x => x.OppositeDirection().IsAlmostEqualTo(Run1.Direction, 0.1));
        var run2_start = Run2.Straights.First().ConnectorManager.Connectors.GetEndConnectors().First(x => x.OppositeDirection().IsAlmostEqualTo(Run1.Direction, 0.1));

        // A negative or zero signed distance means the second run starts no later than the first,
        // so the first becomes the inside run.
        double test = RevitMethods.VectorDistance(run1_start.Origin, run2_start.Origin, Run1.Direction);
        if (test <= 0) {
            InsideRun = Run1;
            InsideStartConnector = run1_start;
            OutsideRun = Run2;
            OutsideStartConnector = run2_start;
        } else {
            InsideRun = Run2;
            InsideStartConnector = run2_start;
            OutsideRun = Run1;
            OutsideStartConnector = run1_start;
        }
        InsideOffset = test;


        var outside_start = OutsideRun.Straights.Last().ConnectorManager.Connectors.GetEndConnectors().First(x => x.Direction().IsAlmostEqualTo(OutsideRun.Direction, 0.1));
        HangableDistance = RevitMethods.VectorDistance(InsideStartConnector.Origin, outside_start.Origin, InsideRun.Direction);
    }

    /// <summary>
    /// Returns null unless both runs have a start connector facing against Run1's direction, Run1's
    /// first straight is not a riser, the runs start from different parts, and the connectors lie
    /// less than 12.0 apart sideways.
    /// </summary>
    public static HangerRack? GetHangerRack(SystemRun Run1, SystemRun Run2) {

        var start1 = Run1.Straights.FirstOrDefault().ConnectorManager.Connectors.GetEndConnectors().FirstOrDefault(x => x.OppositeDirection().IsAlmostEqualTo(Run1.Direction, 0.1));
        var start2 = Run2.Straights.FirstOrDefault().ConnectorManager.Connectors.GetEndConnectors().FirstOrDefault(x => x.OppositeDirection().IsAlmostEqualTo(Run1.Direction, 0.1));

        if (start1 != null && start2 != null && Run1.Straights.First().IsRiser() == false && Run1.StartingPart.ElementId != Run2.StartingPart.ElementId) {

            var end1 = Run1.Straights.FirstOrDefault().ConnectorManager.Connectors.GetEndConnectors().FirstOrDefault(x => x.OppositeDirection().IsAlmostEqualTo(Run1.Direction, 0.1));
            var end2 = Run2.Straights.FirstOrDefault().ConnectorManager.Connectors.GetEndConnectors().FirstOrDefault(x => x.OppositeDirection().IsAlmostEqualTo(Run1.Direction, 0.1));

            if (end1 != null && end2 != null) {
                // Horizontal direction perpendicular to Run1, so the check measures side-to-side
                // separation only.
                var perp = Run1.Direction.CrossProduct(XYZ.BasisZ).Normalize();
                var vector_check = Math.Abs(RevitMethods.VectorDistance(end1.Origin, end2.Origin, perp));

                if(vector_check < 12.0)
                    return new HangerRack(Run1, Run2);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the straight with the end connector closest to Point. On a tie the earlier straight
    /// stays, and an empty list gives null.
    /// </summary>
    public FabricationPart? GetClosesetStraight(XYZ Point, List<FabricationPart> Straights) {

        FabricationPart? closest = null;
        double? distance=null;

        foreach (var straight in Straights) {
            var connectors = straight.ConnectorManager.Connectors.GetEndConnectors();
            foreach (var connector in connectors) {
                double check = connector.Origin.DistanceTo(Point);
                if (closest != null && check >= distance)
                    continue;
                else {
                    closest = straight;
                    distance = check;
                }

            }
        }

        return closest;
    }

    /// <summary>
    /// A hanger passes when its origin, measured along the inside run from its start, is no further
    /// than HangableDistance. Positions behind the start also pass.
    /// </summary>
    public bool CanStretchThisHanger(FabricationPart Hanger) {
        
        double test = RevitMethods.VectorDistance(InsideStartConnector.Origin, Hanger.Origin, InsideRun.Direction);

        if (test > HangableDistance)
            return false;

        return true;
    }
}

/*
 * Edits fabrication hanger geometry: bearer length, rod-to-rod spacing and rod lengths. Each
 * method reads the hanger's rod info and dimensions, and often detaches the hanger or its rods
 * from the host before it writes new dimension or rod values. Only SetBearingLength opens anything
 * of its own, a subtransaction, so callers run these methods inside an open transaction, as the
 * commands do.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace WELVANOR;

public static class HangerMethods {
    /// <summary>
    /// Makes the bearer a given length by zeroing the first dimension, measuring the bearer that
    /// results, and setting the dimension to the shortfall. For example, a target of 3 and a zeroed
    /// bearer of 2 give a dimension of 1. Hangers with fewer than two rods are left alone.
    /// </summary>
    public static void SetBearingLength(FabricationPart Hanger, double Length) {

        var rods = Hanger.GetRodInfo();
        
        if (rods.RodCount < 2)
            return;

        var hangerStart = Hanger.ConnectorManager.Connectors.GetEndConnectors()[0].Origin;
        var host_info = Hanger.GetHostedInfo();

        var dims = Hanger.GetDimensions();
        var first_dim = dims.FirstOrDefault();

        SubTransaction subTransaction = new SubTransaction(VMREVIT.Document);
        // The subtransaction covers the disconnect, the unlocking and the zeroing, so a rollback
        // restores all of them when the target is not longer than the zeroed bearer.
        subTransaction.Start();

        Hanger.DisconnectHanger();

        rods.SetRodLockedWithHost(0, false);
        rods.SetRodLockedWithHost(1, false);

        Hanger.SetDimensionValue(first_dim, 0);
        // Regenerate so the bearer centerline read next reflects the zeroed dimension.
        VMREVIT.Document.Regenerate();

        var bearerCenterline = Hanger.GetHostedInfo().GetBearerCenterline();
        var diff = Length - bearerCenterline.Length;

        if (diff > 0.0) {
            Hanger.SetDimensionValue(first_dim, diff);
            subTransaction.Commit();
        } else
            subTransaction.RollBack();
    }

    /// <summary>
    /// Changes the first dimension by the gap between the wanted and the current rod spacing,
    /// measured between the two rod ends along the bearer direction. For example, dimension 1,
    /// spacing 2.5 and target 3 give 1.5. There is no subtransaction here to roll back.
    /// </summary>
    public static void SetRodToRod(FabricationPart Hanger, double Length) {
        
        var rods = Hanger.GetRodInfo();
        
        if (rods.RodCount < 2)
            return;

        var host_info = Hanger.GetHostedInfo();


        var dims = Hanger.GetDimensions();
        var first_dim = dims.FirstOrDefault();
        var first_dim_val = Hanger.GetDimensionValue(first_dim);

        var centerline = host_info.GetBearerCenterline();
        var rod_start = rods.GetRodEndPosition(0);
        var rod_end = rods.GetRodEndPosition(1);
        var start_ext = rods.GetBearerExtension(0);
        var end_ext = rods.GetBearerExtension(1);
        var r2r_offset = rod_end.VectorDistance(rod_start, centerline.Direction);

        var diff = first_dim_val + ( Length -r2r_offset);

        Hanger.DisconnectHanger();

        rods.SetRodLockedWithHost(0, false);
        rods.SetRodLockedWithHost(1, false);

        VMREVIT.Document.Regenerate();
        Hanger.SetDimensionValue(first_dim, diff);
        VMREVIT.Document.Regenerate();
        var zzz = Hanger.GetDimensionValue(first_dim);
    }

    /// <summary>
    /// Grows the first dimension so the bearer centerline reaches the next multiple of Increment.
    /// For example, bearer 2.3 and increment 0.5 give a ratio of 4.6 and a ceiling of 5, so the
    /// dimension grows by 0.2. The hanger is disconnected even when no change is made.
    /// </summary>
    public static void RoundBearingLength(FabricationPart Hanger, double Increment) {

        var rods = Hanger.GetRodInfo();
        
        if (rods.RodCount < 2)
            return;

        var hangerStart = Hanger.ConnectorManager.Connectors.GetEndConnectors()[0].Origin;
        var host_info = Hanger.GetHostedInfo();

        var dims = Hanger.GetDimensions();
        var first_dim = dims.FirstOrDefault();
        var first_dim_val = Hanger.GetDimensionValue(first_dim);

        var bearerCenterline = host_info.GetBearerCenterline();

        // What brings the bearer up to the next multiple of the increment; the ratio is rounded
        // first so that a length already on a multiple is left as it is.
        double remainder = Math.Ceiling(Math.Round(bearerCenterline.Length / Increment, 4)) * Increment - bearerCenterline.Length;

        var initialLocation = RevitMethods.Midpoint(bearerCenterline.GetEndPoint(0), bearerCenterline.GetEndPoint(1));

        Hanger.DisconnectHanger();

        if (remainder > 0.0) {
            var newLength = first_dim_val + remainder;
            Hanger.SetDimensionValue(first_dim, newLength);

        }

    }
    /// <summary>
    /// Sets each rod's length so its end reaches the reference plane, moving along the global Z
    /// axis.
    /// </summary>
    public static void ExtendAllRods(FabricationPart Hanger, ReferencePlane ReferencePlane) {

        var rods = Hanger.GetRodInfo();
        for (int i = 0; i < rods.RodCount; i++) {
            var rod_end_point = rods.GetRodEndPosition(i);
            var rod_length = rods.GetRodLength(i);

            var plane = ReferencePlane.GetPlane();
            var origin = plane.Origin;
            var normal = plane.Normal;

            var axis = XYZ.BasisZ;

            // num/denom is the signed Z distance from the rod end to the plane. Flipping the
            // normal flips both signs, so the direction of the normal does not matter. For
            // example, an end at z 10 and a plane at z 8 give -2, so a rod of 5 becomes 3.
            var num = origin.Subtract(rod_end_point).DotProduct(normal);
            var denom = normal.DotProduct(axis);

            var output = num / denom;
            var newLength = rod_length + output;

            // A rod whose new length would be zero or negative keeps its length, and rods are
            // unhosted only when a rod is changed.
            if (newLength > 0) {
                Hanger.UnhostHangerRods();
                rods.SetRodLength(i, newLength);
            }

        }

    }
    /// <summary>
    /// Computes the plane-reaching length for every rod as ExtendAllRods does, but applies only the
    /// largest one, and only to rod 0.
    /// </summary>
    public static void ExtendOneRod(FabricationPart Hanger, ReferencePlane ReferencePlane) {

        var rods = Hanger.GetRodInfo();

        // Starting at 0 means only positive lengths can be kept, and a hanger with no rods changes
        // nothing.
        double? final_length = 0;

        for (int i = 0; i < rods.RodCount; i++) {
            var rod_end_point = rods.GetRodEndPosition(i);
            var rod_length = rods.GetRodLength(i);

            var plane = ReferencePlane.GetPlane();
            var origin = plane.Origin;
            var normal = plane.Normal;

            var axis = XYZ.BasisZ;

            var num = origin.Subtract(rod_end_point).DotProduct(normal);
            var denom = normal.DotProduct(axis);

            var output = num / denom;
            var newLength = rod_length + output;

            if (newLength>final_length)
            final_length = newLength;
        }

        if(final_length>0) {
            Hanger.UnhostHangerRods();
            rods.SetRodLength(0, (double)final_length);
        }

    }
    /// <summary>
    /// Rounds each rod so the hanger's Length A or Length B value, not the rod itself, lands on the
    /// next multiple of Feet, keeping the offset between that value and the rod. For example,
    /// Length A 2.3, rod 2.0 and Feet 0.5 give an offset of 0.3 and a ratio of 4.6, which rounds up
    /// to 5, so the rod becomes 2.2.
    /// </summary>
    public static void RoundRods(FabricationPart Hanger, double Feet) {

        var rods = Hanger.GetRodInfo();
        
        if (rods.RodCount >= 1) {

            var dims = Hanger.GetDimensions();
            var first_dim = dims.FirstOrDefault(x => x.Name == "Length A");

            if (first_dim != null) {
                var dimLength = Hanger.GetRodLengthA();

                var rodLength = rods.GetRodLength(0);
                var diff = dimLength - rodLength;
                var division = dimLength / Feet;
                // Rounding to six places first stops a ratio that is whole within rounding error
                // from going up a full step.
                division = Math.Ceiling(Math.Round(division, 6));
                var new_value = division * Feet - diff;

                if (new_value > 0) {
                    Hanger.UnhostHangerRods();
                    rods.SetRodLength(0, new_value);
                }

            }
        }

        if (rods.RodCount >= 2) {

            var dims = Hanger.GetDimensions();
            var second_dim = dims.FirstOrDefault(x => x.Name == "Length B");

            if (second_dim != null) {
                var dimLength = Hanger.GetRodLengthB();

                var rodLength = rods.GetRodLength(1);
                var diff = dimLength - rodLength;
                var division = dimLength / Feet;
                division = Math.Ceiling(Math.Round(division, 6));
                var new_value = division * Feet - diff;

                if (new_value > 0) {
                    Hanger.UnhostHangerRods();
                    rods.SetRodLength(1, new_value);
                }

            }
        }
    }
    /// <summary>
    /// Sets each rod so Length A or Length B equals Feet, using the same offset as RoundRods, and a
    /// result at or below zero sets the rod to 0. For example, Feet 3, Length A 2.3 and rod 2.0
    /// give a rod of 2.7.
    /// </summary>
    public static void SetRods(FabricationPart Hanger, double Feet) {

        var rods = Hanger.GetRodInfo();
        
        if (rods.RodCount >= 1) {

            var dims = Hanger.GetDimensions();
            var first_dim = dims.FirstOrDefault(x => x.Name == "Length A");

            if (first_dim != null) {
                var dimLength = Hanger.GetRodLengthA();

                var rodLength = rods.GetRodLength(0);
                var diff = dimLength - rodLength;
                var new_value = Feet - diff;
                 Hanger.UnhostHangerRods();
                if (new_value > 0)
                    rods.SetRodLength(0, new_value);
                else
                    rods.SetRodLength(0, 0);
            }
        }

        if (rods.RodCount >= 2) {

            var dims = Hanger.GetDimensions();
            var second_dim = dims.FirstOrDefault(x => x.Name == "Length B");

            if (second_dim != null) {
                var dimLength = Hanger.GetRodLengthB();

                var rodLength = rods.GetRodLength(1);
                var diff = dimLength - rodLength;
                var new_value = Feet - diff;
                 Hanger.UnhostHangerRods();
                if (new_value > 0)
                    rods.SetRodLength(1, new_value);
                else
                    rods.SetRodLength(1, 0);
            }
        }
    }
    /// <summary>
    /// The offset between the dimension and the rod cancels out, so each rod becomes its own length
    /// plus the entered length. Example: rod 2, dimension 2.3, add 1 gives 3.
    /// </summary>
    public static void AddRodLength(FabricationPart Hanger, double Feet) {

        var rods = Hanger.GetRodInfo();
        
        if (rods.RodCount >= 1) {

            var dims = Hanger.GetDimensions();
            var first_dim = dims.FirstOrDefault(x => x.Name == "Length A");

            if (first_dim != null) {
                var dimLength = Hanger.GetRodLengthA();

                var rodLength = rods.GetRodLength(0);
                var diff = dimLength - rodLength;
                var new_value = Feet+ dimLength - diff;
                 // Unhosting comes before the check, so the hanger is unhosted even when this rod
                 // is not changed.
                 Hanger.UnhostHangerRods();
                if (new_value > 0)
                    rods.SetRodLength(0, new_value);
            }
        }

        if (rods.RodCount >= 2) {

            var dims = Hanger.GetDimensions();
            var second_dim = dims.FirstOrDefault(x => x.Name == "Length B");

            if (second_dim != null) {
                var dimLength = Hanger.GetRodLengthB();

                var rodLength = rods.GetRodLength(1);
                var diff = dimLength - rodLength;
                var new_value = Feet + dimLength - diff;
                 Hanger.UnhostHangerRods();
                if (new_value > 0)
                    rods.SetRodLength(1, new_value);
            }
        }
    }
}

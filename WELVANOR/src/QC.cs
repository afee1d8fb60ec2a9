/*
 * Runs quality checks on Revit fabrication parts and records each failure as a text flag on the
 * part's QC parameter. Each check tests one rule against limits read from QCSettings.Default. A
 * failing check reads the current parameter text, adds a comma if it is not empty, and writes the
 * text back with its own flag added, so several checks on one part build a list such as
 * "DISCONNECTED,INVERTED". The caller must clear the parameter before running the checks, or flags
 * from earlier runs stay in the list. A static external event opens the schedule window later,
 * inside Revit's API context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows;
using MIC;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.ApplicationServices;
using WELVANOR;
using WELVANOR.Properties;
using MELRALOR;
using Autodesk.Revit.DB.Plumbing;

namespace WELVANOR
{
    public static class QC
    {
        /// <summary>
        /// Created once, when the class is first used. QCCommand raises it after the QC
        /// transaction; Revit then calls the handler's Execute outside the command.
        /// </summary>
        public static ExternalEvent CreateScheduleEvent = ExternalEvent.Create(new CreateScheduleEventHandler());

        private class CreateScheduleEventHandler : IExternalEventHandler
        {
            public void Execute(UIApplication app)
            {
                // Any exception from building the schedule window is passed to the shared error
                // handler, so it does not reach Revit.
                try { new ScheduleWindow(); } catch (Exception e) { VMREVIT.HandleError(e.ToString()); }
            }
            public string GetName() { return "CREATE SCHEDULE"; }
        }

        public static void ConnectorVariationCheck(FabricationPart Part)
        {
            // Uses fabrication info for the end connectors only. A part with zero or one end
            // connector has nothing to compare, so it is skipped.
            List<FabricationConnectorInfo> Connectors = Part.ConnectorManager.Connectors.GetFabEndConnectorInfo();
            if (Connectors.Count > 1)
            {
                FabricationConnectorInfo C1 = Connectors[0];
                // Flags the part when any end connector has a body connector id that differs from
                // the first connector's id.
                if (Connectors.Any(x => C1.BodyConnectorId != x.BodyConnectorId))
                {
                    // This read, comma and write pattern is repeated in every check. If the
                    // element has no QC parameter, the null-conditional Set writes nothing.
                    string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                    if (!string.IsNullOrEmpty(error)) { error += ","; }
                    VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "CONNECTOR VARIATION");
                } 
            }
        }

        public static void DisconnectedCheck(FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            foreach (Connector C in Connectors)
            {
                // Stops at the first open end, so a part with several open ends gets
                // "DISCONNECTED" only once.
                if (!C.IsConnected) 
                {
                    string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                    if (!string.IsNullOrEmpty(error)) { error += ","; }
                    VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "DISCONNECTED");
                    return;
                }
            }
        }

        public static void MissingPartNumberCheck(FabricationPart Part)
        {
            // Null, empty and all-whitespace item numbers all count as missing.
            if (string.IsNullOrWhiteSpace(Part.ItemNumber))
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "MISSING PART NUMBER");
            }
        }

        public static void MaterialThicknessCheck(FabricationPart Part)
        {
            // A thickness of zero fails as well as a negative one.
            if (Part.MaterialThickness <= 0)
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "INVALID MATERIAL THICKNESS");
            }
        }

        public static void SlopedRiserCheck(FabricationPart Part)
        {
            // Flags only straight risers with a slope that is not zero. Fittings and horizontal
            // straights are never flagged.
            if (Part.IsAStraight() && Part.IsRiser() && Part.Slope != 0) 
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "SLOPED RISER");
            }
        }

        public static void MaximumPtrapDropCheck(FabricationPart Part)
        {
            if (Part.IsAStraight() && Part.IsRiser())
            {
                // The drop limit applies only to a straight riser that connects directly to a
                // P-trap.
                List<FabricationPart> Neighbors = Part.GetConnectedNeighbors();
                if (Neighbors.Any(x => x.IsPtrap()))
                {
                    // The setting is in inches or millimetres. It is converted to feet, the unit
                    // of CenterlineLength, and rounded to 4 places. For example, 24 inches gives a
                    // limit of 2.0 ft, so a riser 2.5 ft long is flagged.
                    double PtrapDropLimit = Math.Round(RevitMethods.InchOrMMToFeet(QCSettings.Default.MaximumPtrapDrop), 4);
                    if (Part.CenterlineLength > PtrapDropLimit)
                    {
                        string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                        if (!string.IsNullOrEmpty(error)) { error += ","; }
                        VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "PTRAP DROP > " + QCSettings.Default.MaximumPtrapDrop.ToString());
                    }
                }
            }
        }

        public static void InvertedStraightCheck(FabricationPart Part)
        {
            if (!Part.IsAStraight()) { return; }
            if (Part.PrimaryShape() != ConnectorProfileType.Rectangular) { return; }
            if (Part.IsRiser()) { return; }
            // The first end connector's coordinate system is used. Its X axis is taken as the duct
            // width and its Y axis as the duct height.
            Connector C1 = Part.ConnectorManager.Connectors.GetEndConnectors()[0];
            XYZ WidthX = C1.CoordinateSystem.BasisX;
            XYZ HeightY = C1.CoordinateSystem.BasisY;
            // Taking the smaller of the angles to +Z and to -Z gives each axis's angle to the
            // vertical line, from 0° to 90°, whichever way the axis points.
            double AngleWidthZ = Math.Min(WidthX.AngleTo(XYZ.BasisZ), WidthX.AngleTo(XYZ.BasisZ.Negate()));
            double AngleHeightZ = Math.Min(HeightY.AngleTo(XYZ.BasisZ), HeightY.AngleTo(XYZ.BasisZ.Negate()));
            // A duct lying correctly has its height axis vertical (0°) and its width axis
            // horizontal (90°), so it is not flagged. If it is rolled 90°, the two angles swap and
            // the part is flagged "INVERTED".
            if (AngleHeightZ > AngleWidthZ)
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "INVERTED");
            }
        }

        public static void MinimumStraightCheck(FabricationPart Straight)
        {
            if (!Straight.IsAStraight()) { return; }
            // Converted to feet but not rounded. The comparison uses strict less-than, so a
            // straight of exactly the minimum length passes.
            double MinimumStraightLength = RevitMethods.InchOrMMToFeet(QCSettings.Default.MinimumStraightLength);
            if (Straight.CenterlineLength < MinimumStraightLength) 
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Straight));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Straight)?.Set(error + "LENGTH < " + QCSettings.Default.MinimumStraightLength.ToString());
            }
        }

        public static void StandardStraightCheck(FabricationPart Straight, double StandardLength)
        {
            if (!Straight.IsAStraight()) { return; }
            // Both lengths are rounded to 6 places, so floating-point noise does not make equal
            // lengths look different.
            StandardLength = Math.Round(StandardLength, 6);
            double control = Math.Round(Straight.CenterlineLength, 6);
            if (control != StandardLength)
            {
                double Tolerance = Math.Round(RevitMethods.InchOrMMToFeet(QCSettings.Default.StandardStraightTolerance), 4);
                // This is the standard length minus the actual length, so it is negative when the
                // straight is longer than standard. For example, with a standard of 5.0 ft and a
                // tolerance of 1 inch (0.0833 ft), a 4.95 ft straight gives 0.05 and is flagged. A
                // 4.5 ft straight gives 0.5 and is not flagged. A 5.2 ft straight gives -0.2 and
                // is flagged.
                double difference = Math.Round(StandardLength - control, 4);
                // A tolerance of zero flags every straight whose length differs from the standard.
                if (Tolerance == 0 || difference <= Tolerance)
                {
                    string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Straight));
                    if (!string.IsNullOrEmpty(error)) { error += ","; }
                    VMParameters.VmQC().GetParameterForElement(Straight)?.Set(error + "NONSTANDARD");
                }
            }
        }

        public static void MaxTransitionOffsetAngleCheck(FabricationPart Part)
        {
            // Each of the three checks returns at once unless the part's item custom id is in its
            // own set. All three write the same "ANGLE >" flag.
            CheckTransitionAngles(Part);
            CheckOffsetAngles(Part);
            CheckPartsWithNoAngleDim(Part);
        }

        public static void MinimumBootMultiplierCheck(FabricationPart Part)
        {
            CheckBootTap7(Part);
            CheckBootTap69(Part);
        }

        public static void MinimumThroatRadiusCheck(FabricationPart Part)
        {
            // Only elbows are checked. The check is skipped when the part has no width dimension
            // or no dimension named "INNER RADIUS", in any case.
            if (!Part.IsAnElbow()) { return; }
            var Dims = Part.GetDimensions();
            FabricationDimensionDefinition PrimaryWidthDim = Dims.FirstOrDefault(x => x.Type == FabricationDimensionType.Width);
            FabricationDimensionDefinition InnerRadiusDim = Dims.FirstOrDefault(x => x.Name.ToUpper() == "INNER RADIUS");
            if (PrimaryWidthDim == null || InnerRadiusDim == null) { return; }
            double Width = Math.Round(Part.GetDimensionValue(PrimaryWidthDim), 4);
            double InnerRadius = Math.Round(Part.GetDimensionValue(InnerRadiusDim), 4);
            // The inner radius must be at least the multiplier times the width. For example, with
            // a multiplier of 1.0, an elbow 1.0 ft wide with a 0.5 ft inner radius is flagged.
            if (InnerRadius < QCSettings.Default.MinimumThroatRadiusMultiplier * Width)
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "THROAT RADIUS < " + QCSettings.Default.MinimumThroatRadiusMultiplier.ToString() + "*WIDTH");
            }
        }

        public static void CheckTransitionAngles(FabricationPart Part)
        {
            // Applies only to items whose custom id is 2, 34 or 8.
            if (Part.ItemCustomId != 2 && Part.ItemCustomId != 34 && Part.ItemCustomId != 8) { return; }
            var Dims = Part.GetDimensions();
            // Uses the first angular dimension whose name contains "ANGLE", in any case. If no
            // dimension matches, nothing is flagged.
            FabricationDimensionDefinition AngleDim = Dims.FirstOrDefault(x => x.UnitType == FabricationDimensionUnitType.Angular && x.Name.ToUpper().Contains("ANGLE"));
            if (AngleDim != null)
            {
                // The dimension value is in radians and the setting is in degrees. For example,
                // 0.7854 rad becomes 45°, which fails a 30° limit.
                double Angle = Part.GetDimensionValue(AngleDim).RadiansToDegrees();
                if (Angle > QCSettings.Default.MaxTransitionOffsetAngle)
                {
                    string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                    if (!string.IsNullOrEmpty(error)) { error += ","; }
                    VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "ANGLE > " + QCSettings.Default.MaxTransitionOffsetAngle.ToString() + "°");
                }
            }
        }

        public static void CheckOffsetAngles(FabricationPart Part)
        {
            // Applies only to items whose custom id is 30 or 68. Apart from this, the test is the
            // same as CheckTransitionAngles.
            if (Part.ItemCustomId != 30 && Part.ItemCustomId != 68) { return; }
            var Dims = Part.GetDimensions();
            FabricationDimensionDefinition AngleDim = Dims.FirstOrDefault(x => x.UnitType == FabricationDimensionUnitType.Angular && x.Name.ToUpper().Contains("ANGLE"));
            if (AngleDim != null)
            {
                double Angle = Part.GetDimensionValue(AngleDim).RadiansToDegrees();
                if (Angle > QCSettings.Default.MaxTransitionOffsetAngle)
                {
                    string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                    if (!string.IsNullOrEmpty(error)) { error += ","; }
                    VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "ANGLE > " + QCSettings.Default.MaxTransitionOffsetAngle.ToString() + "°");
                }
            }
        }

        public static void CheckPartsWithNoAngleDim(FabricationPart Part)
        {
            if (Part.ItemCustomId != (int)AllElbowsandTransitions.AdjustableElbowMitered && Part.ItemCustomId != (int)AllElbowsandTransitions.CurvedMiter && Part.ItemCustomId != (int)AllElbowsandTransitions.CurvedMiterDevelopable && Part.ItemCustomId != (int)AllElbowsandTransitions.Y_Yoke && Part.ItemCustomId != (int)AllElbowsandTransitions.Y_YokeDevelopable && Part.ItemCustomId != (int)AllElbowsandTransitions.Lateral && Part.ItemCustomId != (int)AllElbowsandTransitions.LateralDevelopable && Part.ItemCustomId != (int)AllElbowsandTransitions.OffsetDevelopable && Part.ItemCustomId != (int)AllElbowsandTransitions.Offset && Part.ItemCustomId != (int)AllElbowsandTransitions.FabricAndFlexDuctElbow && Part.ItemCustomId != (int)AllElbowsandTransitions.FabricAndFlexDuctElbowDevelopable) { return; }
            // These parts have no angle dimension, so the side angles are worked out from the
            // connector geometry. If the part does not have exactly two end connectors, the list
            // is empty and nothing is flagged.
            List<double> angles = GetTransitionAngles(Part);
            foreach (double a in angles)
            {
                if (a > QCSettings.Default.MaxTransitionOffsetAngle) 
                {
                    string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                    if (!string.IsNullOrEmpty(error)) { error += ","; }
                    VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "ANGLE > " + QCSettings.Default.MaxTransitionOffsetAngle.ToString() + "°");
                    // The first side angle over the limit adds the flag once and stops the loop.
                    return; 
                }
            }
        }

        public static void CheckBootTap7(FabricationPart Part)
        {
            if (Part.ItemCustomId != 7) { return; }
            var Dims = Part.GetDimensions();
            // The dimensions are chosen by position in the part's dimension list, not by name.
            // Indexes 0, 2, 3 and 4 must exist, or an index exception is thrown.
            FabricationDimensionDefinition WidthDim = Dims[0];
            FabricationDimensionDefinition logkDim = Dims[2];
            FabricationDimensionDefinition jDim = Dims[3];
            FabricationDimensionDefinition mDim = Dims[4];
            double Width = Math.Round(Part.GetDimensionValue(WidthDim), 4);
            double logk = Math.Round(Part.GetDimensionValue(logkDim), 4);
            double j = Math.Round(Part.GetDimensionValue(jDim), 4);
            double m = Math.Round(Part.GetDimensionValue(mDim), 4);
            // The top length is the logk dimension minus the j dimension.
            double topLength = logk - j;
            // A tap whose m dimension is zero is skipped completely.
            if (m == 0) { return; }
            // For example, with a multiplier of 2 and a tap 0.5 ft wide, both m and the top length
            // must be at least 1.0 ft, or the tap is flagged.
            double BootLimit = Math.Round(RevitMethods.InchOrMMToFeet(QCSettings.Default.MinimumBootLength), 4);
            // Each rule runs only while its own check is on. The width multiple is tested first,
            // so a tap that fails both rules gets only this flag.
            if (QCSettings.Default.MinimumBootMultiplierCheck && (m < Width * QCSettings.Default.MinimumBootMultiplier || topLength < Width * QCSettings.Default.MinimumBootMultiplier))
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "BOOT < WIDTH*" + QCSettings.Default.MinimumBootMultiplier.ToString());
                return; 
            }
            else if (QCSettings.Default.MinimumBootLengthCheck && (m < BootLimit || topLength < BootLimit))
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "BOOT < " + QCSettings.Default.MinimumBootLength.ToString());
                return; 
            }
        }

        public static void CheckBootTap69(FabricationPart Part)
        {
            if (Part.ItemCustomId != 69) { return; }
            var Dims = Part.GetDimensions();
            // The dimensions are taken at positions 4, 6 and 8, so this item needs at least nine
            // dimensions. Only the top length is tested, because this item has no m dimension.
            FabricationDimensionDefinition WidthDim = Dims[4];
            FabricationDimensionDefinition logkDim = Dims[6];
            FabricationDimensionDefinition jDim = Dims[8];
            double Width = Math.Round(Part.GetDimensionValue(WidthDim), 4);
            double logk = Math.Round(Part.GetDimensionValue(logkDim), 4);
            double j = Math.Round(Part.GetDimensionValue(jDim), 4);
            double topLength = logk - j;
            // A top length of zero or less skips the tap. Otherwise the two rules are tested in
            // the same order as for item 7.
            if (topLength <= 0) { return; }
            double BootLimit = Math.Round(RevitMethods.InchOrMMToFeet(QCSettings.Default.MinimumBootLength), 4);
            if (QCSettings.Default.MinimumBootMultiplierCheck && topLength < Width * QCSettings.Default.MinimumBootMultiplier)
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "BOOT < WIDTH*" + QCSettings.Default.MinimumBootMultiplier.ToString());
                return;
            }
            else if (QCSettings.Default.MinimumBootLengthCheck && topLength < BootLimit)
            {
                string error = VMParameters.GetStringValue(VMParameters.VmQC().GetParameterForElement(Part));
                if (!string.IsNullOrEmpty(error)) { error += ","; }
                VMParameters.VmQC().GetParameterForElement(Part)?.Set(error + "BOOT < " + QCSettings.Default.MinimumBootLength.ToString());
                return;
            }
        }

        //Creates a list of the 4 outside Angles of the transition/elbow
        public static List<double> GetTransitionAngles(FabricationPart Part)
        {
            // The angles are added in a fixed order: width side one, width side two, height side
            // one, height side two.
            List<double> Angles = new List<double>();
            List<Connector> cons = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (cons.Count == 2)
            {
                Connector C1 = cons[0];
                Connector C2 = cons[1];
                XYZ C1P = C1.PointNoGasket();
                XYZ C2P = C2.PointNoGasket();
                // The depth runs from the first connector to the second along the first
                // connector's reversed Z axis. The width and height offsets use its X and Y axes.
                double DepthLength = Math.Round(C1P.VectorDistance(C2P, C1.CoordinateSystem.BasisZ.Negate()), 4);
                double WidthOffset = Math.Round(C1P.VectorDistance(C2P, C1.CoordinateSystem.BasisX), 4);
                double HeightOffset = Math.Round(C1P.VectorDistance(C2P, C1.CoordinateSystem.BasisY), 4);
                double W1 = Part.PrimaryWidth();
                double H1 = Part.PrimaryHeight();
                double W2 = Part.SecondaryWidth();
                double H2 = Part.SecondaryHeight();
                // Half the difference in size is how far each side moves in when the part narrows
                // evenly.
                double WLengthFirstSide = W1 - W2;
                double HLengthFirstSide = H1 - H2;
                double WLength = WLengthFirstSide/2;
                double HLength = HLengthFirstSide/2;
                // An offset adds to one side's shift and takes away from the other's. For example,
                // with W1 = 2 ft, W2 = 1 ft and no width offset, both sides shift 0.5 ft. Over a 1
                // ft depth, each angle is atan(0.5), which is 26.5651°.
                double FirstWidthSideAdjacent = WLength + WidthOffset;
                double OtherWidthSideAdjacent = WidthOffset - WLength;
                // Math.Abs makes the angle the same whether a side moves in or out. With a depth
                // of zero and a side shift that is not zero, atan gives 90°.
                double AngleFirstWidthSide = Math.Abs(Math.Round(Math.Atan(FirstWidthSideAdjacent / DepthLength).RadiansToDegrees(), 4));
                double AngleOtherWidthSide = Math.Abs(Math.Round(Math.Atan(OtherWidthSideAdjacent / DepthLength).RadiansToDegrees(), 4));
                Angles.Add(AngleFirstWidthSide);
                Angles.Add(AngleOtherWidthSide);
                double FirstHeightSideAdjacent = HLength + HeightOffset;
                double OtherHeightSideAdjacent = HeightOffset - HLength;
                double AngleFirstHeightSide = Math.Abs(Math.Round(Math.Atan(FirstHeightSideAdjacent / DepthLength).RadiansToDegrees(), 4));
                double AngleOtherHeightSide = Math.Abs(Math.Round(Math.Atan(OtherHeightSideAdjacent / DepthLength).RadiansToDegrees(), 4));
                Angles.Add(AngleFirstHeightSide);
                Angles.Add(AngleOtherHeightSide);
            }
                return Angles;
        }
    }

}

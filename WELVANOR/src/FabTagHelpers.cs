/*
 * Positions fabrication-part tags in a Revit view. FabTagPositioner snaps one tag's head to its
 * part's center and measures the part and the tag. SetTagPositionAndAngle then rotates the tag to
 * the part axis, shifts it along the part toward a connector end, and shifts it across the part,
 * using location keywords and offsets from a WELVANORTagSpec. Rack orders parallel straights
 * across their width and gives each one a size tag, plus an elevation tag on the nearest straight
 * in +Z views when Shift is not held. It piles all the tags at one point and then spaces them
 * outward as a stack. Every move is a relative MoveElement on VMREVIT.Document, so each step
 * starts from where the previous step left the tag head.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace WELVANOR
{
    /// <summary>
    /// Works on a tag that already exists, so the constructor moves it and later calls keep moving
    /// it. Call SetTagPositionAndAngle once: its offsets are relative translations, so calling it
    /// again moves the tag further.
    /// </summary>
    public class FabTagPositioner
    {
        public Autodesk.Revit.DB.View View;
        public FabricationPart Part;
        /// <summary>
        /// Length of the part's centerline, compared against the tag's length to decide whether the
        /// tag fits along the part.
        /// </summary>
        public double PartBoxLength;
        /// <summary>
        /// The connector's visible cross-section size (Width or Height), chosen in Calculate from
        /// how the connector faces the view.
        /// </summary>
        public double PartBoxWidth;
        /// <summary>
        /// End connectors in the order GetEndConnectors returns them. C1 logic reads index 0, C2
        /// logic reads index 1, and hanger C2 logic reads index 2.
        /// </summary>
        public List<Connector> EndConnectors;

        public IndependentTag Tag;
        public WELVANORTagSpec TagSpec;
        /// <summary>
        /// Tag extent along the view's right direction, measured before any rotation. It stays 0
        /// when the tag has no bounding box in the view.
        /// </summary>
        public double TagBoxLength;
        public double TagBoxHeight;

        /// <summary>
        /// The spec object is modified in place for taps, so the caller sees the changed
        /// LengthLocation and LengthOffset.
        /// </summary>
        public FabTagPositioner(Autodesk.Revit.DB.FabricationPart NewPart, Autodesk.Revit.DB.IndependentTag NewTag, WELVANORTagSpec NewTagSpec, Autodesk.Revit.DB.View NewView)
        {
            Part = NewPart;
            Tag = NewTag;
            TagSpec = NewTagSpec;
            View = NewView;

            Autodesk.Revit.DB.XYZ centerPoint = TagMethods.CenterPoint(Part);
            // Placing the head at the part center first gives a starting point for every relative
            // offset that follows, and gives the C1/C2 logic a fallback when neither end is
            // chosen.
            MoveTo(centerPoint);

            EndConnectors = Part.ConnectorManager.Connectors.GetEndConnectors();

            // With no end connectors, Calculate is skipped and all box sizes stay 0. SetTagAngle
            // and the offset methods index EndConnectors[0], so they need at least one connector.
            if (EndConnectors.Count < 1)
            {
                return;
            }

            // Taps are always tagged at their second end, with a length offset of at least 0.1666.
            // For example, an offset of 0.05 becomes 0.1666, and 0.3 stays 0.3.
            if(Part.IsTap())
            {
                TagSpec.LengthLocation = "C2";

                double newLengthOffset = Math.Max(0.1666, TagSpec.LengthOffset);

                TagSpec.LengthOffset = newLengthOffset;
            }

            Calculate();
        }

        /// <summary>
        /// The order matters. DoLengthOffset may change LengthLocation to "CENTER", and
        /// GetAboveVector in DoWidthOffset then uses connector 0's direction instead of connector
        /// 1's.
        /// </summary>
        public void SetTagPositionAndAngle()
        {
            SetTagAngle();
            DoLengthOffset();
            DoWidthOffset();
        }

        public void SetTagAngle()
        {
            // AnyModelDirection is needed before RotationAngle can take an arbitrary value.
            Tag.TagOrientation = TagOrientation.AnyModelDirection;

            Autodesk.Revit.DB.XYZ dir = EndConnectors[0].CoordinateSystem.BasisZ;

            if(TagSpec.LengthLocation == "C2" && EndConnectors.Count > 1)
            {
                dir = EndConnectors[1].CoordinateSystem.BasisZ;
            }

            // A part that runs roughly toward or away from the viewer, within a tolerance of 0.55
            // either way, has no usable in-plane direction, so the tag keeps its current angle.
            if (dir.IsAlmostEqualTo(View.ViewDirection, 0.55) || dir.IsAlmostEqualTo(View.ViewDirection.Negate(),0.55))
            {
                return;
            }

            // Measured counterclockwise about the view direction from the view's right direction
            // to the part axis. For example, an axis along the view's up direction gives π/2.
            double angle = View.RightDirection.AngleOnPlaneTo(dir, View.ViewDirection);

            double angleDegrees = RevitMethods.RadiansToDegrees(angle);

            Tag.RotationAngle = angle;
        }

        private void Calculate()
        {
            Autodesk.Revit.DB.XYZ yEndPos = EndConnectors[0].CoordinateSystem.BasisY;
            Autodesk.Revit.DB.XYZ yEndNeg = yEndPos.Negate();
            Autodesk.Revit.DB.XYZ xEndPos = EndConnectors[0].CoordinateSystem.BasisX;
            Autodesk.Revit.DB.XYZ xEndNeg = xEndPos.Negate();
            // Each axis is compared in both senses, so only the line of the axis matters and its
            // sign does not. For example, in a view where BasisY equals the view direction, yMin
            // is 0 and xMin is π/2, so Width is used.
            double yPos = yEndPos.AngleTo(View.ViewDirection);
            double yNeg = yEndNeg.AngleTo(View.ViewDirection);
            double yMin = Math.Min(yPos, yNeg);
            double xPos = xEndPos.AngleTo(View.ViewDirection);
            double xNeg = xEndNeg.AngleTo(View.ViewDirection);
            double xMin = Math.Min(xPos, xNeg);

            // When BasisY faces the viewer at least as closely as BasisX, Width() is taken as the
            // visible size; otherwise Height() is.
            if (yMin <= xMin)
            {
                PartBoxWidth = EndConnectors[0].Width();
            }
            else
            {
                PartBoxWidth = EndConnectors[0].Height();
            }

            PartBoxLength = Part.GetCenterLineLength();

            // The tag's extents along the view's right and up directions are used. They read as the
            // tag's length and height only while the tag is aligned with the view, which holds here
            // because no rotation has been applied yet.
            BoundingBoxXYZ box = Tag.get_BoundingBox(View);
            if (box != null)
            {
                TagBoxLength = Math.Abs((box.Max - box.Min).DotProduct(View.RightDirection));
                TagBoxHeight = Math.Abs((box.Max - box.Min).DotProduct(View.UpDirection));
            }
        }

        private bool TagFitsLength()
        {
            // There is a tolerance of 0.05. For example, a part of length 2.0 with a tag of length
            // 1.5 and an offset of 0.5 gives 2.05 > 2.0, so the tag fits. Hangers never fit.
            if(PartBoxLength + (1.0 / 20.0) > (TagBoxLength + TagSpec.LengthOffset) && !Part.IsAHanger())
            {
                return true;
            }

            return false;
        }

        private bool TagFitsWidth()
        {
            // Uses the same 0.05 tolerance as TagFitsLength, but ignores the width offset. Hangers
            // never fit.
            if(PartBoxWidth + (1.0 / 20.0) > (TagBoxHeight) && !Part.IsAHanger())
            {
                return true;
            }

            return false;
        }

        private Autodesk.Revit.DB.XYZ GetAboveVector()
        {
            // The reference direction runs into the part from connector 0. When C2 is chosen and a
            // second end exists, connector 1's direction is used instead.
            XYZ direction = ConnectorSetExtensions.OppositeDirection(EndConnectors[0]);

            if (TagSpec.LengthLocation == "C2" && EndConnectors.Count > 1)
            {
                direction = EndConnectors[1].Direction();
            }

            // Crossing with the view direction gives a vector in the view plane perpendicular to
            // the part.
            XYZ aboveVec = View.ViewDirection.CrossProduct(direction).Normalize();

            double angle = View.UpDirection.AngleOnPlaneTo(aboveVec, View.ViewDirection);

            // Angles are measured counterclockwise from the view's up direction. Vectors between
            // just over 90° and just over 270° point into the lower half of the view and are
            // flipped. For example, 180° flips to 0°, 270° flips to 90°, and 90° is kept as is.
            if(angle > RevitMethods.DegreesToRadians(90) + 0.001 && angle < RevitMethods.DegreesToRadians(270) + 0.001)
            {
                aboveVec = aboveVec.Negate();
            }

            // Falls back to the view's up direction when the result has zero length, as when the
            // part runs along the view direction.
            if (aboveVec.IsZeroLength())
            {
                aboveVec = View.UpDirection;
            }

            return aboveVec;
        }

        private Autodesk.Revit.DB.XYZ GetBelowVector()
        {
            Autodesk.Revit.DB.XYZ aboveVec = GetAboveVector();

            return aboveVec.Negate();
        }

        private void DoLengthOffset()
        {
            // A tag that is too long stays at the part center set by the constructor. The spec is
            // relabelled "CENTER" so that GetAboveVector later uses connector 0. Taps and hangers
            // skip this check, because TagFitsLength is always false for hangers.
            if (!TagFitsLength() && !Part.IsTap() && !Part.IsAHanger())
            {
                TagSpec.LengthLocation = "CENTER";
                return;
            }

            // Any LengthLocation other than these four keywords leaves the tag at the center.
            if(TagSpec.LengthLocation == "C1" || TagSpec.LengthLocation == "SUPPORT A")
            {
                MoveTo(GetC1Point());
            }
            else if(TagSpec.LengthLocation == "C2" || TagSpec.LengthLocation == "SUPPORT B")
            {
                MoveTo(GetC2Point());
            }
        }

        /// <summary>
        /// Every move here is relative to the head position left by DoLengthOffset. Keywords are
        /// matched exactly, and an unmatched keyword only acts on hangers.
        /// </summary>
        private void DoWidthOffset()
        {
            if(TagSpec.WidthLocation == "TOP/ABOVE")
            {
                // When the tag fits inside the part, it is pushed toward the part's upper edge but
                // stays within it. For example, with part width 1.0, tag height 0.25 and offset
                // 0.1, the move is 0.5 − 0.125 − 0.1 = 0.275 above.
                if (TagFitsLength() && TagFitsWidth())
                {
                    XYZ moveVec = GetAboveVector() * ((PartBoxWidth / 2.0) - (TagBoxHeight / 2.0) -  (TagSpec.WidthOffset));
                    ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, moveVec);
                    return;
                }

                // When the tag does not fit, it is pushed fully outside the part. With the same
                // numbers, the move is 0.125 + 0.5 + 0.1 = 0.725 above.
                XYZ mVec = GetAboveVector() * ((TagBoxHeight / 2.0) + (PartBoxWidth / 2.0) + (TagSpec.WidthOffset));
                ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
            }
            else if (TagSpec.WidthLocation == "BOTTOM/BELOW")
            {
                // This mirrors TOP/ABOVE, using the below vector.
                if (TagFitsLength() && TagFitsWidth())
                {
                    XYZ moveVec = GetBelowVector() * ((PartBoxWidth / 2.0) - (TagBoxHeight / 2.0) - (TagSpec.WidthOffset));
                    ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, moveVec);
                    return;
                }

                XYZ mVec = GetBelowVector() * ((TagBoxHeight / 2.0) + (PartBoxWidth / 2.0) + (TagSpec.WidthOffset));
                ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
            }
            else if (TagSpec.WidthLocation == "ABOVE")
            {
                // Always placed outside the part, whether or not the tag fits.
                XYZ mVec = GetAboveVector() * ((TagBoxHeight / 2.0) + (PartBoxWidth / 2.0) + (TagSpec.WidthOffset));
                ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
            }
            else if (TagSpec.WidthLocation == "BELOW")
            {
                XYZ mVec = GetBelowVector() * ((TagBoxHeight / 2.0) + (PartBoxWidth / 2.0) + (TagSpec.WidthOffset));
                ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
            }
            else if (TagSpec.WidthLocation == "CENTER/ABOVE")
            {
                // When the tag fits, it stays on the centerline; otherwise it moves outside, above
                // the part.
                if(TagFitsLength() && TagFitsWidth())
                {

                }
                else
                {
                    XYZ mVec = GetAboveVector() * ((TagBoxHeight / 2.0) + (PartBoxWidth / 2.0) + (TagSpec.WidthOffset));
                    ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
                }
            }
            else if (TagSpec.WidthLocation == "CENTER/BELOW")
            {
                if(TagFitsLength() && TagFitsWidth())
                {

                }
                else
                {
                    XYZ mVec = GetBelowVector() * ((TagBoxHeight / 2.0) + (PartBoxWidth / 2.0) + (TagSpec.WidthOffset));
                    ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
                }
            }
            else if(Part.IsAHanger())
            {
                // Hangers try and put tags at the end.  We need it to center it, but still follow the length offset rules.
                if(TagSpec.LengthOffset == 0.0)
                {
                    // don't need to move it at all.
                }
                else
                {
                    // The half-length takes the sign of the offset, so the tag's edge, not its
                    // center, sits at the offset. For example, a tag of length 1.0 with offset
                    // −0.3 gives −0.8, a move of 0.8 along connector 0's BasisZ.
                    double newLengthOffsetAbs = TagBoxLength / 2.0;

                    if (TagSpec.LengthOffset < 0)
                    {
                        newLengthOffsetAbs *= -1.0;
                    }

                    XYZ mVec = EndConnectors[0].CoordinateSystem.BasisZ.Negate() * (newLengthOffsetAbs + TagSpec.LengthOffset);

                    ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, mVec);
                }
            }
        }

        /// <summary>
        /// Returns the tag head point for the first end. If there are no end connectors, or a
        /// hanger has only one end connector, it falls back to the part origin.
        /// </summary>
        public Autodesk.Revit.DB.XYZ GetC1Point()
        {
            if (EndConnectors.Count > 0)
            {
                Autodesk.Revit.DB.Connector c1 = EndConnectors[0];
                
                double lengthOffsetAbs = TagBoxLength / 2.0;

                // Handle if the offset is negative, because our math above is based on positive numbers.
                if (TagSpec.LengthOffset < 0)
                {
                    lengthOffsetAbs *= -1.0;
                }

                if(!Part.IsAHanger())
                {
                    Autodesk.Revit.DB.XYZ moveVec = Autodesk.Revit.DB.XYZ.Zero;
                    // Moves inward from connector 0 so that the tag's near edge sits LengthOffset
                    // from the end. For example, a tag of length 1.0 with offset 0.25 puts the
                    // head 0.75 into the part; offset −0.25 puts it 0.75 beyond the end.
                    moveVec = ConnectorSetExtensions.OppositeDirection(EndConnectors[0]) * (lengthOffsetAbs + TagSpec.LengthOffset);
                    Autodesk.Revit.DB.Transform t = Autodesk.Revit.DB.Transform.CreateTranslation(moveVec);
                    return t.OfPoint(c1.Origin);
                }
                else if (EndConnectors.Count > 1)
                {
                    Autodesk.Revit.DB.Connector c2 = EndConnectors[1];

                    // For hangers the point is built from connector 1's origin. With a zero width
                    // offset, the point is that origin unchanged.
                    if(TagSpec.WidthOffset != 0) 
                    {
                        double c1Offset = 0.0;

                        // Half of connector 0's width is added only when the hanger has exactly
                        // two end connectors.
                        if (EndConnectors.Count == 2)
                        {
                            c1Offset = c1.Width() / 2.0;
                        }

                        double heightOffsetAbs = TagBoxHeight / 2.0;

                        // Handle if the offset is negative, because our math above is based on positive numbers.
                        if (TagSpec.WidthOffset < 0)
                        {
                            // All three terms share the sign of WidthOffset, so a negative offset
                            // moves the same distance the other way along connector 0's BasisX.
                            c1Offset *= -1.0;
                            heightOffsetAbs *= -1.0;
                        }

                        XYZ moveVec = c1.CoordinateSystem.BasisX * ((heightOffsetAbs) + TagSpec.WidthOffset + c1Offset);
                        Transform t = Transform.CreateTranslation(moveVec);
                        return t.OfPoint(c2.Origin);
                    }

                    return c2.Origin;
                }
            }

            return Part.Origin;
        }

        /// <summary>
        /// Returns the tag head point for the second end. Anything with fewer than two end
        /// connectors gets the part origin.
        /// </summary>
        public Autodesk.Revit.DB.XYZ GetC2Point()
        {
            if (EndConnectors.Count > 1)
            {
                double lengthOffsetAbs = TagBoxLength / 2.0;

                // Handle if the offset is negative, because our math above is based on positive numbers.
                if (TagSpec.LengthOffset < 0)
                {
                    lengthOffsetAbs *= -1.0;
                }

                if (Part.IsTap())
                {
                    XYZ origin1 = EndConnectors[0].Origin;
                    XYZ origin2 = EndConnectors[1].Origin;

                    // For taps, connector 1's origin is replaced by a point reached by going one
                    // part length inward from connector 0. The length used is the length dimension
                    // if it exists, otherwise the centerline length.
                    double length = Part.GetLengthDimValueOrCenterLineLength();

                    Transform newTrans = Transform.CreateTranslation(EndConnectors[0].OppositeDirection() * length);

                    origin2 = newTrans.OfPoint(origin1);

                    // The point is then moved along connector 1's inward direction, using the same
                    // half-length-plus-offset rule as C1.
                    XYZ moveVec = EndConnectors[1].OppositeDirection() * (lengthOffsetAbs + TagSpec.LengthOffset);

                    Transform t = Transform.CreateTranslation(moveVec);
                    return t.OfPoint(origin2);
                }
                else if(!Part.IsAHanger())
                {
                    Autodesk.Revit.DB.Connector c2 = EndConnectors[1];

                    // This mirrors GetC1Point from connector 1, moving inward by half the tag
                    // length plus the offset, both with the offset's sign.
                    XYZ moveVec = ConnectorSetExtensions.OppositeDirection(EndConnectors[1]) * (lengthOffsetAbs + TagSpec.LengthOffset);
                    Transform t = Transform.CreateTranslation(moveVec);
                    return t.OfPoint(c2.Origin);
                }
                else if (EndConnectors.Count > 2)
                {
                    Autodesk.Revit.DB.Connector c3 = EndConnectors[2];

                    if (TagSpec.WidthOffset != 0)
                    {
                        // For some reason, c2 doesn't need an offset, but c3 needs it.
                        double heightOffsetAbs = TagBoxHeight / 2.0;

                        // Handle if the offset is negative, because our math above is based on positive numbers.
                        if (TagSpec.WidthOffset < 0)
                        {
                            heightOffsetAbs *= -1.0;
                        }

                        // For hangers with three or more end connectors, the point starts at
                        // connector 2's origin and moves along connector 0's negative BasisX. No
                        // connector half-width is added here.
                        XYZ moveVec = EndConnectors[0].CoordinateSystem.BasisX.Negate() * (heightOffsetAbs + TagSpec.WidthOffset);

                        Transform t = Transform.CreateTranslation(moveVec);
                        return t.OfPoint(c3.Origin);
                    }

                    return c3.Origin;
                }
                else if(EndConnectors.Count > 1)
                {
                    // A hanger with exactly two end connectors uses the C1 result, which is
                    // already built from connector 1.
                    return GetC1Point();
                }
            }

            return Part.Origin;
        }

        public void MoveTo(Autodesk.Revit.DB.XYZ LocationPoint)
        {
            // MoveElement takes a translation, so the head lands on the point by moving the
            // difference between the point and the current head position.
            XYZ neededMovement = LocationPoint - Tag.TagHeadPosition;

            ElementTransformUtils.MoveElement(VMREVIT.Document, Tag.Id, neededMovement);
        }
    }

    /// <summary>
    /// Holds parallel straights that are tagged together. The constructor needs at least two
    /// straights, and it removes the first entry from the list it is given.
    /// </summary>
    public class Rack
    {
        public class RackStraight
        {
            public FabricationPart Straight;
            /// <summary>
            /// Position of the straight along one shared line through the first straight's origin
            /// in the width direction. It is used to order the straights across the rack and to
            /// measure the distance to the picked point.
            /// </summary>
            public XYZ ProjectedOrigin;
            /// <summary>
            /// Stays null when no tag was created; PlaceTags then drops that entry.
            /// </summary>
            public FabTagPositioner FTP;
            public RackStraight(FabricationPart NewStraight, XYZ NewProjectedOrigin)
            {
                Straight = NewStraight;
                ProjectedOrigin = NewProjectedOrigin;
            }
        }

        public WELVANORDatabase DB;
        public List<RackStraight> RackStraights;
        public XYZ WidthVector;
        public Plane Plane;

        /// <summary>
        /// Created only by MoveTags and never cleared, so it carries over into any later call on
        /// the same Rack.
        /// </summary>
        public FabTagPositioner ElevationFTP;

        public Rack(List<Autodesk.Revit.DB.FabricationPart> NewStraights, WELVANORDatabase NewDB)
        {
            DB = NewDB;
            // SetPlane must run first, because GetRackStraights reads the WidthVector it sets.
            SetPlane(NewStraights);
            RackStraights = GetRackStraights(NewStraights, WidthVector);
        }

        private void SetPlane(List<Autodesk.Revit.DB.FabricationPart> Straights)
        {
            Autodesk.Revit.DB.FabricationPart straight1 = Straights[0];
            Autodesk.Revit.DB.FabricationPart straight2 = Straights[1];

            Autodesk.Revit.DB.Connector straight1Con = straight1.PrimaryConnector();
            Autodesk.Revit.DB.Connector straight2ConA = straight2.PrimaryConnector();
            Autodesk.Revit.DB.Connector straight2ConB = straight2.SecondaryConnector();

            XYZ straightOrigin = straight1Con.Origin;

            // Projects straight 1's end onto straight 2's axis, which gives the direction across
            // the rack from straight 1.
            XYZ closestPoint = RevitMethods.ProjectPointToLine(straightOrigin, straight2ConA.Origin, straight2ConB.Origin);

            XYZ vectorToClosestPoint = RevitMethods.VectorTo(straightOrigin, closestPoint).Normalize();

            double angle = vectorToClosestPoint.AngleOnPlaneTo(straight1Con.CoordinateSystem.BasisX, straight1Con.CoordinateSystem.BasisZ);
            double angle2 = vectorToClosestPoint.AngleOnPlaneTo(straight1Con.CoordinateSystem.BasisY, straight1Con.CoordinateSystem.BasisZ);

            // AngleOnPlaneTo returns values in [0, 2pi), so a near-zero angle can come back as
            // about 2pi. These checks fold it back to 0; the |cos| comparison below gives the
            // same result either way.
            if (Math.Abs(angle - (2.0 * Math.PI)) < 0.01)
            {
                angle = 0.0;
            }

            if (Math.Abs(angle2 - (2.0 * Math.PI)) < 0.01)
            {
                angle2 = 0.0;
            }

            XYZ widthVec = straight1Con.CoordinateSystem.BasisX;
            XYZ normalVec = straight1Con.CoordinateSystem.BasisY;

            // An axis is a line, so a direction at pi from it lies along it too: the axis with the
            // smaller angle either way becomes the width vector.
            if (Math.Abs(Math.Cos(angle)) < Math.Abs(Math.Cos(angle2)))
            {
                widthVec = straight1Con.CoordinateSystem.BasisY;
                normalVec = straight1Con.CoordinateSystem.BasisX;
            }

            WidthVector = widthVec;
            Plane = Plane.CreateByNormalAndOrigin(normalVec, straightOrigin);
        }

        public List<RackStraight> GetRackStraights(List<Autodesk.Revit.DB.FabricationPart> Straights, XYZ WidthVector)
        {
            List<RackStraight> newRackStraights = new List<RackStraight>();

            Autodesk.Revit.DB.FabricationPart furthestBackStraight = Straights.First();

            newRackStraights.Add(new RackStraight(furthestBackStraight, furthestBackStraight.Origin));

            // This removes the entry from the caller's list as well as from the local loop.
            Straights.Remove(furthestBackStraight);

            foreach (Autodesk.Revit.DB.FabricationPart Straight in Straights)
            {
                // Find actual projected origins using width vector
                XYZ actualOrigin = RevitMethods.ProjectPointToLine(furthestBackStraight.Origin, Straight.PrimaryConnector().Origin, Straight.SecondaryConnector().Origin);
                Transform movePointInWidthVector = Transform.CreateTranslation(WidthVector);
                // First finds the point on this straight nearest the first straight's origin, then
                // projects that point onto the width line through the first origin. This places
                // every straight on one common line.
                actualOrigin = RevitMethods.ProjectPointToLine(actualOrigin, furthestBackStraight.Origin, movePointInWidthVector.OfPoint(furthestBackStraight.Origin));

                newRackStraights.Add(new RackStraight(Straight, actualOrigin));
            }

            RackStraight OutsideStraight = null;
            double maxLength = 0.0;

            // Picks an end of the widest pair. Only a strictly larger distance replaces the
            // current choice, so the first straight of the first such pair wins. For example,
            // positions 0, 2 and 1 give the straight at 0.
            foreach (RackStraight RackStraight in newRackStraights)
            {
                var restOfStraights = newRackStraights.Where(x => x.Straight != RackStraight.Straight).ToList();
                foreach (RackStraight RackStraight2 in restOfStraights)
                {
                    double len = RackStraight.ProjectedOrigin.DistanceTo(RackStraight2.ProjectedOrigin);

                    if (len > maxLength)
                    {
                        maxLength = len;
                        OutsideStraight = RackStraight;
                    }
                }
            }

            // Sorting by distance from that outer straight orders the rack from one edge to the
            // other, here 0, 1, 2.
            newRackStraights = newRackStraights.OrderBy(x => OutsideStraight.ProjectedOrigin.DistanceTo(x.ProjectedOrigin)).ToList();

            return newRackStraights;
        }

        /// <summary>
        /// Creates one size tag per straight and keeps only the straights that were tagged. It then
        /// orders them so the last one is nearest the picked point, gathers all the tags on that
        /// straight's axis, and stacks them away from the rack.
        /// </summary>
        public void PlaceTags(XYZ Point)
        {
            foreach (RackStraight RackStraight in RackStraights)
            {
                WELVANORTagSpec spec = DB.GetTagSpec(RackStraight.Straight, "SIZE");

                if (spec != null)
                {
                    Autodesk.Revit.DB.ElementId id = ContentManager.GetFabTagIdForPart(RackStraight.Straight, spec, false);

                    if (id != null)
                    {
                        Autodesk.Revit.DB.IndependentTag newTag = Autodesk.Revit.DB.IndependentTag.Create(VMREVIT.Document, id, VMREVIT.Document.ActiveView.Id, new Reference(RackStraight.Straight), false, TagOrientation.Horizontal, TagMethods.CenterPoint(RackStraight.Straight));

                        if (newTag != null)
                        {
                            RackStraight.FTP = new FabTagPositioner(RackStraight.Straight, newTag, spec, VMREVIT.Document.ActiveView);
                            // Only the angle is set here; no length or width offsets are applied,
                            // because MoveTags and OffsetTags do the placing.
                            RackStraight.FTP.SetTagAngle();
                        }
                    }
                }
            }


            RackStraights.RemoveAll(x => x.FTP == null);
            if (RackStraights.Count == 0)
            {
                return;
            }

            // Reverses the list when the first straight is nearer the point, so that Last() is
            // always the straight on the picked side.
            if (RackStraights.First().ProjectedOrigin.DistanceTo(Point) < RackStraights.Last().ProjectedOrigin.DistanceTo(Point))
            {
                RackStraights.Reverse();
            }

            // The gathering point is the picked point projected onto the nearest straight's axis.
            var movePoint = RevitMethods.ProjectPointToLine(Point, RackStraights.Last().Straight.PrimaryConnector().Origin, RackStraights.Last().Straight.SecondaryConnector().Origin);
            MoveTags(movePoint);
            OffsetTags();
        }

        public void MoveTags(XYZ PlacementPoint)
        {
            bool shiftHeld = Keyboard.IsKeyDown(Key.LeftShift) | Keyboard.IsKeyDown(Key.RightShift);
            // True only when the view direction is close to +Z.
            bool elevation = VMREVIT.Document.ActiveView.ViewDirection.IsAlmostEqualTo(XYZ.BasisZ);

            // An elevation tag is created only in such views, when Shift is not held, and only for
            // the straight nearest the picked point.
            if (!shiftHeld & elevation)
            {
                RackStraight RackStraight = RackStraights.Last();

                WELVANORTagSpec spec = DB.GetTagSpec(RackStraight.Straight, "ELEVATION");

                if (spec != null)
                {
                    Autodesk.Revit.DB.ElementId id = ContentManager.GetFabTagIdForPart(RackStraight.Straight, spec, false);

                    if (id != null)
                    {
                        Autodesk.Revit.DB.IndependentTag newTag = Autodesk.Revit.DB.IndependentTag.Create(VMREVIT.Document, id, VMREVIT.Document.ActiveView.Id, new Reference(RackStraight.Straight), false, TagOrientation.Horizontal, TagMethods.CenterPoint(RackStraight.Straight));

                        if (newTag != null)
                        {
                            ElevationFTP = new FabTagPositioner(RackStraight.Straight, newTag, spec, VMREVIT.Document.ActiveView);
                            ElevationFTP.SetTagAngle();
                        }
                    }
                }
            }

            // PlaceTags keeps only straights that received a tag, so each FTP here is set.
            foreach (RackStraight RackStrt in RackStraights)
            {
                // Every tag head is moved onto the same point; OffsetTags then spreads them out.
                XYZ vectorToMove = PlacementPoint - RackStrt.FTP.Tag.TagHeadPosition;

                ElementTransformUtils.MoveElement(VMREVIT.Document, RackStrt.FTP.Tag.Id, vectorToMove);
            }

            if (ElevationFTP != null)
            {
                XYZ mover = PlacementPoint - ElevationFTP.Tag.TagHeadPosition;
                ElementTransformUtils.MoveElement(VMREVIT.Document, ElevationFTP.Tag.Id, mover);
            }
        }

        public void OffsetTags()
        {
            // The direction points across the rack from the far straight toward the picked side.
            XYZ vectorToStraight = RevitMethods.VectorTo(RackStraights.First().ProjectedOrigin, RackStraights.Last().ProjectedOrigin).Normalize();

            // The stack starts just past the nearest straight's half width, plus the width offset
            // taken from the first straight's spec.
            double offset = RackStraights.Last().FTP.PartBoxWidth / 2.0 + RackStraights.First().FTP.TagSpec.WidthOffset;

            foreach (RackStraight RackStraight in RackStraights)
            {
                // Each tag moves from the common point by the running offset plus half its own
                // height. The offset then becomes that distance plus the other half height, which
                // is the tag's far edge. For example, with start 0.6 and heights of 0.2, the moves
                // are 0.7 and 0.9.
                XYZ movingVec = vectorToStraight * (offset + (RackStraight.FTP.TagBoxHeight) / 2.0);
                ElementTransformUtils.MoveElement(VMREVIT.Document, RackStraight.FTP.Tag.Id, movingVec);
                offset = (movingVec).GetLength() + (RackStraight.FTP.TagBoxHeight) / 2.0;
            }

            if (ElevationFTP != null)
            {
                Autodesk.Revit.DB.View view = VMREVIT.Document.ActiveView;

                // Checks whether the stack direction points into the lower half of the view, using
                // the same 90° to 270° test as GetAboveVector.
                double angleUpDir = view.UpDirection.AngleOnPlaneTo(vectorToStraight, view.ViewDirection);
                double angleDegrees = RevitMethods.RadiansToDegrees(angleUpDir);

                if (angleDegrees > 90.001 && angleDegrees < 270.001)
                {
                    // When the stack runs downward, the elevation tag goes after the last size
                    // tag.
                    XYZ movingVec = vectorToStraight * (offset + (ElevationFTP.TagBoxHeight / 2.0));
                    ElementTransformUtils.MoveElement(VMREVIT.Document, ElevationFTP.Tag.Id, movingVec);
                }
                else
                {
                    // Otherwise the elevation tag takes the first slot next to the rack, and every
                    // size tag shifts out by its height. In both cases the elevation tag ends up
                    // at the lower end of the stack in the view.
                    offset = RackStraights.Last().FTP.PartBoxWidth / 2.0 + RackStraights.First().FTP.TagSpec.WidthOffset;
                    XYZ movingVec = vectorToStraight * (offset + (ElevationFTP.TagBoxHeight / 2.0));
                    ElementTransformUtils.MoveElement(VMREVIT.Document, ElevationFTP.Tag.Id, movingVec);

                    foreach (RackStraight RackStraight in RackStraights)
                    {
                        ElementTransformUtils.MoveElement(VMREVIT.Document, RackStraight.FTP.Tag.Id, vectorToStraight * (ElevationFTP.TagBoxHeight));
                    }
                }
            }
        }
    }
}

/*
 * Places fabrication opening parts against a host part, fills sleeve family parameters, and finds
 * where a straight MEP segment passes through walls, floors, roofs, ceilings and structural
 * elements. GetIntersections casts rays from both ends of the segment along its axis, reduces the
 * face hits to one entry and exit pair per element, pairs them into IntersectionData and merges
 * pairs whose sleeves would overlap. AddOpening creates a part from a service button, then sizes,
 * aligns and offsets it, regenerating VMREVIT.Document between steps so each step reads current
 * connector geometry. Methods that change the document need the caller to hold an open
 * transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVANOR.Properties;

namespace WELVANOR
{
    public class SleeveMethods
    {
        /// <summary>
        /// Returns the placed opening, or null when the host's service has no button for Spec.Type
        /// or creation returns null. Sizing comes first, then alignment to the host's primary
        /// connector and the move onto CenterOpening, then the spec offsets, which are measured
        /// along the opening's own connector axes and so need its final orientation.
        /// </summary>
        public static FabricationPart AddOpening(FabricationPart Part, WELVANOROpeningSpec Spec, XYZ CenterOpening, double Width, double Height, double Length)
        {
            FabricationServiceButton ServiceButton = WELVANORButton.GetFabButton(Part.ServiceId, Spec.Type);
            if(ServiceButton != null)
            {
                FabricationPart OpeningPart = FabricationPart.Create(VMREVIT.Document, ServiceButton, Width, Height, Part.LevelId);
                if(OpeningPart != null)
                {
                    // Regenerates so the new part's dimensions and connectors can be read and
                    // edited by the steps below.
                    VMREVIT.Document.Regenerate();
                    SetOpeningSize(OpeningPart, Width, Height, Length);
                    TransformOpening(OpeningPart, Part, CenterOpening);
                    OffsetOpening(OpeningPart, CenterOpening, Spec);

                    if(Spec.Data != "")
                    {
                        // The null-conditional call skips writing when the part has no such
                        // parameter.
                        Parameter ElementParameter = VMParameters.VmData().GetParameterForElement(OpeningPart);
                        ElementParameter?.Set(Spec.Data);
                    }
                    
                    return OpeningPart;
                }
            }
            return null;
        }
        /// <summary>
        /// Writes the requested size into the part's editable dimensions; a dimension the part
        /// lacks or marks as not modifiable is skipped without error.
        /// </summary>
        private static void SetOpeningSize(FabricationPart OpeningPart, double Width, double Height, double Length)
        {
            IList<FabricationDimensionDefinition> OpDimensions = OpeningPart.GetDimensions();
            OpDimensions = OpDimensions.Where(x => x.IsModifiable).ToList();
            ConnectorProfileType Profile = OpeningPart.PrimaryShape();

            // Rectangular and oval profiles take Width as the Width dimension and Height as the
            // Depth dimension.
            if(Profile == ConnectorProfileType.Rectangular || Profile == ConnectorProfileType.Oval)
            {
                FabricationDimensionDefinition WidthDimension = OpDimensions.FirstOrDefault(x => x.Type == FabricationDimensionType.Width);
                if (WidthDimension != null)
                {
                    OpeningPart.SetDimensionValue(WidthDimension, Width);
                }

                FabricationDimensionDefinition HeightDimension = OpDimensions.FirstOrDefault(x => x.Type == FabricationDimensionType.Depth);
                if (HeightDimension != null)
                {
                    OpeningPart.SetDimensionValue(HeightDimension, Height);
                }
            }
            else if(Profile == ConnectorProfileType.Round)
            {
                FabricationDimensionDefinition DiamterDimension = OpDimensions.FirstOrDefault(x => x.Type == FabricationDimensionType.Diameter);
                // A round profile has one size, so it takes the larger of the two; for example 10
                // by 6 gives a diameter of 10, which covers the whole requested opening.
                double Max = Math.Max(Width, Height);
                if (DiamterDimension != null)
                {
                    OpeningPart.SetDimensionValue(DiamterDimension, Max);
                }
            }

            // Length goes into the Offset dimension whatever the profile.
            FabricationDimensionDefinition LengthDimension = OpDimensions.FirstOrDefault(x => x.Type == FabricationDimensionType.Offset);
            if (LengthDimension != null)
            {
                OpeningPart.SetDimensionValue(LengthDimension, Length);
            }

            VMREVIT.Document.Regenerate();
        }
        /// <summary>
        /// Turns the opening so its primary connector's Z and then X axis match those of the host
        /// part's primary connector, then moves it so its midpoint reaches CenterOpening. Each
        /// rotation pivots about a line through the opening's origin along the cross product of the
        /// two axes, by the angle between them (0 to pi), which swings the opening's axis onto the
        /// host's.
        /// </summary>
        private static void TransformOpening(FabricationPart OpeningPart, FabricationPart Part, XYZ CenterOpening)
        {
            Connector SourceConn = Part.PrimaryConnector();
            Connector TargetConn = OpeningPart.PrimaryConnector();

            XYZ SourceZ = SourceConn.CoordinateSystem.BasisZ.Normalize();
            XYZ TargetZ = TargetConn.CoordinateSystem.BasisZ.Normalize();

            XYZ SourceX = SourceConn.CoordinateSystem.BasisX.Normalize();
            XYZ CrossZ = (TargetZ.CrossProduct(SourceZ)).Normalize();
            // Parallel or opposite Z axes give a zero cross product; the host's X axis then serves
            // as the pivot, which for opposite axes turns the opening half a turn.
            if (CrossZ.IsZeroLength())
            {
                CrossZ = SourceX;
            }

            double ZAngle = SourceZ.AngleTo(TargetZ);
            if (ZAngle != 0.0)
            {
                Line RotationLine = Line.CreateUnbound(OpeningPart.Origin, CrossZ);
                ElementTransformUtils.RotateElement(VMREVIT.Document, OpeningPart.Id, RotationLine, ZAngle);
                VMREVIT.Document.Regenerate();
            }

            XYZ TargetX = TargetConn.CoordinateSystem.BasisX.Normalize();
            // The second turn lines up the X axes the same way, falling back to the host's Z axis
            // as pivot when they are parallel or opposite.
            XYZ CrossX = (TargetX.CrossProduct(SourceX)).Normalize();
            if (CrossX.IsZeroLength())
            {
                CrossX = SourceZ;
            }

            double XAngle = SourceX.AngleTo(TargetX);
            if (XAngle != 0.0)
            {
                Line RotationLine = Line.CreateUnbound(OpeningPart.Origin, CrossX);
                ElementTransformUtils.RotateElement(VMREVIT.Document, OpeningPart.Id, RotationLine, XAngle);
                VMREVIT.Document.Regenerate();
            }

            // Translation comes after both rotations, since they pivot about the opening's origin
            // and would otherwise move it off the centre again.
            XYZ OpeningMid = OpeningPart.GetMidPoint();
            XYZ Vector = RevitMethods.VectorTo(OpeningMid, CenterOpening);
            ElementTransformUtils.MoveElement(VMREVIT.Document, OpeningPart.Id, Vector);            
            VMREVIT.Document.Regenerate();            
        }
        /// <summary>
        /// Shifts the opening by Spec.WidthOffset along its primary connector's X axis and
        /// Spec.HeightOffset along its Y axis, so the offsets follow the opening's orientation
        /// rather than the model axes; a zero offset gives a zero vector and no move.
        /// </summary>
        private static void OffsetOpening(FabricationPart OpeningPart, XYZ CenterOpening, WELVANOROpeningSpec Spec)
        {
            Connector ThisConn = OpeningPart.PrimaryConnector();
            XYZ WidthVector = ThisConn.CoordinateSystem.BasisX * Spec.WidthOffset;
            XYZ HeightVector = ThisConn.CoordinateSystem.BasisY * Spec.HeightOffset;
            if (!WidthVector.IsZeroLength())
            {
                ElementTransformUtils.MoveElement(VMREVIT.Document, OpeningPart.Id, WidthVector);
            }
            if (!HeightVector.IsZeroLength())
            {
                ElementTransformUtils.MoveElement(VMREVIT.Document, OpeningPart.Id, HeightVector);
            }
            VMREVIT.Document.Regenerate();
        }
        /// <summary>
        /// Treats a segment as vertical when the direction of its first connector is within 0.1 of
        /// straight up or straight down; types other than MEPCurve and FabricationPart, and a null
        /// direction, give false.
        /// </summary>
        public static bool IsSegmentVertical(Element Segment)
        {
            XYZ Direction = null;
            if (Segment is MEPCurve)
            {
                MEPCurve PartCurve = Segment as MEPCurve;
                Direction = PartCurve.ConnectorManager.Connectors.GetConnectors()[0].Direction();
            }
            else if (Segment is FabricationPart)
            {
                FabricationPart Part = Segment as FabricationPart;
                Direction = Part.ConnectorManager.Connectors.GetConnectors()[0].Direction();
            }

            if(Direction != null)
            {
                if(Direction.IsAlmostEqualTo(XYZ.BasisZ, 0.1) || Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate(), 0.1))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Collects the origins of the segment's end connectors; any other element type gives an
        /// empty list. GetIntersections reads the first two entries, so it needs at least two.
        /// </summary>
        public static List<XYZ> GetSegmentEndPoints(Element Segment)
        {
            List<XYZ> Points = new List<XYZ>();
            if (Segment is MEPCurve)
            {
                MEPCurve PartCurve = Segment as MEPCurve;
                Points = PartCurve.ConnectorManager.Connectors.GetEndConnectors().Select(x => x.Origin).ToList();
            }
            else if (Segment is FabricationPart)
            {
                FabricationPart Part = Segment as FabricationPart;
                Points = Part.ConnectorManager.Connectors.GetEndConnectors().Select(x => x.Origin).ToList();
            }
            return Points;
        }
        /// <summary>
        /// Copies level, system, type and gauge onto the sleeve instance. Each parameter is written
        /// only when the family has it and it is writable; level and system also need a sleeved
        /// element, and type and gauge need a spec.
        /// </summary>
        public static void SetSleeveData(FamilyInstance Sleeve, Element SleevedElement, WELVANORSleeveSpec Spec)
        {
            VMREVIT.Document.Regenerate();

            //Set Level Parameter.
            if (SleevedElement != null && SleevedElement.LevelId != null)
            {
                Parameter ScheduleLevel = Sleeve.LookupParameter("Schedule Level");
                if (ScheduleLevel != null && !ScheduleLevel.IsReadOnly)
                {
                    ScheduleLevel.Set(SleevedElement.LevelId);
                }
            }

            //Set System Parameter.
            Parameter SystemParameter = Sleeve.LookupParameter("SYSTEM");
            if (SystemParameter != null && SleevedElement != null && !SystemParameter.IsReadOnly)
            {
                string Service = GetSleeveService(SleevedElement);
                SystemParameter.Set(Service);
            }

            //Set Type Parameter.
            Parameter TypeParameter = Sleeve.LookupParameter("TYPE");
            if (TypeParameter != null && !TypeParameter.IsReadOnly && Spec != null)
            {
                TypeParameter.Set(Spec.Type);
            }

            //Set Gauge Parameter.
            Parameter GaugeParameter = Sleeve.LookupParameter("GAUGE");
            if (GaugeParameter != null && !GaugeParameter.IsReadOnly && Spec != null)
            {
                GaugeParameter.Set(Spec.Gauge);
            }
        }
        /// <summary>
        /// Gives the sleeve's SYSTEM value: for an MEPCurve its system abbreviation parameter
        /// upper-cased and trimmed, for a fabrication part its ServiceAbbreviation unchanged, and
        /// an empty string for any other element.
        /// </summary>
        public static string GetSleeveService(Element Element)
        {
            if (Element is MEPCurve)
            {
                MEPCurve PartCurve = Element as MEPCurve;
                return PartCurve.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_ABBREVIATION_PARAM).AsString().ToUpper().Trim();
            }
            else if (Element is FabricationPart)
            {
                FabricationPart Part = Element as FabricationPart;
                return Part.ServiceAbbreviation;
            }
            return "";
        }
        /// <summary>
        /// Reports whether any existing sleeve point matches the new one within 0.001 according to
        /// RevitMethods.PointIsSameAs; an empty list gives false.
        /// </summary>
        public static bool SleeveExists(List<XYZ> ExistingSleevePoints, XYZ NewSleevePoint)
        {
            foreach(XYZ Point in ExistingSleevePoints)
            {
                if(RevitMethods.PointIsSameAs(Point, NewSleevePoint, 0.001))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Finds each building element the segment passes through and returns one IntersectionData
        /// per sleeve, with overlapping sleeves merged. ReferenceIntersector searches in the given
        /// View3D; SleeveAddLength is the extra sleeve length at each end and is used only in the
        /// overlap test.
        /// </summary>
        public static List<IntersectionData> GetIntersections(Element Segment, View3D View, double SleeveAddLength)
        {
            // Initial Setup.
            List<XYZ> SegmentPoints = GetSegmentEndPoints(Segment);
            XYZ Start = SegmentPoints[0];
            XYZ End = SegmentPoints[1];
            double SegmentLength = Start.DistanceTo(End);
            XYZ Direction = (End.Subtract(Start)).Normalize();

            // Setup filters to filter catagories we don't need.
            List<BuiltInCategory> Cats = new List<BuiltInCategory>();
            Cats.Add(BuiltInCategory.OST_Floors);
            Cats.Add(BuiltInCategory.OST_StructuralFoundation);
            Cats.Add(BuiltInCategory.OST_StructuralFraming);
            Cats.Add(BuiltInCategory.OST_Roofs);
            Cats.Add(BuiltInCategory.OST_Ceilings);
            Cats.Add(BuiltInCategory.OST_Walls);
            Cats.Add(BuiltInCategory.OST_StructuralFoundation);
            Cats.Add(BuiltInCategory.OST_StructuralFraming);

            // Limits hits to floors, foundations, framing, roofs, ceilings and walls, so the
            // segment's own geometry and other MEP elements are not reported.
            ElementMulticategoryFilter MlutiCatFilter = new ElementMulticategoryFilter(Cats);

            // Find all the reference intersections with the MEPcurve
            ReferenceIntersector RefIntersector = new ReferenceIntersector(MlutiCatFilter, FindReferenceTarget.Face, View);
            // Hits inside linked models are included; for those the reference's ElementId is the
            // link instance and LinkedElementId is the element inside the link, which is why
            // linked hits are compared by LinkedElementId below.
            RefIntersector.FindReferencesInRevitLinks = true;

            // Find all possible intersections.
            List<ReferenceWithContext> Intersections1 = RefIntersector.Find(Start, Direction).Where(x => x.Proximity <= SegmentLength + 1).ToList();
            List<ReferenceWithContext> Intersections2 = RefIntersector.Find(End, Direction.Negate()).Where(x => x.Proximity <= SegmentLength + 1).ToList();
            List<ReferenceWithContext> Intersections = Intersections1.Concat(Intersections2).ToList();

            // Cleanup the possible intersections.
            Intersections = RemoveDuplicateReferencesWithContext(Intersections); // Remove duplicates.
            Intersections = CleanIntersections(Intersections); // Clean for intersections within the same host.
            Intersections = RemoveDuplicateReferencesWithContext(Intersections); // Remove repeated pairs from cleaning.

            // If the intersections are not even at least 2 per intersection, remove them completly.
            if (Intersections.Count % 2 != 0)
            {
                Intersections.Clear();
            }

            // Find Matches.
            List<ReferenceWithContext> CopyOfIntersections = Intersections.ToList();
            List<IntersectionData> Matches = new List<IntersectionData>();

            // Each hit is removed from the copy before its inner search, so it is paired only with
            // hits later in the list, and the inner loop stops at the first same-element pair
            // lying on the segment. Cleaning leaves at most two hits per element, so each element
            // gives at most one match.
            foreach (ReferenceWithContext Intersection1 in Intersections)
            {
                Reference R1 = Intersection1.GetReference();
                CopyOfIntersections.Remove(Intersection1);

                foreach (ReferenceWithContext Intersection2 in CopyOfIntersections)
                {
                    Reference R2 = Intersection2.GetReference();
                    if (R1.LinkedElementId != ElementId.InvalidElementId)
                    {
                        // Linked Element.
                        if (R1.LinkedElementId == R2.LinkedElementId)
                        {
                            IntersectionData NewMatch = new IntersectionData(R1, R2);
                            if (IsIntersectionOnCenterLine(Start, End, NewMatch))
                            {
                                Matches.Add(NewMatch);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Element.
                        if (R1.ElementId == R2.ElementId)
                        {
                            IntersectionData NewMatch = new IntersectionData(R1, R2);
                            if (IsIntersectionOnCenterLine(Start, End, NewMatch))
                            {
                                Matches.Add(NewMatch);
                                break;
                            }
                        }
                    }
                }   
            }


            // Merge together intersections that overlap.
            List<IntersectionData> FinalIntersections = MergeOverlapingIntersections(Matches, SleeveAddLength);
            return FinalIntersections;
        }
        /// <summary>
        /// Keeps the first hit of each element at each point, in input order; points match by
        /// XYZ.IsAlmostEqualTo with its default tolerance, linked hits are grouped by
        /// LinkedElementId and host-model hits by ElementId.
        /// </summary>
        public static  List<ReferenceWithContext> RemoveDuplicateReferencesWithContext(List<ReferenceWithContext> ReferencesWithContext)
        {
            List<ReferenceWithContext> NoDuplicates = new List<ReferenceWithContext>();
            foreach (ReferenceWithContext RC in ReferencesWithContext)
            {
                Reference R = RC.GetReference();
                if (R.LinkedElementId != ElementId.InvalidElementId)
                {
                    if (!NoDuplicates.Any(x => R.GlobalPoint.IsAlmostEqualTo(x.GetReference().GlobalPoint) && R.LinkedElementId == x.GetReference().LinkedElementId))
                    {
                        NoDuplicates.Add(RC);
                    }
                } 
                else
                {
                    if (!NoDuplicates.Any(x => R.GlobalPoint.IsAlmostEqualTo(x.GetReference().GlobalPoint) && R.ElementId == x.GetReference().ElementId))
                    {
                        NoDuplicates.Add(RC);
                    }
                }
            }
            return NoDuplicates;
        }
        /// <summary>
        /// Keeps the nearest and farthest hit for each element so a thick host with many faces
        /// becomes one entry and exit pair. Elements with a single hit are dropped. Each qualifying
        /// element adds its pair once for every hit it has, so the caller removes duplicates again
        /// afterwards.
        /// </summary>
        public static List<ReferenceWithContext> CleanIntersections(List<ReferenceWithContext> ReferencesWithContext)
        {
            List<ReferenceWithContext> CleanList = new List<ReferenceWithContext>();
            foreach (ReferenceWithContext RC in ReferencesWithContext)
            {
                Reference R = RC.GetReference();
                List<ReferenceWithContext> CleaningList = new List<ReferenceWithContext>();
                if (R.LinkedElementId != ElementId.InvalidElementId)
                {
                    CleaningList = ReferencesWithContext.Where(x => x.GetReference().LinkedElementId == R.LinkedElementId).ToList();
                }
                else
                {
                    CleaningList = ReferencesWithContext.Where(x => x.GetReference().ElementId == R.ElementId).ToList();
                }

                if (CleaningList.Count > 1)
                {
                    // For example, hits on one wall at proximities 2.0, 2.3 and 2.5 add the pair
                    // 2.0 and 2.5 three times, once per hit.
                    CleaningList = CleaningList.OrderBy(x => x.Proximity).ToList();
                    CleanList.Add(CleaningList.First());
                    CleanList.Add(CleaningList.Last());
                }
            }
            
            return CleanList;
        }
        /// <summary>
        /// Checks whether either reference lies on the segment: a point on it has distances to the
        /// two ends that add up to the segment length, while a point off it adds up to more. For a
        /// 10-unit segment, a point 4 from Start and 6 from End sums to 10 and passes the 10.001
        /// limit; the midpoint moved 1 unit sideways sums to about 10.198 and fails.
        /// </summary>
        public static bool IsIntersectionOnCenterLine(XYZ Start, XYZ End, IntersectionData Intersection)
        {
            double OriginalDistance = Start.DistanceTo(End) + 0.001;

            // Check first reference.
            double D1 = Intersection.Reference1.GlobalPoint.DistanceTo(Start);
            double D2 = Intersection.Reference1.GlobalPoint.DistanceTo(End);

            if (D1 + D2 <= OriginalDistance)
            {
                // Reference fits along the length of the center line.
                return true;
            }


            // Check second reference.
            D1 = Intersection.Reference2.GlobalPoint.DistanceTo(Start);
            D2 = Intersection.Reference2.GlobalPoint.DistanceTo(End);

            if (D1 + D2 <= OriginalDistance)
            {
                // Reference fits along the length of the center line.
                return true;
            }

            return false;
        }
        /// <summary>
        /// Tests whether either reference of I2 falls within the sleeve around I1, whose length is
        /// I1's thickness plus SleeveAddLength at each end. A point qualifies when its distances to
        /// I1's two points add up to at most that length plus 0.1, an ellipsoid with I1's points as
        /// foci. With thickness 1 and SleeveAddLength 0.5 the limit is 2.1, so a point 0.5 past
        /// I1's far face on the axis sums to 2.0 and counts as overlapping.
        /// </summary>
        public static bool IntersectionsOverlap(IntersectionData I1, IntersectionData I2, double SleeveAddLength)
        {
            double SleeveLength = I1.Thickness + (SleeveAddLength * 2);
            XYZ X1 = I1.Reference1.GlobalPoint;
            XYZ X2 = I1.Reference2.GlobalPoint;
            double D1 = I2.Reference1.GlobalPoint.DistanceTo(X1);
            double D2 = I2.Reference1.GlobalPoint.DistanceTo(X2);

            if (D1 + D2 <= SleeveLength + 0.1)
            {
                return true;
            }

            D1 = I2.Reference2.GlobalPoint.DistanceTo(X1);
            D2 = I2.Reference2.GlobalPoint.DistanceTo(X2);

            if (D1 + D2 <= SleeveLength + 0.1)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Builds one intersection spanning both by trying the four pairings of one reference from
        /// I1 with one from I2 and keeping the pair farthest apart; ties keep the earlier pairing.
        /// With I1 at 0 and 1 and I2 at 1.5 and 2.5 along the axis, the distances are 1.5, 2.5, 0.5
        /// and 1.5, so the result runs from 0 to 2.5.
        /// </summary>
        public static IntersectionData GetMergedIntersection(IntersectionData I1, IntersectionData I2)
        {
            // Logic here is to deterime which is the further apart so we can reconstruct where the pipe sleeve starts / ends.
            Reference Start = I1.Reference1;
            Reference End = I2.Reference1;
            double Max = I1.Reference1.GlobalPoint.DistanceTo(I2.Reference1.GlobalPoint);

            double D = I1.Reference1.GlobalPoint.DistanceTo(I2.Reference2.GlobalPoint);
            if (D > Max)
            {
                Start = I1.Reference1;
                End = I2.Reference2;
                Max = D;
            }

            D = I1.Reference2.GlobalPoint.DistanceTo(I2.Reference1.GlobalPoint);
            if (D > Max)
            {
                Start = I1.Reference2;
                End = I2.Reference1;
                Max = D;
            }

            D = I1.Reference2.GlobalPoint.DistanceTo(I2.Reference2.GlobalPoint);
            if(D > Max)
            {
                Start = I1.Reference2;
                End = I2.Reference2;
                Max = D;
            }

            return new IntersectionData(Start, End);
        }
        /// <summary>
        /// Compares each intersection with those after it in the input; when two overlap, both are
        /// dropped from the result and their merged span is appended. Merged spans are not compared
        /// again within this call, and an intersection overlapping two others yields two merged
        /// spans.
        /// </summary>
        public static List<IntersectionData> MergeOverlapingIntersections(List<IntersectionData> Intersections, double SleeveAddLength)
        {
            List<IntersectionData> NewIntersection = Intersections.ToList();
            List<IntersectionData> Searching = Intersections.ToList();

            foreach (IntersectionData Intersection in Intersections)
            {
                Searching.Remove(Intersection);
                foreach (IntersectionData Intersecting in Searching)
                {
                    if (IntersectionsOverlap(Intersection, Intersecting, SleeveAddLength))
                    {
                        NewIntersection.Remove(Intersection);
                        NewIntersection.Remove(Intersecting);
                        NewIntersection.Add(GetMergedIntersection(Intersection, Intersecting));
                    }
                }
            }
            return NewIntersection;
        }
        /// <summary>
        /// Returns the active view when it is a 3D view and null otherwise.
        /// </summary>
        public static View3D GetView()
        {
            View3D View = null;
            if(VMREVIT.Document.ActiveView is View3D)
            {
                View = VMREVIT.Document.ActiveView as View3D;
            }
            return View;
        }
    }

    /// <summary>
    /// Holds an entry and exit hit on one element, with Point at their midpoint and Thickness as
    /// the distance between them; for hits at (0,0,0) and (0,0,1), Point is (0,0,0.5) and Thickness
    /// is 1.
    /// </summary>
    public class IntersectionData
    {
        public readonly XYZ Point;
        public readonly Reference Reference1;
        public readonly Reference Reference2;
        public readonly double Thickness;

        public IntersectionData(Reference NewReference1, Reference NewReference2)
        {
            Reference1 = NewReference1;
            Reference2 = NewReference2;

            XYZ First = Reference1.GlobalPoint;
            XYZ Second = Reference2.GlobalPoint;

            double X = (First.X + Second.X) / 2;
            double Y = (First.Y + Second.Y) / 2;
            double Z = (First.Z + Second.Z) / 2;
            Point = new XYZ(X, Y, Z);
            Thickness = Reference1.GlobalPoint.DistanceTo(Reference2.GlobalPoint);
        }
    }
}

/*
 * Extension methods over Revit fabrication parts that reconnect parts, classify fittings by
 * ItemCustomId and connector geometry, read sizes, lengths, areas and weights, manage hanger
 * hosting, and read and write part custom data. Couple reconnects loose end connectors, and
 * GetCoupledConnectors and Recouple work as a pair: the first records which part connectors meet
 * across each coupling, and the second joins those connectors again once they are free. Many
 * methods depend on the order of end connectors, treating index 0 as primary and index 1 as
 * secondary. The methods that edit the model act on VMREVIT.Document, so they must run in a
 * context where that document may be modified.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVANOR;
using static System.Linq.Enumerable;

namespace WELVANOR
{
    /// <summary>
    /// Stateless class; each method reads or edits only the part passed in, its connectors and the
    /// document it uses.
    /// </summary>
    public static class FabricationPartExtensions
    {
        /// <summary>
        /// Joins every valid part's unconnected end connectors to nearby connectors, and re-places
        /// a tap on its host when a tap end has no nearby neighbor.
        /// </summary>
        public static void Couple(this List<FabricationPart> Parts)
        {
            // Sorting by IsTap in descending order puts taps (true) before other parts, so taps
            // get the first chance to connect or be re-placed.
            Parts = Parts
                .Where(x => x.IsValidObject)
                .OrderByDescending(x => IsTap(x))
                .ToList();
            foreach (FabricationPart Part in Parts)
            {
                // Only free end connectors are handled, so connections that already exist are
                // never touched.
                List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors().Where(x => !x.IsConnected).ToList();
                foreach (Connector Connector in Connectors)
                {
                    // A neighbor is searched with 0.05 passed to GetNeighbor; a null result sends
                    // control to the tap branch below.
                    Connector Neighbor = Connector.GetNeighbor(0.05);
                    if (Neighbor != null && Neighbor.Owner is FabricationPart)
                    {
                        FabricationPart FittingPart = Neighbor.Owner as FabricationPart;
                        // Two taps are never joined to each other, so the neighbor is dropped and
                        // the connector is handled like one with no neighbor.
                        if (Part.IsATap() && FittingPart.IsATap())
                        {
                            Neighbor = null;
                        }
                    }
                    if (Neighbor != null)
                    {

                        try
                        {
                            // Two fabrication parts are first joined with ConnectAndCouple, which
                            // can add a coupling; when it returns false a plain ConnectTo is used
                            // instead.
                            if (Neighbor.Owner is FabricationPart)
                            {
                                bool Result = FabricationPart.ConnectAndCouple(VMREVIT.Document, Connector, Neighbor);
                                if (!Result)
                                {
                                    Connector.ConnectTo(Neighbor);
                                }
                            }
                            else
                            {
                                Connector.ConnectTo(Neighbor);
                            }
                        }
                        catch (Exception E)
                        {
                        }

                        // Once a neighbor has been found, with or without success, the tap
                        // re-placement below is skipped for this connector.
                        continue;
                    }

                    // Reached only when no usable neighbor was found; the re-placement is tried
                    // for parts that IsTap accepts.
                    if (Part.IsTap())
                    {
                        FabricationPart TapNeighbor = Connector.GetTapNeighbor(0.05);
                        if (TapNeighbor != null)
                        {
                            try
                            {
                                // The host's first end connector is the reference for the tap's
                                // position and angles on the host.
                                Connector FromConnector = TapNeighbor.ConnectorManager.Connectors.GetEndConnectors()[0];
                                XYZ OriginalPartOrigin = Part.Origin;
                                // Center is the distance from the host's end toward the tap,
                                // measured by RevitMethods.VectorDistance along the direction
                                // opposite the host connector; it uses the part's first free end
                                // connector.
                                double Center = RevitMethods.VectorDistance(FromConnector.Origin, Connectors[0].Origin, FromConnector.OppositeDirection());
                                // Both angles are rounded to 10 decimals before PlaceAsTap, so
                                // values that differ only by floating-point noise are passed as
                                // the same angle.
                                double Rotation = FromConnector.CoordinateSystem.BasisX.AngleOnPlaneTo(Connector.Direction(), Connector.CoordinateSystem.BasisX);
                                double BranchRotation = Connector.CoordinateSystem.BasisX.AngleTo(FromConnector.OppositeDirection());
                                // The tap's existing links are removed so PlaceAsTap can attach it
                                // to the host.
                                Part.DisconnectAllConnectors();
                                FabricationPart.PlaceAsTap(VMREVIT.Document, Connector, FromConnector, Center, Math.Round(Rotation, 10), Math.Round(BranchRotation, 10));
                                // PlaceAsTap can shift the part, so it is moved back by the
                                // difference between its old and new origins. For example, an
                                // origin of (10,0,0) that becomes (10.2,0,0) is moved by
                                // (-0.2,0,0).
                                XYZ OffSet = OriginalPartOrigin - Part.Origin;
                                ElementTransformUtils.MoveElement(VMREVIT.Document, Part.Id, OffSet);
                            }
                            catch (Exception E)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejoins the connector pairs from GetCoupledConnectors, pairing each key with its value;
        /// a pair is skipped when the key or value is no longer valid or either end is already
        /// connected.
        /// </summary>
        public static void Recouple(this Dictionary<Connector, Connector> Parts)
        {
            foreach (KeyValuePair<Connector, Connector> Pair in Parts)
            {
                if (Pair.Key.IsValidObject)
                {
                    Connector PartConnector = Pair.Key;
                    Connector Coupling = Pair.Value;

                    if (Coupling.IsValidObject && !PartConnector.IsConnected && !Coupling.IsConnected)
                    {
                        try
                        {
                            // ConnectAndCouple is used only when both owners are fabrication
                            // parts; any other pair gets a direct ConnectTo.
                            if (PartConnector.Owner is FabricationPart && Coupling.Owner is FabricationPart)
                            {
                                FabricationPart.ConnectAndCouple(VMREVIT.Document, PartConnector, Coupling);
                            }
                            else
                            {
                                PartConnector.ConnectTo(Coupling);
                            }

                        }
                        catch (Exception E)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map of which part connectors face each other across a coupling, so they can be
        /// rejoined through Recouple after the coupling is removed or replaced.
        /// </summary>
        public static Dictionary<Connector, Connector> GetCoupledConnectors(this List<FabricationPart> Parts)
        {
            Dictionary<Connector, Connector> Return = new Dictionary<Connector, Connector>();
            foreach (FabricationPart P in Parts)
            {
                if (P.IsCoupling())
                {
                    List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(P);
                    // Only couplings with exactly two end connectors, each linked to exactly one
                    // other connector, are recorded; any other layout is ignored.
                    if (Connectors.Count == 2)
                    {
                        ConnectorSet C1 = Connectors[0].Connector.AllRefs;
                        ConnectorSet C2 = Connectors[1].Connector.AllRefs;
                        if (C1.Size == 1 && C2.Size == 1)
                        {
                            // Each set holds one item, so each loop runs once. For pipe A, then a
                            // coupling, then pipe B, the result maps A's connector to B's
                            // connector.
                            foreach (Connector ConnectorOne in C1)
                            {
                                foreach (Connector ConnectorTwo in C2)
                                {
                                    // When a connector is already a key, the first pair recorded
                                    // for it is kept and later ones are dropped.
                                    if (!Return.ContainsKey(ConnectorOne))
                                    {
                                        Return.Add(ConnectorOne, ConnectorTwo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return Return;
        }

        /// <summary>
        /// Returns the part-name parameter's display string in upper case, so name checks elsewhere
        /// can compare without regard to case.
        /// </summary>
        public static string GetName(this FabricationPart Part)
        {
            return Part.get_Parameter(BuiltInParameter.FBR_PART_NAME_PARAM).AsValueString().ToUpper();
        }

        /// <summary>
        /// For a hanger, detaches it from its host and turns off rod hosting; a part that is not a
        /// hanger is left as it is.
        /// </summary>
        public static void DisconnectHanger(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return; }
            FabricationHostedInfo Info = Part.GetHostedInfo();
            if (Info != null) { Info.DisconnectFromHost(); }

            FabricationRodInfo rodInfo = Part.GetRodInfo();
            if (rodInfo != null) { rodInfo.CanRodsBeHosted = false; }
        }

        /// <summary>
        /// Only hangers with more than one rod are detached from their host; rod hosting is not
        /// changed here.
        /// </summary>
        public static void DisconnectMultiRodHanger(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return; }
            FabricationRodInfo rodInfo = Part.GetRodInfo();
            if (rodInfo != null && rodInfo.RodCount > 1)
            {
                FabricationHostedInfo Info = Part.GetHostedInfo();
                if (Info != null) { Info.DisconnectFromHost(); }
            }
        }

        /// <summary>
        /// Turns off rod hosting for a hanger without detaching the hanger from its host.
        /// </summary>
        public static void DetatchFromStructure(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return; }
            FabricationRodInfo rodInfo = Part.GetRodInfo();
            if (rodInfo != null) { rodInfo.CanRodsBeHosted = false; }
        }

        public static void UnhostHangerRods(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return; }
            FabricationRodInfo rodInfo = Part.GetRodInfo();
            if (rodInfo != null) { rodInfo.CanRodsBeHosted = false; }
        }

        /// <summary>
        /// A hanger counts as bearing when its hosted info gives a bearer centerline; if reading
        /// that centerline throws, the result is false.
        /// </summary>
        public static bool IsBearingHanger(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return false; }
            FabricationHostedInfo Info = Part.GetHostedInfo();
            if (Info == null) { return false; }
            Line L = null;
            try
            {
                L = Info.GetBearerCenterline();
            }
            catch (Exception E)
            { }
            if (L != null)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Hangers return 0. When the segment-length parameter exists its value is returned as is,
        /// even if 0, because the converted value is never null; GetCenterLineLength is used only
        /// when the parameter is missing.
        /// </summary>
        public static double GetLengthDimValueOrCenterLineLength(this FabricationPart Part)
        {
            if (Part.IsAHanger()) { return 0; }
            Parameter LengthDim = Part.get_Parameter((BuiltInParameter)FabricationBuiltInParameter.FBR_CONFIG_SEGMENT_LENGTH);
            if(LengthDim != null)
            {
                double? Value = LengthDim.AsDouble();
                if (Value != null)
                {
                    return (double)Value;
                }
            }
            return GetCenterLineLength(Part);
        }
        
        /// <summary>
        /// True for a part that is not a hanger and has the segment-length parameter, whatever its
        /// value.
        /// </summary>
        public static bool HasLengthDimension(this FabricationPart Part)
        {
            if (!Part.IsAHanger())
            {
                Parameter LengthDim = Part.get_Parameter((BuiltInParameter)FabricationBuiltInParameter.FBR_CONFIG_SEGMENT_LENGTH);
                if (LengthDim != null)
                {
                    double? Value = LengthDim.AsDouble();
                    if (Value != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works like HasLengthDimension but checks the segment-angle parameter.
        /// </summary>
        public static bool HasAngleDimension(this FabricationPart Part)
        {
            if (!Part.IsAHanger())
            {
                Parameter LengthDim = Part.get_Parameter((BuiltInParameter)FabricationBuiltInParameter.FBR_CONFIG_SEGMENT_ANGLE);
                if (LengthDim != null)
                {
                    double? Value = LengthDim.AsDouble();
                    if (Value != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only straights are checked; any other part returns false whatever its Slope.
        /// </summary>
        public static bool HasSlope(this FabricationPart Part)
        {
            if (Part.IsAStraight())
            {
                if (Part.Slope != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing alias parameter, or an alias that is empty or only whitespace, counts as no
        /// alias.
        /// </summary>
        public static bool HasAlias(this FabricationPart Part)
        {
            Parameter AliasDim = Part.get_Parameter((BuiltInParameter)FabricationBuiltInParameter.FBR_PART_ALIAS_PARAM);
            if (AliasDim != null)
            {
                string Value = AliasDim.AsString();
                if (!String.IsNullOrWhiteSpace(Value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a fixed, linear dimension whose name contains RADIUS in any case.
        /// </summary>
        public static bool HasRadiusDimension(this FabricationPart Part)
        {
            IList<FabricationDimensionDefinition> Dimensions = Part.GetDimensions();
            List<FabricationDimensionDefinition> RadiusDimensions = Dimensions.Where(x => x.Name.ToUpper().Contains("RADIUS") && x.Type == FabricationDimensionType.Fixed && x.UnitType == FabricationDimensionUnitType.Linear).ToList();
            if (RadiusDimensions.Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Index is zero-based over the fixed, linear dimensions whose names contain EXTENSION, in
        /// GetDimensions order. With two such dimensions, Index 1 checks the second one; a negative
        /// or too large Index returns false.
        /// </summary>
        public static bool HasEXT(this FabricationPart Part, int Index)
        {
            IList<FabricationDimensionDefinition> Dimensions = Part.GetDimensions();
            List<FabricationDimensionDefinition> ExtensionDimensions = Dimensions.Where(x => x.Name.ToUpper().Contains("EXTENSION") && x.Type == FabricationDimensionType.Fixed && x.UnitType == FabricationDimensionUnitType.Linear).ToList();
            for (int I = 0; I < ExtensionDimensions.Count(); I++)
            {
                if (I == Index)
                {
                    FabricationDimensionDefinition Dim = ExtensionDimensions[I];
                    double Value = Part.GetDimensionValue(Dim);
                    // An extension dimension that exists but has a value of 0 or less counts as
                    // absent.
                    if (Value > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Hangers and parts with an empty size give "NONE", so callers always get text to group or
        /// show.
        /// </summary>
        public static string GetSizeString(this FabricationPart Part)
        {
            string Return = "NONE";

            if (!String.IsNullOrEmpty(Part.Size) && !Part.IsAHanger())
            {
                Return = Part.Size;
            }
            return Return;
        }

        /// <summary>
        /// Uses Revit's CenterlineLength, and only when that is 0 estimates a length from the end
        /// connectors; a part with fewer than two end connectors then returns 0.
        /// </summary>
        public static double GetCenterLineLength(this FabricationPart Part)
        {
            double Return = Part.CenterlineLength;
            if(Return == 0)
            {
                List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
                if(Connectors.Count > 1)
                {
                    // The first end connector is the start, and the end connector farthest from it
                    // is the end. For ends at (0,0,0), (2,0,0) and (5,0,0), To becomes the one at
                    // (5,0,0).
                    Connector MainConnector = Connectors[0];
                    List<Connector> OtherConnectors = Connectors.Skip(1).ToList();
                    Connector To = MainConnector;
                    foreach(Connector C in OtherConnectors)
                    {
                        double DCurrent = MainConnector.Origin.DistanceTo(To.Origin);
                        double DThis = MainConnector.Origin.DistanceTo(C.Origin);
                        if (DThis > DCurrent)
                        {
                            To = C;
                        }
                    }
                    // The distance is taken by RevitMethods.VectorDistance along the direction
                    // opposite the first connector.
                    Return = RevitMethods.VectorDistance(MainConnector.Origin, To.Origin, MainConnector.OppositeDirection());
                }
            }
                return Return;
        }

        /// <summary>
        /// Walks every connector, curve connectors included, and breaks each of its links.
        /// </summary>
        public static void DisconnectAllConnectors(this FabricationPart Part)
        {
            foreach (Connector C in Part.ConnectorManager.Connectors)
            {
                foreach (Connector Ref in C.AllRefs)
                {
                    C.DisconnectFrom(Ref);
                }
            }
        }

        /// <summary>
        /// Breaks the links on the part's curve connectors, which is where taps sit on a straight,
        /// and returns the fabrication parts that were attached there.
        /// </summary>
        public static List<FabricationPart> DisconnectTaps(this FabricationPart Part)
        {
            List<FabricationPart> Taps = new List<FabricationPart>();
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetConnectors();
            foreach (Connector C in Connectors)
            {
                if (C.ConnectorType == ConnectorType.Curve)
                {
                    foreach (Connector Ref in C.AllRefs)
                    {
                        C.DisconnectFrom(Ref);
                        if (Ref.Owner is FabricationPart)
                        {
                            Taps.Add(Ref.Owner as FabricationPart);
                        }
                    }
                }
            }
            return Taps;
        }

        /// <summary>
        /// For parts that are not risers, the insulation thickness is added to the bottom
        /// elevation; risers return the raw value. Hangers are not excluded here.
        /// </summary>
        public static double GetBottom(this FabricationPart Part)
        {
            if (!Part.IsRiser())
            {
                return Part.BottomOfPartElevation + Part.InsulationThickness;
            }
            else { return Part.BottomOfPartElevation; }
        }

        /// <summary>
        /// Subtracts insulation from the top elevation except for risers and hangers. Unlike
        /// GetBottom, hangers keep the raw top.
        /// </summary>
        public static double GetTop(this FabricationPart Part)
        {
            if (!Part.IsRiser() && !Part.IsAHanger())
            {
                return Part.TopOfPartElevation - Part.InsulationThickness;
            }
            else { return Part.TopOfPartElevation; }
        }

        /// <summary>
        /// Wraps the service that the document's fabrication configuration finds for the part's
        /// ServiceId.
        /// </summary>
        public static WELVANORService GetService(this FabricationPart Part)
        {
            return new WELVANORService(VMREVIT.Document.FabConfig().GetService(Part.ServiceId));
        }
        public static WELVANORServiceType GetServiceType(this FabricationPart Part)
        {
            return new WELVANORServiceType(Part.ServiceType);
        }

        public static WELVANORSpec GetSpec(this FabricationPart Part)
        {
            return new WELVANORSpec(Part.Specification);
        }

        public static WELVANORInsulationSpec GetInsulationSpec(this FabricationPart Part)
        {
            return new WELVANORInsulationSpec(Part.InsulationSpecification);
        }

        public static WELVANORMaterial GetMaterial(this FabricationPart Part)
        {
            return new WELVANORMaterial(Part.Material);
        }

        /// <summary>
        /// Gives the connector definition name of the first end connector, or an empty string when
        /// the part has none.
        /// </summary>
        public static string PrimaryConnectorName(this FabricationPart Part)
        {
            List<WELVANORConnector> EndConnectors = WELVANORConnector.GetEndConnectors(Part);

            if (EndConnectors.Count > 0)
            {
                return EndConnectors[0].ConnectorDefinition.GetName();
            }

            return "";
        }

        /// <summary>
        /// A part is a coupling only when its ItemCustomId is in this fixed set of five values.
        /// </summary>
        public static bool IsCoupling(this FabricationPart Part)
        {
            if (Part.ItemCustomId == 522 || Part.ItemCustomId == 1522 || Part.ItemCustomId == 3522 || Part.ItemCustomId == 1112 || Part.ItemCustomId == 2522)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires exactly two end connectors whose directions are not opposite. A straight, whose
        /// ends face opposite ways, returns false.
        /// </summary>
        public static bool IsAnElbow(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count == 2)
            {
                if (!Connectors[0].Direction().IsAlmostEqualTo(Connectors[1].Direction().Negate()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires ItemCustomId 2522, which IsCoupling also accepts, plus a nonzero dimension
        /// named exactly "Right Collar".
        /// </summary>
        public static bool IsWeldNeck(this FabricationPart Part)
        {
            if (Part.ItemCustomId == 2522)
            {
                FabricationDimensionDefinition Dim = Part.GetDimensions().FirstOrDefault(x => x.Name == "Right Collar");
                if (Dim != null)
                {
                    double Value = Part.GetDimensionValue(Dim);
                    if (Value != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Any part that IsTap accepts is excluded first. 51 is in this list, but IsTap accepts 51,
        /// so that value never counts as an offset.
        /// </summary>
        public static bool IsOffset(this FabricationPart Part)
        {
            if (!Part.IsTap() && (Part.ItemCustomId == 2 || Part.ItemCustomId == 34 || Part.ItemCustomId == 942 || Part.ItemCustomId == 8 || Part.ItemCustomId == 6
                              || Part.ItemCustomId == 955 || Part.ItemCustomId == 30 || Part.ItemCustomId == 9 || Part.ItemCustomId == 944 || Part.ItemCustomId == 51
                              || Part.ItemCustomId == 1200 || Part.ItemCustomId == 71 || Part.ItemCustomId == 163 || Part.ItemCustomId == 104 || Part.ItemCustomId == 123
                              || Part.ItemCustomId == 2051 || Part.ItemCustomId == 2071))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A part is a tap when Revit reports it as one, when its ItemCustomId is 51, or when its
        /// connector set reports any connector joined to a curve.
        /// </summary>
        public static bool IsTap(this FabricationPart Part)
        {
            if(Part.IsATap() || Part.ItemCustomId == 51)
            {
                return true;
            }
            if(Part.ConnectorManager.Connectors.GetConnectorsConnectedToCurve().Any())
            {
               return true;
            }

            return false;
        }

        public static bool IsPtrap(this FabricationPart Part)
        {
            if (Part.ItemCustomId == 916)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any end connector's profile differs from the first; a part with no end
        /// connectors returns false.
        /// </summary>
        public static bool IsShapeChange(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            return Connectors.Any(x => x.Shape != Connectors[0].Shape);
        }

        /// <summary>
        /// More than two end connectors means a branch, such as a tee or cross.
        /// </summary>
        public static bool IsBranchingFitting(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            return Connectors.Count() > 2;
        }

        /// <summary>
        /// Connectors[0] is read without a count check, so the part must have at least one end
        /// connector.
        /// </summary>
        public static bool IsSizeChange(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            // Rectangular and oval profiles compare width and height; round profiles compare
            // radius; any other first shape returns false. All comparisons are exact.
            if (Connectors[0].Shape == ConnectorProfileType.Rectangular || Connectors[0].Shape == ConnectorProfileType.Oval)
            {

                if (Connectors.Any(x => x.Shape != Connectors[0].Shape))
                {
                    return true;
                }
                else
                {
                    // For example, a rectangular part with ends of 1 by 0.5 and 0.75 by 0.5
                    // returns true because the widths differ.
                    return Connectors.Any(x => x.Width != Connectors[0].Width || x.Height != Connectors[0].Height);
                }
            }
            else if (Connectors[0].Shape == ConnectorProfileType.Round)
            {
                if (Connectors.Any(x => x.Shape != Connectors[0].Shape))
                {
                    return true;
                }
                else
                {
                    return Connectors.Any(x => x.Radius != Connectors[0].Radius);
                }
            }

            return false;
        }

        /// <summary>
        /// A transition is a size or shape change with exactly two ends, so a reducing tee is not
        /// counted.
        /// </summary>
        public static bool IsTransition(this FabricationPart Part)
        {
            if (Part.IsSizeChange() || Part.IsShapeChange())
            {
                List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();

                if (Connectors.Count == 2)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsRiser(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            // A hanger's end connectors are replaced by its primary connector, so only that
            // connector decides whether the hanger is a riser.
            if (Part.IsAHanger())
            {
                Connectors = new List<Connector> { Part.PrimaryConnector() };
            }
            return Connectors.Any(x => x.IsRiser());
        }

        /// <summary>
        /// Walks at most Quantity steps in Direction with SystemPart.GetNextPart and stops early at
        /// the first null. Parts that are not fabrication parts still use up a step but are not
        /// returned.
        /// </summary>
        public static List<FabricationPart> GetConnectedParts(this FabricationPart Part, XYZ Direction, int Quantity)
        {
            List<FabricationPart> FittingParts = new List<FabricationPart>();
            SystemPart LastPart = SystemPart.FromElement(Part);
            SystemPart CheckPart = LastPart;
            for (int I = 0; I < Quantity; I++)
            {
                CheckPart = CheckPart.GetNextPart(Direction);
                if (CheckPart == null) { break; }

                if (CheckPart.Element is FabricationPart)
                {
                    FabricationPart FittingPart = CheckPart.Element as FabricationPart;
                    FittingParts.Add(FittingPart);
                }
            }
            return FittingParts;
        }

        /// <summary>
        /// Splits a part with a length-type dimension through OptimizeLengths and returns only the
        /// new element ids; with no such dimension, or when the call throws, it returns an empty
        /// list.
        /// </summary>
        public static List<ElementId> Split(this FabricationPart Part)
        {
            List<ElementId> Return = new List<ElementId>();
            
            FabricationDimensionDefinition LengthDim = Part.GetDimensions().FirstOrDefault(x => x.Type == FabricationDimensionType.Length);
            if (LengthDim != null)
            {
                var set = new SortedSet<ElementId>();
                set.Add(Part.Id);
                try
                {
                    Return = FabricationPart.OptimizeLengths(Part.Document, set)
                        .Where(x => x != Part.Id)
                        .ToList();
                }
                catch (Exception E)
                {

                }
            }

            return Return;
        }

        /// <summary>
        /// Finds the standard straight length by splitting a throw-away copy and rolling back, so
        /// the model is left unchanged. SubTransaction needs an open Transaction on the document.
        /// </summary>
        public static double GetStandardStaightCenterlineLength(this FabricationPart Straight)
        {
            double Return = 0;
            if (!Straight.IsAStraight()) { return Return; }
            SubTransaction T = new SubTransaction(VMREVIT.Document);
            T.Start();
            // The copy is shifted one unit along X; the move only creates a separate element, and
            // the rollback removes it.
            ICollection<ElementId> Ids = ElementTransformUtils.CopyElement(VMREVIT.Document, Straight.Id, XYZ.BasisX);
            FabricationPart Part = VMREVIT.Document.GetElement(Ids.First()) as FabricationPart;
            var LengthDim = Part.GetDimensions().FirstOrDefault(x => x.Type == FabricationDimensionType.Length);
            if(LengthDim != null)
            {
                // The copy's length is set to 200 so that the split makes several full-length
                // pieces to compare.
                Part.SetDimensionValue(LengthDim, 200);
            }

            List<ElementId> FragIds = Part.Split();

            List<FabricationPart> Frags = new List<FabricationPart>();
            foreach (ElementId id in FragIds)
            {
                FabricationPart F = VMREVIT.Document.GetElement(id) as FabricationPart;
                if (F != null && F.IsAStraight())
                {
                    Frags.Add(F);
                }
            }

            foreach (FabricationPart F in Frags)
            {
                int Count = 0;
                foreach (FabricationPart o in Frags)
                {
                    // Lengths are compared at 6 decimals so that floating-point noise does not
                    // split equal pieces into separate groups.
                    if (Math.Round(F.CenterlineLength, 6) == Math.Round(o.CenterlineLength, 6))
                    {
                        Count++;
                    }
                }

                // Count includes the piece itself, so at least three equal pieces are needed.
                // Pieces of 20, 20, 20 and 8 give 20; pieces of 20, 20 and 8 give 0.
                if (Count > 2)
                {
                    Return = F.CenterlineLength;
                    break;
                }
            }

            // Rolling back removes the copy and its pieces whatever the result.
            T.RollBack();

            return Return;
        }

        /// <summary>
        /// Perimeter of the first end connector: 2W+2H for rectangular and oval, 2πr for round, and
        /// 0 for other shapes or when there are no connectors. A 1 by 0.5 end gives 3, and a radius
        /// of 0.5 gives π.
        /// </summary>
        public static double GetPerimeterC1(this FabricationPart Part)
        {
            List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(Part);
            if (Connectors.Count >= 1)
            {
                Connector Connector = Connectors[0].Connector;

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    return Connector.Width + Connector.Width + Connector.Height + Connector.Height;
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    return 2 * Math.PI * Connector.Radius;
                }
            }

            return 0;
        }

        /// <summary>
        /// Same rule as GetPerimeterC1, applied to the second end connector; returns 0 when there
        /// are fewer than two.
        /// </summary>
        public static double GetPerimeterC2(this FabricationPart Part)
        {
            List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(Part);
            if (Connectors.Count >= 2)
            {
                Connector Connector = Connectors[1].Connector;

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    return Connector.Width + Connector.Width + Connector.Height + Connector.Height;
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    return 2 * Math.PI * Connector.Radius;
                }
            }

            return 0;
        }

        /// <summary>
        /// Same rule applied to the third end connector, as on a tee's branch; returns 0 when there
        /// are fewer than three.
        /// </summary>
        public static double GetPerimeterC3(this FabricationPart Part)
        {
            List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(Part);
            if (Connectors.Count >= 3)
            {
                Connector Connector = Connectors[2].Connector;

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    return Connector.Width + Connector.Width + Connector.Height + Connector.Height;
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    return 2 * Math.PI * Connector.Radius;
                }
            }

            return 0;
        }

        /// <summary>
        /// Same rule applied to the fourth end connector; returns 0 when there are fewer than four.
        /// </summary>
        public static double GetPerimeterC4(this FabricationPart Part)
        {
            List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(Part);
            if (Connectors.Count >= 4)
            {
                Connector Connector = Connectors[3].Connector;

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    return Connector.Width + Connector.Width + Connector.Height + Connector.Height;
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    return 2 * Math.PI * Connector.Radius;
                }
            }

            return 0;
        }

        /// <summary>
        /// Profile of the first end connector, or Invalid when the part has none.
        /// </summary>
        public static ConnectorProfileType PrimaryShape(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 0)
            {
                Connector Connector = Connectors[0];
                return Connector.Shape;
            }
            return ConnectorProfileType.Invalid;
        }

        /// <summary>
        /// For straights, the part's Width and Depth dimensions, or its Diameter dimension, come
        /// before connector sizes. A 1.5 by 1 duct gives 2.5, and a round end with radius 0.25
        /// gives 0.5.
        /// </summary>
        public static double DiameterOrHalfPerimeter(this FabricationPart Part)
        {
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 0)
            {
                Connector Connector = Connectors[0];

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    if (Part.IsAStraight())
                    {
                        IList<FabricationDimensionDefinition> Dims = Part.GetDimensions();
                        FabricationDimensionDefinition Dim1 = Dims.FirstOrDefault(x => x.Type == FabricationDimensionType.Width);
                        FabricationDimensionDefinition Dim2 = Dims.FirstOrDefault(x => x.Type == FabricationDimensionType.Depth);

                        if (Dim1 != null && Dim2 != null)
                        {
                            double D1 = Part.GetDimensionValue(Dim1);
                            double D2 = Part.GetDimensionValue(Dim2);
                            return D1 + D2;
                        }
                    }

                    return Connector.Width + Connector.Height;
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    if (Part.IsAStraight())
                    {
                        IList<FabricationDimensionDefinition> Dims = Part.GetDimensions();
                        FabricationDimensionDefinition Dim3 = Dims.FirstOrDefault(x => x.Type == FabricationDimensionType.Diameter);

                        if (Dim3 != null)
                        {
                            double D3 = Part.GetDimensionValue(Dim3);
                            return D3;
                        }
                    }

                    return Connector.Radius * 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// Width of the first end connector rounded to 6 decimals; round ends give the diameter, so
        /// PrimaryWidth and PrimaryHeight are equal for them.
        /// </summary>
        public static double PrimaryWidth(this FabricationPart Part)
        {
            double Return = 0;
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 0)
            {
                Connector Connector = Connectors[0];

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    Return = Math.Round(Connector.Width, 6);
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    Return = Math.Round(Connector.Radius * 2, 6);
                }
            }
            return Return;
        }

        /// <summary>
        /// Height of the first end connector rounded to 6 decimals; round ends give the diameter.
        /// </summary>
        public static double PrimaryHeight(this FabricationPart Part)
        {
            double Return = 0;
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 0)
            {
                Connector Connector = Connectors[0];

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    Return = Math.Round(Connector.Height, 6);
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    Return = Math.Round(Connector.Radius * 2, 6);
                }
            }
            return Return;
        }

        /// <summary>
        /// Same as PrimaryWidth for the second end connector; returns 0 when there is only one.
        /// </summary>
        public static double SecondaryWidth(this FabricationPart Part)
        {
            double Return = 0;
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 1)
            {
                Connector Connector = Connectors[1];

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    Return = Math.Round(Connector.Width, 6);
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    Return = Math.Round(Connector.Radius * 2, 6);
                }
            }
            return Return;
        }

        /// <summary>
        /// Same as PrimaryHeight for the second end connector; returns 0 when there is only one.
        /// </summary>
        public static double SecondaryHeight(this FabricationPart Part)
        {
            double Return = 0;
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 1)
            {
                Connector Connector = Connectors[1];

                if (Connector.Shape == ConnectorProfileType.Rectangular ||
                    Connector.Shape == ConnectorProfileType.Oval)
                {
                    Return = Math.Round(Connector.Height, 6);
                }
                else if (Connector.Shape == ConnectorProfileType.Round)
                {
                    Return = Math.Round(Connector.Radius * 2, 6);
                }
            }
            return Return;
        }

        /// <summary>
        /// Volume is the area of the largest connector times GetCenterLineLength. An area of 0.785
        /// and a length of 10 give 7.85; hangers, and parts with no largest connector, give 0.
        /// </summary>
        public static double GetVolume(this FabricationPart Part)
        {
            double Return = 0;
            if (!Part.IsAHanger())
            {
                Connector Connector = Part.ConnectorManager.Connectors.GetLargestConnector();
                if (Connector != null)
                {
                    return Connector.GetArea() * Part.GetCenterLineLength();
                }
            }
            return 0;
        }

        /// <summary>
        /// Parts in the fabrication pipework category get a water weight on top of Weight; all
        /// other parts return Weight alone.
        /// </summary>
        public static double WeightOrWetWeight(this FabricationPart Part)
        {
            Category HangerCat = Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_FabricationPipework);
            if (Part.Category.Id == HangerCat.Id)
            {
                double Volume = Part.GetVolume();
                // Each unit of volume adds 62.43 × 0.453592, about 28.32, so a volume of 2 adds
                // about 56.6.
                double WaterWeight = Volume * 62.43 * 0.453592;

                return Part.Weight + WaterWeight;
            }
            return Part.Weight;
        }

        /// <summary>
        /// Hangers always use the fallback, because their SheetMetalArea is never read.
        /// </summary>
        public static double Area(this FabricationPart Part)
        {
            //Use SheetMetalArea if it's value is not 0
            double Return = 0;
            if (!Part.IsAHanger())
            {
                Return = Part.SheetMetalArea;
            }
            //If SheetMetalArea is 0, find surface area
            if (Return == 0)
            {
                Return = Part.GetPerimeterC1() * Part.GetCenterLineLength();
            }
            return Return;
        }

        /// <summary>
        /// Only valid straights are checked; for each curve connector, the owner of its first
        /// linked connector is returned when that owner is a fabrication part.
        /// </summary>
        public static List<FabricationPart> GetTaps(this FabricationPart Part)
        {
            List<FabricationPart> Fittings = new List<FabricationPart>();

            if (Part.IsValidObject && Part.IsAStraight())
            {
                List<Connector> CurveConnectors = Part.ConnectorManager.Connectors.GetCurveConnectors();

                foreach (Connector C in CurveConnectors)
                {
                    Connector CheckConnector = C.AllRefs.GetConnectors().FirstOrDefault();
                    if (CheckConnector != null)
                    {
                        if (CheckConnector.Owner is FabricationPart)
                        {
                            Fittings.Add(CheckConnector.Owner as FabricationPart);
                        }
                    }
                }
            }
            return Fittings;
        }

        /// <summary>
        /// Lists fabrication parts joined to this part and looks through couplings. For pipe A,
        /// then a coupling, then pipe B, calling this on A returns the coupling and B.
        /// </summary>
        public static List<FabricationPart> GetConnectedNeighbors(this FabricationPart Part)
        {
            List<FabricationPart> Fittings = new List<FabricationPart>();
            if (Part.IsValidObject)
            {
                List<Connector> Connectors = Part.ConnectorManager.Connectors.GetConnectors();
                foreach (Connector C in Connectors)
                {
                    // Links back to the part itself are skipped, and only the first other link on
                    // each connector is used.
                    Connector CheckConnector = C.AllRefs.GetConnectors().Where(x => x.Owner.Id != Part.Id).FirstOrDefault();
                    if (CheckConnector != null)
                    {
                        if (CheckConnector.Owner is FabricationPart)
                        {
                            FabricationPart Neighbor = CheckConnector.Owner as FabricationPart;
                            Fittings.Add(Neighbor);
                            // Recursion goes one level only: the call on the coupling has a
                            // coupling as its Part, so it does not follow further couplings.
                            // Excluding this part by Id stops it from listing itself.
                            if (!Part.IsCoupling() && Neighbor.IsCoupling())
                            {
                                List<FabricationPart> MoreFittings = Neighbor.GetConnectedNeighbors().Where(x => x.Id != Part.Id).ToList();
                                Fittings = Fittings.Concat(MoreFittings).ToList();
                            }
                        }
                    }
                }
            }
            return Fittings;
        }

        /// <summary>
        /// Returns this part's own connectors, not the connectors they link to, that have at least
        /// one curve connector among their links.
        /// </summary>
        public static List<Connector> GetConnectorsConnectedToCurve(this FabricationPart Part)
        {
            List<Connector> Return = new List<Connector>();

            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetConnectors();
            foreach (Connector C in Connectors)
            {
                Connector BranchConnector = C.GetConnectedConnectors().Where(x => x.ConnectorType == ConnectorType.Curve).FirstOrDefault();
                if (BranchConnector != null)
                {
                    Return.Add(C);
                }
            }

            return Return;
        }

        /// <summary>
        /// Returns the first straight found through any connector's link to a curve connector;
        /// returns null when the tap has no straight host.
        /// </summary>
        public static FabricationPart GetTapHostingStraight(this FabricationPart Tap)
        {
            List<Connector> Connectors = Tap.ConnectorManager.Connectors.GetConnectors();
            foreach (Connector C in Tap.ConnectorManager.Connectors.GetConnectors())
            {
                Connector BranchConnector = C.GetConnectedConnectors().Where(x => x.ConnectorType == ConnectorType.Curve).FirstOrDefault();
                if (BranchConnector != null)
                {
                    if (BranchConnector.Owner is FabricationPart)
                    {
                        FabricationPart FittingPart = BranchConnector.Owner as FabricationPart;
                        if (FittingPart.IsAStraight())
                        {
                            return FittingPart;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the z axes of the first end connectors of both parts, same or opposite within
        /// Tollerance (default 0.02); a part with no end connectors gives false.
        /// </summary>
        public static bool IsParallelWith(this FabricationPart FirstPart, FabricationPart SecondPart, double Tollerance = 0.02)
        {
            List<Connector> firstPartConnectors = FirstPart.ConnectorManager.Connectors.GetEndConnectors();
            List<Connector> secondPartConnectors = SecondPart.ConnectorManager.Connectors.GetEndConnectors();
            if(firstPartConnectors.Count < 1 || secondPartConnectors.Count < 1) { return false; }

            Connector firstPartConnector = firstPartConnectors.First();
            Connector secondPartConnector = secondPartConnectors.First();

            bool IsXYPlaneParallel = firstPartConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(secondPartConnector.CoordinateSystem.BasisZ, Tollerance)
                || (firstPartConnector.CoordinateSystem.BasisZ.Negate().IsAlmostEqualTo(secondPartConnector.CoordinateSystem.BasisZ, Tollerance));

            return IsXYPlaneParallel;
        }

        /// <summary>
        /// For a single-rod hanger, gives the Length of its first hanger ancillary usage, or 0 if
        /// it has none; for multi-rod hangers, see below.
        /// </summary>
        public static double GetRodLengthA(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return 0; }
            FabricationRodInfo rodInfo = Part.GetRodInfo();
            if (rodInfo == null) { return 0; }
            if (rodInfo.RodCount == 1)
            {
                List<FabricationAncillaryUsage> Usages = Part.GetPartAncillaryUsage().ToList<FabricationAncillaryUsage>();

                foreach (FabricationAncillaryUsage Usage in Usages)
                {
                    if (Usage.Type == Autodesk.Revit.DB.Fabrication.FabricationAncillaryType.Hanger)
                    {
                        double Value = rodInfo.GetRodLength(0);
                        
                        return Usage.Length;
                    }
                }
            }
            else if (rodInfo.RodCount > 1)
            {
                // With several rods, the larger of rod 0's length and the "Length A" dimension
                // wins. A rod of 2.0 with a dimension of 2.5 gives 2.5; without that dimension the
                // result is 0.
                FabricationDimensionDefinition TestDim = Part.GetDimensions().FirstOrDefault(x => x.Name == "Length A");
                if (TestDim != null)
                {
                    double Value = rodInfo.GetRodLength(0);
                    double Dim = Part.GetDimensionValue(TestDim);
                    double Larger = Math.Max(Dim, Value);

                    return Larger;
                }
            }

            return 0;
        }

        /// <summary>
        /// Multi-rod hangers only: the larger of rod 1's length and the "Length B" dimension; all
        /// other cases give 0.
        /// </summary>
        public static double GetRodLengthB(this FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return 0; }
            FabricationRodInfo rodInfo = Part.GetRodInfo();
            if (rodInfo == null) { return 0; }
            if (rodInfo.RodCount > 1)
            {
                FabricationDimensionDefinition TestDim = Part.GetDimensions().FirstOrDefault(x => x.Name == "Length B");
                if (TestDim != null)
                {
                    double Value = rodInfo.GetRodLength(1);
                    double Dim = Part.GetDimensionValue(TestDim);
                    double Larger = Math.Max(Dim, Value);

                    return Larger;
                }
            }

            return 0;
        }

        /// <summary>
        /// Width or diameter of the first hanger ancillary usage; parts that are not hangers, or
        /// have no such usage, give 0.
        /// </summary>
        public static double GetRodDiameter(this FabricationPart Part)
        {
            if (Part.IsAHanger())
            {
                List<FabricationAncillaryUsage> Usages = Part.GetPartAncillaryUsage().ToList<FabricationAncillaryUsage>();

                foreach (FabricationAncillaryUsage Usage in Usages)
                {
                    if (Usage.Type == Autodesk.Revit.DB.Fabrication.FabricationAncillaryType.Hanger)
                    {
                        return Usage.AncillaryWidthOrDiameter;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Rod count for hangers with rod info; 0 otherwise.
        /// </summary>
        public static int GetRodCount(this FabricationPart Part)
        {
            if (Part.IsAHanger())
            {
                FabricationRodInfo rodInfo = Part.GetRodInfo();
                if (rodInfo != null)
                {
                    return rodInfo.RodCount;
                }
            }

            return 0;
        }

        /// <summary>
        /// Writes ValueString into a custom data field known to the configuration, adding the field
        /// to the part when missing, and copies the value to the matching parameter when there is
        /// one.
        /// </summary>
        public static void SetCustomData(this FabricationPart Part, WELVANORCustomData CustomData, string ValueString)
        {
            var List = WELVANORCustomData.GetAllCustomData();
            // An ID not in GetAllCustomData is ignored and nothing is written.
            if (!List.Any(x => x.ID == CustomData.ID)) { return; }

            if (!Part.HasCustomData(CustomData.ID))
            {
                Part.AddPartCustomData(CustomData.ID);
            }

            // Param can be null; in that case only the part's custom data is written.
            var Param = VMParameters.VmCustomData(CustomData).GetParameterForElement(Part);

            if (CustomData.GetDataType() == FabricationCustomDataType.Text)
            {
                Part.SetPartCustomDataText(CustomData.ID, ValueString);
                if (Param != null)
                {
                    Param.Set(ValueString);
                }
            }
            else if (CustomData.GetDataType() == FabricationCustomDataType.Real)
            {
                double ValueReal;
                // Text that does not parse leaves the value unwritten, but the field may already
                // have been added above. For example, "12.5" fails int.TryParse, so an integer
                // field stays unset.
                if (double.TryParse(ValueString, out ValueReal))
                {
                    Part.SetPartCustomDataReal(CustomData.ID, ValueReal);
                    if (Param != null)
                    {
                        Param.Set(ValueReal);
                    }
                }
            }
            else if (CustomData.GetDataType() == FabricationCustomDataType.Integer)
            {
                int ValueInt;
                if (int.TryParse(ValueString, out ValueInt))
                {
                    Part.SetPartCustomDataInteger(CustomData.ID, ValueInt);
                    if (Param != null)
                    {
                        Param.Set(ValueInt);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown ID or a data type not handled here, "" when the part lacks
        /// the field, and otherwise the value as upper-case text.
        /// </summary>
        public static string GetCustomData(this FabricationPart Part, WELVANORCustomData CustomData)
        {
            var List = WELVANORCustomData.GetAllCustomData();
            if (!List.Any(x => x.ID == CustomData.ID)) { return null; }

            if (!Part.HasCustomData(CustomData.ID)) { return ""; }

            if (CustomData.GetDataType() == FabricationCustomDataType.Text)
            {
                return Part.GetPartCustomDataText(CustomData.ID).ToUpper();
            }
            else if (CustomData.GetDataType() == FabricationCustomDataType.Real)
            {
                // Real and integer values are formatted with the current culture's ToString, so
                // the decimal separator can vary by machine.
                return Part.GetPartCustomDataReal(CustomData.ID).ToString().ToUpper();
            }
            else if (CustomData.GetDataType() == FabricationCustomDataType.Integer)
            {
                return Part.GetPartCustomDataInteger(CustomData.ID).ToString().ToUpper();
            }

            return null;
        }

        public static Connector PrimaryConnector(this FabricationPart Part)
        {
            return Part.ConnectorManager.Connectors.PrimaryConnector();
        }
        public static Connector SecondaryConnector(this FabricationPart Part)
        {
            return Part.ConnectorManager.Connectors.SecondaryConnector();
        }

        /// <summary>
        /// Midpoint of the first two end connector origins; a part with fewer than two end
        /// connectors gives its Origin.
        /// </summary>
        public static XYZ GetMidPoint(this FabricationPart Part)
        {
            
            List<Connector> Connectors = Part.ConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count > 1)
            {
                Connector ConnAlpha = Connectors[0];
                Connector ConnOmega = Connectors[1];
                XYZ Midpoint = RevitMethods.Midpoint(ConnAlpha.Origin, ConnOmega.Origin);
                return Midpoint;
            }
            
            return Part.Origin;
        }

    }
}

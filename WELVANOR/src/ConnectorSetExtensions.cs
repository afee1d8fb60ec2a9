/*
 * Extension methods over Revit connector sets and single connectors that pick, order and measure
 * duct and pipe connectors. Most set-level queries go through GetEndConnectors or GetConnectors,
 * which order by fabrication index when the first connector's owner is a FabricationPart and by
 * connector Id otherwise. PrimaryConnector, SecondaryConnector and several other helpers depend on
 * that order. The geometry helpers build on Width, Height, Direction and OppositeDirection.
 * GetNeighbor, GetTapNeighbor, GetSizeString and GetElevationFromLevel read the document exposed
 * by VMREVIT, so they need it to be set.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public static class ConnectorSetExtensions
    {
        /// <summary>
        /// Collects fabrication info from End connectors only, skipping any connector that returns
        /// null info. The list is sorted by FabricationIndex, so the caller sees index 0 before
        /// index 1 whatever order the set enumerated in.
        /// </summary>
        public static List<FabricationConnectorInfo> GetFabEndConnectorInfo(this ConnectorSet ConnectorSet)
        {
            List<FabricationConnectorInfo> fabConnectorInfos = new List<FabricationConnectorInfo>();
            foreach (Connector connector in ConnectorSet)
            {
                if (connector.ConnectorType == ConnectorType.End)
                {
                    FabricationConnectorInfo fabConnectorInfo = connector.GetFabricationConnectorInfo();
                    if (fabConnectorInfo != null)
                        fabConnectorInfos.Add(connector.GetFabricationConnectorInfo());
                }
            }
            fabConnectorInfos = fabConnectorInfos.OrderBy(x => x.FabricationIndex).ToList();
            return fabConnectorInfos;
        }

        /// <summary>
        /// Returns the first connector in GetEndConnectors order, or null when the set has no End
        /// connectors.
        /// </summary>
        public static Connector PrimaryConnector(this ConnectorSet ConnectorSet)
        {
            Connector primaryConnector = GetEndConnectors(ConnectorSet).FirstOrDefault();
            return primaryConnector;
        }

        /// <summary>
        /// Returns the second End connector in GetEndConnectors order. It returns null when there
        /// are fewer than two, as on a cap with a single end.
        /// </summary>
        public static Connector SecondaryConnector(this ConnectorSet ConnectorSet)
        {
            List<Connector> endConnectors = GetEndConnectors(ConnectorSet);
            if (endConnectors.Count > 1)
                return endConnectors[1];
            return null;
        }

        /// <summary>
        /// Keeps every End connector but keeps a Curve connector only while it is connected. Other
        /// connector types are dropped.
        /// </summary>
        public static List<Connector> GetConnectors(this ConnectorSet ConnectorSet)
        {
            List<Connector> connectors = new List<Connector>();
            foreach (Connector connector in ConnectorSet)
            {
                if (connector.ConnectorType == ConnectorType.Curve || connector.ConnectorType == ConnectorType.End)
                {
                    if (connector.ConnectorType == ConnectorType.Curve)
                    {
                        if (connector.IsConnected)
                            connectors.Add(connector);
                    }
                    else
                        connectors.Add(connector);
                }
            }
            // The first connector's owner decides how the whole list is sorted. A fabrication
            // connector with no fabrication info sorts last through int.MaxValue instead of
            // failing.
            if (connectors.Count > 0)
            {
                Connector con = connectors[0];
                if (con.Owner is FabricationPart)
                    connectors = connectors.OrderBy(x => x.GetFabricationConnectorInfo()?.FabricationIndex ?? int.MaxValue).ToList();
                else
                    connectors = connectors.OrderBy(x => x.Id).ToList();
            }
            return connectors;
        }

        /// <summary>
        /// Unlike GetConnectors, this keeps End connectors only and reads FabricationIndex
        /// directly, with no null fallback. The order it produces is the one PrimaryConnector,
        /// SecondaryConnector, GetLargestConnector and IsStraightJoint rely on.
        /// </summary>
        public static List<Connector> GetEndConnectors(this ConnectorSet ConnectorSet)
        {
            List<Connector> connectors = new List<Connector>();
            foreach (Connector connector in ConnectorSet)
            {
                if (connector.ConnectorType == ConnectorType.End)
                {
                    connectors.Add(connector);
                }
            }
            if (connectors.Count > 0)
            {
                Connector con = connectors[0];
                if (con.Owner is FabricationPart)
                    connectors = connectors.OrderBy(x => x.GetFabricationConnectorInfo().FabricationIndex).ToList();
                else
                    connectors = connectors.OrderBy(x => x.Id).ToList();
            }
            return connectors;
        }

        /// <summary>
        /// Filters the GetEndConnectors result, dropping any connector whose Shape casts to -1, and
        /// keeps the existing order.
        /// </summary>
        public static List<Connector> GetEndConnectorsWithValidShape(this ConnectorSet ConnectorSet)
        {
            List<Connector> connectors = GetEndConnectors(ConnectorSet).Where(x => (int)x.Shape != -1).ToList();
            return connectors;
        }

        /// <summary>
        /// Sorts the End connectors by the distance from their origin to Point and returns the
        /// nearest. It returns null when there are none, and the earlier connector in
        /// GetEndConnectors order wins a tie.
        /// </summary>
        public static Connector GetEndConnectorClosestToPoint(this ConnectorSet ConnectorSet, XYZ Point)
        {
            List<Connector> connectors = GetEndConnectors(ConnectorSet);
            connectors = connectors.OrderBy(x => x.Origin.DistanceTo(Point)).ToList();
            return connectors.FirstOrDefault();
        }

        /// <summary>
        /// Takes a sorted copy of the connected connectors first and then disconnects from each
        /// one. This means the loop does not walk AllRefs while the disconnects are changing it.
        /// </summary>
        public static void Disconnect(this Connector Connector)
        {
            List<Connector> connectedConnectors = GetConnectedConnectors(Connector);
            foreach (Connector connector in connectedConnectors)
            {
                Connector.DisconnectFrom(connector);
            }
        }

        /// <summary>
        /// Disconnects every connector in the set, of any type, from each connector in its AllRefs.
        /// </summary>
        public static void Disconnect(this ConnectorSet ConnectorSet)
        {
            foreach (Connector connector1 in ConnectorSet)
            {
                foreach (Connector connector2 in connector1.AllRefs)
                {
                    connector1.DisconnectFrom(connector2);
                }
            }
        }

        /// <summary>
        /// Returns only Curve connectors, connected or not, sorted by Id. Ownership is never
        /// checked, so no fabrication order applies here.
        /// </summary>
        public static List<Connector> GetCurveConnectors(this ConnectorSet ConnectorSet)
        {
            List<Connector> connectors = new List<Connector>();
            foreach (Connector connector in ConnectorSet)
            {
                if (connector.ConnectorType == ConnectorType.Curve)
                {
                    connectors.Add(connector);
                }
            }
            connectors = connectors.OrderBy(x => x.Id).ToList();
            return connectors;
        }

        /// <summary>
        /// Copies AllRefs into a list sorted by Id, so "first connected connector" means the one
        /// with the lowest Id. A null AllRefs gives an empty list.
        /// </summary>
        public static List<Connector> GetConnectedConnectors(this Connector Connector)
        {
            List<Connector> connectors = new List<Connector>();
            if (Connector.AllRefs != null)
            {
                foreach (Connector connector in Connector.AllRefs)
                    connectors.Add(connector);
            }
            connectors = connectors.OrderBy(x => x.Id).ToList();
            return connectors;
        }

        /// <summary>
        /// Starts from GetConnectors, which holds End connectors and connected Curve connectors. It
        /// keeps each one that has at least one connected connector of type Curve, preserving the
        /// input order.
        /// </summary>
        public static List<Connector> GetConnectorsConnectedToCurve(this ConnectorSet ConnectorSet)
        {
            List<Connector> Connectors = new List<Connector>();
            List<Connector> AllConnectors = ConnectorSet.GetConnectors();
            foreach (Connector connector in AllConnectors)
            {
                Connector con = GetConnectedConnectors(connector).Where(x => x.ConnectorType == ConnectorType.Curve).FirstOrDefault();
                if (con != null)
                {
                    Connectors.Add(connector);
                }
            }

            return Connectors;
        }

        /// <summary>
        /// Returns the owner of the lowest-Id connected connector, or null when nothing is
        /// connected.
        /// </summary>
        public static Element GetConnectedElement(this Connector Connector)
        {
            Connector connector = GetConnectedConnectors(Connector).FirstOrDefault();
            if (connector != null)
                return connector.Owner;
            return null;
        }

        /// <summary>
        /// Uses the reference level for an MEPCurve owner, otherwise looks up the owner's LevelId
        /// in the VMREVIT document. The result is the origin's Z minus the level elevation, so an
        /// origin at 12.5 over a level at 10 gives 2.5. It returns null when no level is found.
        /// </summary>
        public static double? GetElevationFromLevel(this Connector Connector)
        {
            Level level;
            if (Connector.Owner is MEPCurve)
            {
                MEPCurve curve = Connector.Owner as MEPCurve;
                level = curve.ReferenceLevel;
            }
            else
            {
                level = VMREVIT.Document.GetLevel(Connector.Owner.LevelId);
            }
            if (level == null) return null;
            return Connector.Origin.Z - level.Elevation;
        }

        /// <summary>
        /// Finds the level as GetElevationFromLevel does, but through the owner's own document. It
        /// measures from the minimum Z of the owner's bounding box in that document's active view,
        /// not from the connector origin. It returns null if either the level or the box is
        /// missing.
        /// </summary>
        public static double? GetBottomElevationFromLevel(this Connector Connector)
        {
            Level level;
            if (Connector.Owner is MEPCurve)
            {
                MEPCurve curve = Connector.Owner as MEPCurve;
                level = curve.ReferenceLevel;
            }
            else
            {
                level = Connector.Owner.Document.GetLevel(Connector.Owner.LevelId);
            }
            if (level == null) return null;
            BoundingBoxXYZ boundingBox = Connector.Owner.get_BoundingBox(Connector.Owner.Document.ActiveView);
            if (boundingBox == null) return null;
            return boundingBox.Min.Z - level.Elevation;
        }

        /// <summary>
        /// Works the same way as GetBottomElevationFromLevel but uses the bounding box's maximum Z,
        /// giving the owner's top relative to its level.
        /// </summary>
        public static double? GetTopElevationFromLevel(this Connector Connector)
        {
            Level level;
            if (Connector.Owner is MEPCurve)
            {
                MEPCurve curve = Connector.Owner as MEPCurve;
                level = curve.ReferenceLevel;
            }
            else
            {
                level = Connector.Owner.Document.GetLevel(Connector.Owner.LevelId);
            }
            if (level == null) return null;
            BoundingBoxXYZ boundingBox = Connector.Owner.get_BoundingBox(Connector.Owner.Document.ActiveView);
            if (boundingBox == null) return null;
            return boundingBox.Max.Z - level.Elevation;
        }


        /// <summary>
        /// Picks whichever connector axis, BasisX or BasisY, lies closer to global Z (up or down)
        /// as the vertical direction. It then moves half the matching size both ways from the
        /// origin and returns the lower Z.
        /// </summary>
        public static double GetBottomElevation(this Connector Connector, bool ToInsulation = false)
        {
            XYZ basis_z = XYZ.BasisZ;
            XYZ basis_heightDir = Connector.CoordinateSystem.BasisX;
            XYZ basis_widthDir = Connector.CoordinateSystem.BasisY;
            // Taking the smaller of the angles to +Z and -Z makes an axis pointing straight down
            // count as vertical too, with an angle of 0.
            double angleToGlobalZ_forHeight = Math.Min(basis_heightDir.AngleTo(basis_z), basis_heightDir.AngleTo(basis_z.Negate()));
            double angleToGlobalZ_forWidth = Math.Min(basis_widthDir.AngleTo(basis_z), basis_widthDir.AngleTo(basis_z.Negate()));
            XYZ VerticalDir = basis_widthDir;
            double verticalLength = Height(Connector) / 2;

            // Example: in a horizontal rectangular duct with BasisY vertical, the width angle is 0
            // and the height angle is π/2. The branch is skipped, so BasisY is used with half of
            // Height; at origin Z 10 and Height 2 the points are at 11 and 9, giving 9.
            if (angleToGlobalZ_forWidth > angleToGlobalZ_forHeight) // height is closer to global Z, then exchange values of height and width
            {
                VerticalDir = basis_heightDir;
                verticalLength = Width(Connector) / 2;
            }
            // For a fabrication pipe, the material thickness is added beyond the half size. When
            // ToInsulation is true, any fabrication part also adds its insulation thickness.
            if (Connector.Owner is FabricationPart fp)
            {
                if (fp.DomainType == ConnectorDomainType.Piping)
                    verticalLength += fp.MaterialThickness;
                if (ToInsulation && Connector.Owner is FabricationPart fabpart)
                    verticalLength += fp.InsulationThickness;
            }

            XYZ GetCenterOfHoledCon = Transform.CreateTranslation(VerticalDir * verticalLength).OfPoint(Connector.Origin);
            XYZ elev2 = Transform.CreateTranslation(VerticalDir.Negate() * verticalLength).OfPoint(Connector.Origin);
            // Both offsets are computed because the sign of the chosen axis is unknown, and the
            // minimum picks the lower one either way.
            return Math.Min(GetCenterOfHoledCon.Z, elev2.Z);
        }

        /// <summary>
        /// Mirrors GetBottomElevation step by step but returns the higher of the two offset points.
        /// In the example above that is 11.
        /// </summary>
        public static double GetTopElevation(this Connector Connector, bool ToInsulation = false)
        {
            XYZ basis_z = XYZ.BasisZ;
            XYZ basis_heightDir = Connector.CoordinateSystem.BasisX;
            XYZ basis_widthDir = Connector.CoordinateSystem.BasisY;
            double angleToGlobalZ_forHeight = Math.Min(basis_heightDir.AngleTo(basis_z), basis_heightDir.AngleTo(basis_z.Negate()));
            double angleToGlobalZ_forWidth = Math.Min(basis_widthDir.AngleTo(basis_z), basis_widthDir.AngleTo(basis_z.Negate()));
            XYZ VerticalDir = basis_widthDir;
            double verticalLength = Height(Connector) / 2;

            if (angleToGlobalZ_forWidth > angleToGlobalZ_forHeight) // height is closer to global Z, then exchange values of height and width
            {
                VerticalDir = basis_heightDir;
                verticalLength = Width(Connector) / 2;
            }
            if (Connector.Owner is FabricationPart fp)
            {
                if (fp.DomainType == ConnectorDomainType.Piping)
                    verticalLength += fp.MaterialThickness;
                if (ToInsulation && Connector.Owner is FabricationPart fabpart)
                    verticalLength += fp.InsulationThickness;
            }

            XYZ GetCenterOfHoledCon = Transform.CreateTranslation(VerticalDir * verticalLength).OfPoint(Connector.Origin);
            XYZ elev2 = Transform.CreateTranslation(VerticalDir.Negate() * verticalLength).OfPoint(Connector.Origin);
            return Math.Max(GetCenterOfHoledCon.Z, elev2.Z);
        }

        /// <summary>
        /// Rectangular and oval connectors report their Width, and round connectors report their
        /// diameter, so radius 0.5 gives 1.0. Any other shape gives 0.
        /// </summary>
        public static double Width(this Connector Connector)
        {
            if (Connector.Shape == ConnectorProfileType.Rectangular || Connector.Shape == ConnectorProfileType.Oval)
            {
                return Connector.Width;
            }
            else if (Connector.Shape == ConnectorProfileType.Round)
            {
                return Connector.Radius * 2;
            }
            else return 0.0;
        }

        /// <summary>
        /// Same rule as Width but reads Height. For a round connector, Width and Height are
        /// therefore equal.
        /// </summary>
        public static double Height(this Connector Connector)
        {
            if (Connector.Shape == ConnectorProfileType.Rectangular || Connector.Shape == ConnectorProfileType.Oval)
            {
                return Connector.Height;
            }
            else if (Connector.Shape == ConnectorProfileType.Round)
            {
                return Connector.Radius * 2;
            }
            else return 0.0;
        }

        /// <summary>
        /// Lists each distinct shape among the End connectors once. The shapes are sorted by enum
        /// name, so Oval comes before Rectangular, which comes before Round.
        /// </summary>
        public static List<ConnectorProfileType> GetProfiles(this ConnectorSet ConnectorSet)
        {
            List<ConnectorProfileType> connectorProfiles = new List<ConnectorProfileType>();
            foreach (Connector connector in ConnectorSet)
            {
                if (connector.ConnectorType == ConnectorType.End)
                {
                    if (!connectorProfiles.Contains(connector.Shape))
                        connectorProfiles.Add(connector.Shape);
                }
            }
            connectorProfiles = connectorProfiles.OrderBy(x => x.ToString()).ToList();
            return connectorProfiles;
        }


        /// <summary>
        /// For a connected Curve connector, the direction comes from the lowest-Id connected
        /// connector by taking its OppositeDirection. Every other connector, and an unconnected
        /// Curve connector, uses its own coordinate system's BasisZ.
        /// </summary>
        public static XYZ Direction(this Connector Connector)
        {
            if (Connector.ConnectorType == ConnectorType.Curve)
            {
                Connector connectedCon = Connector.GetConnectedConnectors().FirstOrDefault();
                if (connectedCon != null)
                    return connectedCon.OppositeDirection();
            }
            return Connector.CoordinateSystem.BasisZ;
        }

        /// <summary>
        /// This is the reverse of Direction: a connected Curve connector takes its partner's
        /// Direction, and otherwise BasisZ is negated.
        /// </summary>
        public static XYZ OppositeDirection(this Connector Connector)
        {
            if (Connector.ConnectorType == ConnectorType.Curve)
            {
                Connector connectedCon = Connector.GetConnectedConnectors().FirstOrDefault();
                if (connectedCon != null)
                    return connectedCon.Direction();
            }
            return Connector.CoordinateSystem.BasisZ.Negate();
        }

        /// <summary>
        /// Moves the origin back along OppositeDirection by EngagementLength. With the origin at
        /// (0,0,0), Direction +X and an engagement of 0.1, the result is (-0.1,0,0).
        /// </summary>
        public static XYZ PointNoGasket(this Connector Connector)
        {
            Transform translation = Transform.CreateTranslation(Connector.OppositeDirection() * Connector.EngagementLength);
            XYZ go = translation.OfPoint(Connector.Origin);
            return go;
        }




        /// <summary>
        /// Finds the closest unconnected End connector on another fabrication part, family instance
        /// or MEP curve. That connector must share this connector's domain, lie within Tollerance
        /// of its origin, and face it.
        /// </summary>
        public static Connector GetNeighbor(this Connector Connector, double Tollerance)
        {
            List<Type> clstypes = new List<Type>();
            clstypes.Add(typeof(FabricationPart));
            clstypes.Add(typeof(FamilyInstance));
            clstypes.Add(typeof(MEPCurve));
            ElementMulticlassFilter filter = new ElementMulticlassFilter(clstypes);
            FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document).WherePasses(filter);
            // The bounding-box filter first narrows the search to elements near the origin. The
            // exact distance test on each connector then follows below.
            BoundingBoxContainsPointFilter pointFilter = new BoundingBoxContainsPointFilter(Connector.Origin, Tollerance);
            List<Element> elements = collector.WherePasses(pointFilter).Where(x => x.Id != Connector.Owner.Id).ToList();
            List<MepElement> mepElements = new List<MepElement>();
            foreach (Element el in elements)
            {
                // Elements for which MepElement.GetMepElement returns null are skipped, so they
                // offer no candidate connectors.
                MepElement mepElement = MepElement.GetMepElement(el);
                if (mepElement != null)
                    mepElements.Add(mepElement);
            }
            List<Connector> selectedConnectors = new List<Connector>();
            foreach (MepElement mepElement in mepElements)
            {
                List<Connector> connectors = GetEndConnectors(mepElement.ConnectorManager.Connectors).Where(x => x.Domain == Connector.Domain &&
                !x.IsConnected && x.Origin.DistanceTo(Connector.Origin) <= Tollerance).ToList();
                // A facing candidate has an OppositeDirection that matches this connector's
                // Direction. The 0.05 tolerance is what lets slightly misaligned parts still
                // match.
                connectors = connectors.Where(x => x.OppositeDirection().IsAlmostEqualTo(Connector.Direction(), 0.05)).ToList(); // have to slightly larger range in case the elements are slightly off
                selectedConnectors = selectedConnectors.Concat(connectors).ToList();
            }
            if (selectedConnectors.Count > 0)
            {
                selectedConnectors = selectedConnectors.OrderBy(x => x.Origin.DistanceTo(Connector.Origin)).ToList();// This may be too precise if you wanted to compare the actual size. without tollerances.
                return selectedConnectors[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the first nearby straight fabrication part, other than the owner, whose first
        /// End connector is not parallel to this connector's direction. It returns null when there
        /// is none, and the order is whatever the collector yields.
        /// </summary>
        public static FabricationPart GetTapNeighbor(this Connector Connector, double Tollerance)
        {
            FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FabricationPart));
            BoundingBoxContainsPointFilter pointFilter = new BoundingBoxContainsPointFilter(Connector.Origin, Tollerance);
            List<FabricationPart> fabParts = collector.WherePasses(pointFilter).Cast<FabricationPart>().Where(x => x.IsAStraight() && x.Id != Connector.Owner.Id).ToList();
            foreach (FabricationPart fabPart in fabParts)
            {
                Connector fabPartCon = GetEndConnectors(fabPart.ConnectorManager.Connectors)[0];
                // A part counts as a tap target only when its connector direction matches this
                // connector's direction in neither sense. This comparison uses IsAlmostEqualTo's
                // default tolerance.
                if (!fabPartCon.Direction().IsAlmostEqualTo(Connector.Direction()) &&
                        !fabPartCon.OppositeDirection().IsAlmostEqualTo(Connector.Direction()))
                {
                    return fabPart;
                }
            }
            return null;
        }





        /// <summary>
        /// True when this connector's negated BasisZ matches the other connector's BasisZ within
        /// 0.05, meaning the two face each other. Position is not checked.
        /// </summary>
        public static bool IsOpposing(this Connector Connector, Connector OtherConnector)
        {
            if (Connector.CoordinateSystem.BasisZ.Negate().IsAlmostEqualTo(OtherConnector.CoordinateSystem.BasisZ, 0.05))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shapes must be equal, and the Width and Height values from the helpers are compared with
        /// ==, so there is no tolerance on size.
        /// </summary>
        public static bool IsSameSizeAndShape(this Connector Connector, Connector OtherConnector)
        {
            if (Connector.Shape == OtherConnector.Shape && Width(Connector) == Width(OtherConnector) && Height(Connector) == Height(OtherConnector))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A rectangle returns 2×Width + 2×Height. An oval is treated as two straight sides plus a
        /// full circle of diameter Height: Width 10 and Height 4 give 12 + 4π ≈ 24.57. A round
        /// connector returns its circumference, and other shapes return 0.
        /// </summary>
        public static double GetPerimeter(this Connector Connector)
        {
            if (Connector.Shape == ConnectorProfileType.Rectangular)
            {
                return Connector.Width + Connector.Width + Connector.Height + Connector.Height;
            }
            else if (Connector.Shape == ConnectorProfileType.Oval)
            {
                double straightOut = (Connector.Width - Connector.Height) * 2;
                double curveOut = (2 * Math.PI) * (Connector.Height / 2);
                return straightOut + curveOut;
            }
            else if (Connector.Shape == ConnectorProfileType.Round)
            {
                return 2 * Math.PI * Connector.Radius;
            }
            else return 0.0;
        }

        /// <summary>
        /// A rectangle returns Width×Height. An oval returns a (Width−Height)×Height rectangle plus
        /// π times the square of half its Height, so Width 10 and Height 4 give 24 + 4π ≈ 36.57. A
        /// round connector returns πr², and other shapes return 0.
        /// </summary>
        public static double GetArea(this Connector Connector)
        {
            if (Connector.Shape == ConnectorProfileType.Rectangular)
            {
                return Connector.Width * Connector.Height;
            }
            else if (Connector.Shape == ConnectorProfileType.Oval)
            {
                double straightLength = (Connector.Width - Connector.Height);
                double straightHeight = Connector.Height;
                double straightIn = straightLength * straightHeight;

                double diameter = Connector.Height / 2;
                double radiusOut = Math.PI * Math.Pow(diameter, 2);
                return straightIn + radiusOut;
            }
            else if (Connector.Shape == ConnectorProfileType.Round)
            {
                return Math.PI * (Math.Pow(Connector.Radius, 2));
            }
            else return 0.0;
        }

        /// <summary>
        /// Maps the three supported profiles to upper-case names and returns an empty string for
        /// any other profile.
        /// </summary>
        public static string GetShape(this Connector Connector)
        {
            if (Connector.Shape == ConnectorProfileType.Rectangular)
            {
                return "RECTANGULAR";
            }
            else if (Connector.Shape == ConnectorProfileType.Round)
            {
                return "ROUND";
            }
            else if (Connector.Shape == ConnectorProfileType.Oval)
            {
                return "OVAL";
            }
            return "";
        }

        /// <summary>
        /// Scans the End connectors by GetArea and keeps the first one seen when areas tie, because
        /// the comparison is strict. It returns null for a set with no End connectors.
        /// </summary>
        public static Connector GetLargestConnector(this ConnectorSet ConnectorSet)
        {
            List<Connector> connectors = GetEndConnectors(ConnectorSet);
            if (connectors.Count < 1) return null;
            Connector connectorToStoreValue = connectors.First();
            List<Connector> connectorList = connectors.Skip(1).ToList();
            foreach (Connector cons in connectorList)
            {
                if (cons.GetArea() > connectorToStoreValue.GetArea())
                {
                    connectorToStoreValue = cons;
                }
            }
            return connectorToStoreValue;
        }

        /// <summary>
        /// Every shape, pipe included, is formatted with the DuctSize spec in the VMREVIT
        /// document's units.
        /// </summary>
        public static string GetSizeString(this Connector Connector)
        {
            // Outputs the diameter of a rounded shaped con.  Otherwise outputs axb
            Units curUnits = VMREVIT.Document.GetUnits();
            if (Connector.Shape == ConnectorProfileType.Rectangular)
            {
                string strWidth = UnitFormatUtils.Format(curUnits, SpecTypeId.DuctSize, Connector.Width, true, new FormatValueOptions());
                string strHeight = UnitFormatUtils.Format(curUnits, SpecTypeId.DuctSize, Connector.Height, true, new FormatValueOptions());
                return strWidth.ToString() + "x" + strHeight.ToString();
            }
            else if (Connector.Shape == ConnectorProfileType.Round)
            {
                string dia = UnitFormatUtils.Format(curUnits, SpecTypeId.DuctSize, Connector.Radius * 2, true, new FormatValueOptions());
                return dia + "Ø";  // 216 is the code fot Ø

            }
            else if (Connector.Shape == ConnectorProfileType.Oval)
            {
                string strWidth = UnitFormatUtils.Format(curUnits, SpecTypeId.DuctSize, Connector.Width, true, new FormatValueOptions());
                string strHeight = UnitFormatUtils.Format(curUnits, SpecTypeId.DuctSize, Connector.Height, true, new FormatValueOptions());
                return strWidth + "/" + strHeight;
            }
            return "";
        }


        /// <summary>
        /// Counts as vertical in either sense, because it tests both Direction and
        /// OppositeDirection against +Z. The 0.55 tolerance is far looser than the 0.05 used
        /// elsewhere, so directions well off vertical still match.
        /// </summary>
        public static bool IsRiser(this Connector Connector)
        {
            if (Connector.Direction().IsAlmostEqualTo(XYZ.BasisZ, 0.55) || Connector.OppositeDirection().IsAlmostEqualTo(XYZ.BasisZ, 0.55))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for exactly two End connectors of equal shape and size that point in opposite
        /// directions. Connector B's origin must also lie on the line through A's origin along A's
        /// direction, as judged by RevitMethods.IsPointOnVector.
        /// </summary>
        public static bool IsStraightJoint(this ConnectorSet ConnectorSet)
        {
            List<Connector> connectors = GetEndConnectors(ConnectorSet);
            if (connectors.Count == 2)
            {
                Connector connA = connectors[0];
                Connector connB = connectors[1];
                if (connA.IsSameSizeAndShape(connB))
                {
                    if (connA.Direction().IsAlmostEqualTo(connB.Direction().Negate()))
                    {
                        if (RevitMethods.IsPointOnVector(connB.Origin, connA.Direction(), connA.Origin))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

    }
}

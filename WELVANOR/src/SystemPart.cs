/*
 * Wraps one Revit MEP element as a snapshot of its connector geometry, kind, length and weight,
 * for walking a system part by part. FromElement is the only way in. It classifies fabrication
 * parts, MEP curves and family instances, reads their first end connector and returns null for
 * anything else. GetNextPart steps to the element joined at the far end in a given direction.
 * Equality by element id lets lists of parts be compared.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using System.Linq;

namespace WELVANOR
{
    public class SystemPart : System.IEquatable<SystemPart>
    {
        /// <summary>
        /// UNKNOWN remains for anything the rules below don't match, such as parts with three or
        /// more end connectors that are not taps or couplings.
        /// </summary>
        public enum SystemPartType
        {
            STRAIGHT,
            ELBOW,
            TAP,
            END,
            COUPLING,
            UNKNOWN
        }

        /// <summary>
        /// Every field is fixed when FromElement runs, so later edits to the model show only in a
        /// newly built part.
        /// </summary>
        public readonly Element Element;
        public readonly ElementId ElementId;
        public readonly ConnectorManager ConnectorManager;
        public readonly SystemPartType PartType;
        public readonly ConnectorProfileType Shape;
        public readonly XYZ PartXVector;
        public readonly XYZ PartYVector;
        public readonly XYZ PartZVector;
        public readonly XYZ Origin;
        public readonly double Length;
        public readonly double Weight;

        /// <summary>
        /// Private, so instances come only through FromElement; Element is taken from the connector
        /// manager's owner.
        /// </summary>
        private SystemPart(ConnectorManager NewConnectorManager, SystemPartType NewPartType, ConnectorProfileType NewShape, XYZ NewXVector, XYZ NewYVector, XYZ NewZVector, XYZ NewOrigin, double NewLength, double NewWeight)
        {
            Element = NewConnectorManager.Owner;
            ElementId = Element.Id;
            ConnectorManager = NewConnectorManager;
            PartType = NewPartType;
            Shape = NewShape;
            PartXVector = NewXVector;
            PartYVector = NewYVector;
            PartZVector = NewZVector;
            Origin = NewOrigin;
            Length = NewLength;
            Weight = NewWeight;
        }

        /// <summary>
        /// The element kinds are tested in the order fabrication part, MEP curve, family instance,
        /// and the first match decides.
        /// </summary>
        public static SystemPart FromElement(Element NewElement)
        {
            var PartType = SystemPartType.UNKNOWN;
            var ConnectorProfileType = Autodesk.Revit.DB.ConnectorProfileType.Invalid;

            if(NewElement is FabricationPart)
            {
                var FabPart = NewElement as FabricationPart;
                // Tap and coupling come from the fabrication part itself and are checked before
                // the geometry tests, so a coupling with two opposite ends is not read as
                // STRAIGHT.
                if(FabPart.IsTap()) { PartType = SystemPartType.TAP; }
                else if (FabPart.IsCoupling()) { PartType = SystemPartType.COUPLING; }
                else if(IsAnElbow(FabPart.ConnectorManager)) { PartType = SystemPartType.ELBOW; }
                else if (IsStraight(FabPart.ConnectorManager)) { PartType = SystemPartType.STRAIGHT; }
                else if (IsEndCap(FabPart.ConnectorManager)) { PartType = SystemPartType.END; }

                var EndConnectors = FabPart.ConnectorManager.Connectors.GetEndConnectors();
                if(EndConnectors.Count > 0)
                {
                    // Orientation and origin come from the first end connector only.
                    var Connector = EndConnectors[0];
                    ConnectorProfileType = Connector.Shape;
                    var NextXVector = Connector.CoordinateSystem.BasisX;
                    var NextYVector = Connector.CoordinateSystem.BasisY;
                    var NextZVector = Connector.CoordinateSystem.BasisZ;
                    var NextOrigin = Connector.Origin;
                    var NextLength = 0.0;
                    // Length is the distance between the first two end connectors, measured by
                    // VectorDistance along the first connector's opposite direction. With a single
                    // end connector it stays 0.
                    if(EndConnectors.Count > 1)
                    {
                        var Connector2 = EndConnectors[1];
                        NextLength = RevitMethods.VectorDistance(
                            Connector.Origin, 
                            Connector2.Origin, 
                            Connector.OppositeDirection());
                    }

                    // Only fabrication parts report a weight; the other two kinds pass 0.0.
                    return new SystemPart(
                        FabPart.ConnectorManager, 
                        PartType,
                        ConnectorProfileType,
                        NextXVector,
                        NextYVector,
                        NextZVector,
                        NextOrigin, 
                        NextLength,
                        FabPart.Weight);
                }
            }

            else if (NewElement is MEPCurve)
            {
                var MEPCurve = NewElement as MEPCurve;
                // Every MEP curve counts as straight without its connectors being checked.
                PartType = SystemPartType.STRAIGHT;
                var EndConnectors = MEPCurve.ConnectorManager.Connectors.GetEndConnectors();
                if (EndConnectors.Count > 0)
                {
                    var Connector = EndConnectors[0];
                    ConnectorProfileType = Connector.Shape;
                    var NextXVector = Connector.CoordinateSystem.BasisX;
                    var NextYVector = Connector.CoordinateSystem.BasisY;
                    var NextZVector = Connector.CoordinateSystem.BasisZ;
                    var NextOrigin = Connector.Origin;
                    var NextLength = 0.0;
                    if (EndConnectors.Count > 1)
                    {
                        var Connector2 = EndConnectors[1];
                        NextLength = RevitMethods.VectorDistance(
                            Connector.Origin, 
                            Connector2.Origin, 
                            Connector.OppositeDirection());
                    }

                    return new SystemPart(
                        MEPCurve.ConnectorManager, 
                        PartType,
                        ConnectorProfileType,
                        NextXVector,
                        NextYVector,
                        NextZVector, 
                        NextOrigin, 
                        NextLength, 
                        0.0);
                }
            }

            else if(NewElement is FamilyInstance)
            {
                var FamilyInstance = NewElement as FamilyInstance;

                //If it has a connector manager
                if (FamilyInstance.MEPModel != null && FamilyInstance.MEPModel.ConnectorManager != null)
                {
                    // Taps come from the family's part type parameter; other families fall through
                    // to the same connector tests used for fabrication parts.
                    var Type = GetFamilyPartType(FamilyInstance);
                    if (Type == Autodesk.Revit.DB.PartType.TapAdjustable || Type == Autodesk.Revit.DB.PartType.TapPerpendicular) { PartType = SystemPartType.TAP; }
                    else if (IsAnElbow(FamilyInstance.MEPModel.ConnectorManager)) { PartType = SystemPartType.ELBOW; }
                    else if (IsStraight(FamilyInstance.MEPModel.ConnectorManager)) { PartType = SystemPartType.STRAIGHT; }
                    else if (IsEndCap(FamilyInstance.MEPModel.ConnectorManager)) { PartType = SystemPartType.END; }

                    var EndConnectors = FamilyInstance.MEPModel.ConnectorManager.Connectors.GetEndConnectors();
                    if (EndConnectors.Count > 0)
                    {
                        var Connector = EndConnectors[0];
                        ConnectorProfileType = Connector.Shape;
                        var NextXVector = Connector.CoordinateSystem.BasisX;
                        var NextYVector = Connector.CoordinateSystem.BasisY;
                        var NextZVector = Connector.CoordinateSystem.BasisZ;
                        var NextOrigin = Connector.Origin;
                        var NextLength = 0.0;
                        if (EndConnectors.Count > 1)
                        {
                            var Connector2 = EndConnectors[1];
                            NextLength = RevitMethods.VectorDistance(
                                Connector.Origin,
                                Connector2.Origin,
                                Connector.OppositeDirection());
                        }

                        return new SystemPart(
                            FamilyInstance.MEPModel.ConnectorManager, 
                            PartType,
                            ConnectorProfileType,
                            NextXVector,
                            NextYVector,
                            NextZVector, 
                            NextOrigin, 
                            NextLength, 
                            0.0);
                    }
                }
            }
            // Reached for other element kinds, for a family instance without a connector manager,
            // or for any element with no end connectors.
            return null;
        }

        public TraversalConnectors GetTraversalConnectors(XYZ TraversalDirection)
        {
            return new TraversalConnectors(this, TraversalDirection);
        }
        public SystemPart GetNextPart(XYZ TraversalDirection)
        {
            var TraversalConnectors = GetTraversalConnectors(TraversalDirection);
            // A null end connector, such as at an open end, gives a null result.
            if (TraversalConnectors.EndConnector != null)
            {
                // Takes the first connector joined to the end connector that belongs to a
                // different element. This skips any reference back to this element's own
                // connectors.
                var NextConnectorOwner = TraversalConnectors
                    .EndConnector.AllRefs.GetConnectors()
                    .Where(x => x.Owner.Id != TraversalConnectors.EndConnector.Owner.Id)
                    .FirstOrDefault();
                if (NextConnectorOwner != null)
                {
                    var NextPart = SystemPart.FromElement(NextConnectorOwner.Owner);
                    // Returns null when FromElement can't wrap the neighbour or when the neighbour
                    // turns out to be this same element.
                    if (NextPart != null && NextPart.ElementId != Element.Id)
                        return NextPart;
                }
            }
            return null;
        }

        public void Disconnect()
        {
            // Breaks every connection of every connector; as a change to the model, this needs an
            // open Revit transaction.
            foreach (Connector Connector in ConnectorManager.Connectors)
            {
                foreach (Connector Ref in Connector.AllRefs)
                {
                    Connector.DisconnectFrom(Ref);
                }
            }
        }
        private static Autodesk.Revit.DB.PartType GetFamilyPartType(FamilyInstance FamilyInstance)
        {
            //Get the family
            var Family = FamilyInstance.Symbol.Family;
            //Get the parameter for part type
            //Get the value of the parameter
            var Parameter = Family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE);
            // Without the parameter the type is Undefined, which none of the tap checks match.
            if(Parameter != null)
            {
                int Int = Parameter.AsInteger();
                var PartType = (Autodesk.Revit.DB.PartType)Int;
                return PartType;
            }
            return Autodesk.Revit.DB.PartType.Undefined;
        }

        public static bool IsAnElbow(ConnectorManager NewConnectorManager)
        {
            var Connectors = NewConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count == 2)
            {
                // Two end connectors that don't point in opposite directions, within
                // IsAlmostEqualTo's tolerance, make an elbow, e.g. directions (1,0,0) and (0,1,0).
                // For two connectors IsStraight is the exact complement, e.g. (1,0,0) and
                // (-1,0,0).
                if (!Connectors[0].Direction().IsAlmostEqualTo(Connectors[1].Direction().Negate()))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsEndCap(ConnectorManager NewConnectorManager)
        {
            var Connectors = NewConnectorManager.Connectors.GetEndConnectors();
            // A single end connector makes an end cap, whatever its direction.
            if (Connectors.Count == 1)
            {
                return true;
            }
            return false;
        }
        public static bool IsStraight(ConnectorManager NewConnectorManager)
        {
            var Connectors = NewConnectorManager.Connectors.GetEndConnectors();
            if (Connectors.Count == 2)
            {
                if (Connectors[0].Direction().IsAlmostEqualTo(Connectors[1].Direction().Negate()))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Equals(SystemPart OtherObject)
        {
            if (OtherObject == null)
                return false;
            
            // Two parts built from the same element at different times are equal, and this is what
            // the Contains and Any checks in SystemBranch rely on.
            return ElementId == OtherObject.ElementId;
        }
    }
}

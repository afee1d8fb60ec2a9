/*
 * Moves and turns a group of MEP elements so that one connector lands on another connector and
 * faces it, and turns a group about a connector's axis in fixed steps. MoveMEPTransform first
 * works out every vector, angle and axis line from two ModelingConnector snapshots, before
 * anything in the model changes. It then disconnects the group, applies one move and up to two
 * rotations to each element that is still valid, and reconnects the group. RotateMEPTransform
 * rotates the group about a line through a connector's origin along its BasisZ, and reverses the
 * sign while Shift is held. ModelingConnector holds connector values that are read once, when it
 * is built.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace WELVANOR
{
    public static class ModelingCommandMethods
    {
        /// <summary>
        /// The move runs before the rotations so the target origin sits on the destination origin,
        /// which both rotation lines pass through. Example: target at (0,0,0) pointing (1,0,0) and
        /// destination at (10,0,0) pointing (-1,0,0). The offset is (10,0,0). The directions are
        /// parallel, so the cross product is zero and BasisY becomes the axis. The angle from
        /// (1,0,0) to the destination's opposite direction (1,0,0) is 0, so the first rotation is
        /// skipped.
        /// </summary>
        public static void MoveMEPTransform(List<MepElement> MepElements, ModelingConnector TargetConnector, ModelingConnector DestinationConnector)
        {
            //Get translation vector
            XYZ OffsetVector = DestinationConnector.Origin - TargetConnector.Origin;
            //Get cross product of the target direction and the offset direction
            XYZ OffsetCrossVector = DestinationConnector.Direction.CrossProduct(TargetConnector.Direction).Normalize();
            //Get rotation angle between target and offset vectors 
            double OffsetRotationAngle = 0.0;

            Line OffsetRotationLine = null;
            // Parallel or opposite directions give a zero cross product, which cannot serve as an
            // axis, so the target's BasisY is used instead. If both connectors point (1,0,0), this
            // still yields a half turn of pi around BasisY.
            if (OffsetCrossVector.IsZeroLength())
            {
                OffsetCrossVector = TargetConnector.CoordinateSystem.BasisY;
            };
            if(OffsetCrossVector.IsZeroLength() == false)
            {
                // Radians needed to turn the target direction onto the reverse of the destination
                // direction around the axis, so that the two connectors end up facing each other.
                OffsetRotationAngle = TargetConnector.Direction.AngleOnPlaneTo(DestinationConnector.OppositeDirection, OffsetCrossVector);
                // The translation only supplies a second point along the axis, so the bound line
                // starts at the destination origin and runs along the axis.
                var AxistTransform = Transform.CreateTranslation(OffsetCrossVector);
                if (OffsetRotationAngle != 0.0)
                {
                    OffsetRotationLine = Line.CreateBound(
                    DestinationConnector.Origin,
                    AxistTransform.OfPoint(DestinationConnector.Origin));
                }
            }
            // Predicts where the target's Y axis will point after the first rotation, without
            // changing the model, so the second rotation can be measured from it.
            var WorkingYAxis = TargetConnector.CoordinateSystem.BasisY;
            if (OffsetRotationAngle != 0.0)
            {
                var YAxisRotationTransform = Transform.CreateRotation(OffsetCrossVector, OffsetRotationAngle);
                WorkingYAxis = YAxisRotationTransform.OfVector(WorkingYAxis);
            }
            var WorkingRotationAxis = DestinationConnector.CoordinateSystem.BasisZ;
            double WorkingRotationAngle = 0.0;
            Line WorkingRotationLine = null;
            // With the loose 0.5 tolerance, a predicted Y close to the destination's Y or its
            // reverse, or any round connector, measures the spin around the destination's Z back
            // toward the target's original BasisY. Otherwise the spin is measured toward the
            // destination's BasisY.
            if (WorkingYAxis.IsAlmostEqualTo(DestinationConnector.CoordinateSystem.BasisY, .5)
                || WorkingYAxis.IsAlmostEqualTo(DestinationConnector.CoordinateSystem.BasisY.Negate(), .5)
                || TargetConnector.Connector.Shape == ConnectorProfileType.Round)
            {
                WorkingRotationAngle = WorkingYAxis.AngleOnPlaneTo(TargetConnector.CoordinateSystem.BasisY, WorkingRotationAxis);
                if (WorkingRotationAngle != 0.0)
                {
                    var RotationTransform = Transform.CreateTranslation(WorkingRotationAxis);
                    WorkingRotationLine = Line.CreateBound(
                    DestinationConnector.Origin,
                    RotationTransform.OfPoint(DestinationConnector.Origin));
                }
            }
            else
            {
                WorkingRotationAngle = WorkingYAxis.AngleOnPlaneTo(DestinationConnector.CoordinateSystem.BasisY,WorkingRotationAxis);
                if (WorkingRotationAngle != 0.0)
                {
                    var RotationTransform = Transform.CreateTranslation(WorkingRotationAxis);
                    WorkingRotationLine = Line.CreateBound(
                    DestinationConnector.Origin,
                    RotationTransform.OfPoint(DestinationConnector.Origin));
                }
            }
            // Connections are broken before any element moves and are restored only after every
            // element has been placed.
            MepElement.Disconnect(MepElements);
            foreach (var MEP in MepElements)
            {
                // Elements that are no longer valid are skipped instead of being passed to the
                // transform calls.
                if (MEP.Element.IsValidObject == true)
                {
                    ElementTransformUtils.MoveElement(VMREVIT.Document, MEP.Element.Id, OffsetVector);
                    if (OffsetRotationAngle != 0.0)
                    {
                        ElementTransformUtils.RotateElement(VMREVIT.Document, MEP.Element.Id, OffsetRotationLine, OffsetRotationAngle);
                    }
                    if (WorkingRotationAngle != 0.0)
                    {
                        ElementTransformUtils.RotateElement(VMREVIT.Document, MEP.Element.Id, WorkingRotationLine, WorkingRotationAngle);
                    }
                }
            }
            MepElement.Connect(MepElements);
        }
        /// <summary>
        /// Unlike MoveMEPTransform, this does not disconnect the elements before rotating them.
        /// </summary>
        public static void RotateMEPTransform(List<MepElement> MepElements, Connector TargetConnector, double DegreeIncrement)
        {
            //Get transform of target connector
            var PointTransform = Transform.CreateTranslation(
                TargetConnector.CoordinateSystem.BasisZ);
            //Get rotationline
            var RotationLine = Line.CreateBound(
                    TargetConnector.Origin,
                    PointTransform.OfPoint(TargetConnector.Origin));
            var RotationAngle = RevitMethods.DegreesToRadians(DegreeIncrement);
            // Because this tests equality with Keys.Shift, the angle is negated only when Shift is
            // the sole modifier held. Ctrl+Shift keeps the positive direction.
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
            {
                RotationAngle *= -1;
            }
            foreach (var MEP in MepElements)
            {
                if (MEP.Element.IsValidObject == true)
                {
                    ElementTransformUtils.RotateElement(VMREVIT.Document, MEP.Element.Id, RotationLine, RotationAngle);
                }
            }
        }
    }
    /// <summary>
    /// Holds the origin, coordinate system and both directions of a connector, read once at
    /// construction. The constructor is private, so GetModelingConnector is the only way to build
    /// one.
    /// </summary>
    public class ModelingConnector
    {
        public Connector Connector;
        public readonly XYZ Origin;
        public readonly Transform CoordinateSystem;
        public readonly XYZ Direction;
        public readonly XYZ OppositeDirection;
        private ModelingConnector(Connector NewConnector)
        {
            Connector = NewConnector;
            Origin = Connector.Origin;
            CoordinateSystem = Connector.CoordinateSystem;
            Direction = Connector.Direction();
            OppositeDirection = Connector.OppositeDirection();
        }
        public static ModelingConnector GetModelingConnector(Connector Connector)
        {
            // A null connector gives null rather than an exception, so callers must check the
            // result.
            if (Connector == null)
            {
                return null;
            }
            return new ModelingConnector(Connector);
        }
    }
}

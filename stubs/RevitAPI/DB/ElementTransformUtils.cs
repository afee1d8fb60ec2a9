// Stand-in for the Revit 2026 host API (RevitAPI.dll): ElementTransformUtils and copy/paste options.
namespace Autodesk.Revit.DB
{
    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Element element = document.GetElement(elementToMove);
            // An id with no element does nothing here, whereas Revit throws for an element that is
            // not in the document.
            element?.Location?.Move(translation);
            MoveConnectors(element, Transform.CreateTranslation(translation));
        }
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element element = document.GetElement(elementToRotate);
            element?.Location?.Rotate(axis, angle);
            MoveConnectors(element, Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
        }
        // The connectors of an MEP element travel with it.
        private static void MoveConnectors(Element element, Transform transform)
        {
            ConnectorManager manager = element switch { MEPCurve c => c.ConnectorManager, FabricationPart p => p.ConnectorManager, FamilyInstance i => i.MEPModel?.ConnectorManager, _ => null };
            if (manager == null) return;
            foreach (Connector connector in manager.Connectors)
            {
                connector.Origin = transform.OfPoint(connector.Origin);
                connector.CoordinateSystem = transform.Multiply(connector.CoordinateSystem);
            }
        }
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation) => CopyElements(document, new List<ElementId> { elementToCopy }, translation);
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementsToCopy, XYZ translation)
            => Copy(document, elementsToCopy, document, translation);
        /// <summary>
        /// Only the transform's origin is used as a translation, so any rotation in it is dropped
        /// and the options are ignored, whereas Revit applies the whole transform.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy, Document destinationDocument, Transform transform, CopyPasteOptions options)
            => Copy(sourceDocument, elementsToCopy, destinationDocument, transform?.Origin ?? XYZ.Zero);
        private static ICollection<ElementId> Copy(Document source, ICollection<ElementId> ids, Document destination, XYZ translation)
        {
            var result = new List<ElementId>();
            foreach (var id in ids)
            {
                var original = source.GetElement(id);
                // A missing id is skipped silently, whereas Revit throws when an element to copy
                // is not in the document.
                if (original == null) continue;
                var copy = destination.AddElement(original.Copy());
                if (!translation.IsZeroLength()) MoveElement(destination, copy.Id, translation);
                result.Add(copy.Id);
            }
            return result;
        }
    }

    public enum DuplicateTypeAction { UseDestinationTypes }

    public class DuplicateTypeNamesHandlerArgs
    {
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class CopyPasteOptions
    {
        private IDuplicateTypeNamesHandler handler;
        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) { this.handler = handler; }
    }
}

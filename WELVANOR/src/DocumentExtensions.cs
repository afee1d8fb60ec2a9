/*
 * Extension methods on a Revit Document that fetch its fabrication configuration, collect all
 * Level elements, and look up one Level by id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Fabrication;
using MECH = Autodesk.Revit.DB.Mechanical;
using System.Linq;

namespace WELVANOR
{
    public static class DocumentExtensions
    {
        public static FabricationConfiguration FabConfig(this Document Document) { return FabricationConfiguration.GetFabricationConfiguration(Document); }

        public static List<Level> GetLevels(this Document Document)
        {
            // The class filter, not inverted, keeps only Level elements, so Cast cannot fail.
            return new FilteredElementCollector(Document)
                .WherePasses(new ElementClassFilter(typeof(Level), false)).Cast<Level>().ToList();

        }
        public static Level GetLevel(this Document Document, ElementId ElementID)
        {
            // Invalid ids return null early; a non-Level element also gives null via as.
            if (ElementID.Equals(ElementId.InvalidElementId)) return null;
            return Document.GetElement(ElementID) as Level;
        }
    }

}

using Autodesk.Revit.DB;

namespace WELVANOR
{
    /// <summary>
    /// Family loading and lookup in VMREVIT.Document; loading needs an open transaction.
    /// </summary>
    public static class FamilyExtensions
    {
        /// <summary>
        /// Loads the family file into the document; null when Revit does not load it (for example
        /// when it is already loaded).
        /// </summary>
        public static Family LoadFamily(string FilePath)
        {
            return VMREVIT.Document.LoadFamily(FilePath, out Family Family) ? Family : null;
        }

        /// <summary>
        /// The loaded family of that name (ignoring case) in that category, or null.
        /// </summary>
        public static Family GetFamily(string Name, BuiltInCategory Category)
        {
            return new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(Family))
                .Cast<Family>()
                .FirstOrDefault(x => string.Equals(x.Name, Name, StringComparison.OrdinalIgnoreCase)
                    && x.FamilyCategory?.Id.Value == (long)Category);
        }
    }
}

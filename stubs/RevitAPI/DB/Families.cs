// Stand-in for the Revit 2026 host API (RevitAPI.dll): families, family symbols and instances, levels and materials.
namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        private readonly List<ElementId> symbolIds = new List<ElementId>();
        public Category FamilyCategory { get; set; }
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(symbolIds);
        public FamilySymbol AddSymbol(FamilySymbol symbol)
        {
            symbol.Family = this; symbol.FamilyName = Name; symbol.Category ??= FamilyCategory;
            if (symbol.Document == null) Document?.AddElement(symbol);
            symbolIds.Add(symbol.Id);
            return symbol;
        }
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; internal set; }
        public bool IsActive { get; private set; }
        public void Activate() { IsActive = true; }
    }

    public class FamilyInstance : Element
    {
        /// <summary>
        /// No setter or constructor fills this, so it is always null here.
        /// </summary>
        public FamilySymbol Symbol { get; }
        public MEPModel MEPModel { get; set; }
    }

    public class Level : Element
    {
        /// <summary>
        /// Always 0 here, whereas Revit gives the level's real elevation.
        /// </summary>
        public double Elevation { get; }
    }

    public class Material : Element
    {
    }

    public partial class Document
    {
        // Family files can't be read here: nothing is loaded.
        public bool LoadFamily(string filename, out Family family) { family = null; return false; }
    }
}

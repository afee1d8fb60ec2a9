/*
 * Holds a package type and the given elements converted to SystemParts; elements for which
 * SystemPart.FromElement returns null are dropped, so a selection with no convertible elements
 * leaves an empty list.
 */
using Autodesk.Revit.DB;
using MELRALOR;
using MELRALOR.UI;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    public class PackageData
    {
        public List<SystemPart> SystemParts;
        public PackageType PackageType;

        public PackageData(PackageType NewPackageType, List<Element> NewElements, WELVANORDatabase DB)
        {
            SystemParts = NewElements.Select(x => SystemPart.FromElement(x)).Where(x => x != null).ToList();

            PackageType = NewPackageType;

        }
    }
}

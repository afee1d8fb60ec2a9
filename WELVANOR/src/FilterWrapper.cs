/*
 * Wraps the document's parameter filters for the filter window. GetFilters collects every
 * ParameterFilterElement, sorts them by name and wraps each one, and ToString gives the
 * upper-cased name that the window's search matches against.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using System.Linq;

namespace WELVANOR

{

    public class FilterWrapper

    {

        public readonly ParameterFilterElement Filter;

        public FilterWrapper(ParameterFilterElement NewFilter)

        {

            Filter = NewFilter;

        }

        public override string ToString()

        {

            return (Filter.Name).ToUpper();

        }

        public static List<FilterWrapper> GetFilters()

        {

            List<ParameterFilterElement> Filters = new FilteredElementCollector(VMREVIT.Document)

               .OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>().ToList();

            Filters = Filters.OrderBy(x => x.Name).ToList();

            return Filters.Select(x => new FilterWrapper(x)).ToList();

        }

    }

}

/*
 * Colours fabrication elements in the active view by service and service type, using parameter
 * filters whose names begin with "VM ". The command reads the database's loaded services and its
 * active graphic specs. It detaches every "VM " filter from the view and deletes "VM " filters
 * that no longer match either list. It then finds or creates one filter per service and per spec.
 * Two passes attach those filters to the view, or to its template when one controls it, and set
 * line colour, fill colour and line weight overrides from each matching spec. All document changes
 * run inside one transaction that is aborted on any exception.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Media;

#endregion

namespace WELVANOR
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ApplyGraphicSpecs : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Without the database there are no services or specs to apply, so the command stops
            // before opening a transaction.
            var db = WELVANORDatabase.GetVDCDatabase();
            if (db == null)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return Result.Failed;
            }
            var view = VMREVIT.Document.ActiveView;
            try
            {
                // GetFilters is called only as a probe: if the active view cannot report filters,
                // the command fails here before any change is made.
                view.GetFilters();
            }
            catch(Exception e)
            {
                return Result.Failed;
            }
            using (VMTransaction trans = new VMTransaction("APPLY GRAPHIC SPECS"))
            {
                try
                {
                    // Detaching first means each filter attached later gets its overrides rebuilt
                    // from the current specs; this removes filters from the active view only, not
                    // from its template.
                    ClearVmViewFilters(view);
                    var LoadedServices = db.GetLoadedServices();
                    var ServiceTypeOverrides = db.GraphicOverrides.Where(x => x.IsActive).ToList();
                    // Names are compared exactly here, so a "VM " filter survives only if some
                    // loaded service or active spec yields exactly its name.
                    ClearAbandonedVmRuleFilters(LoadedServices, ServiceTypeOverrides);
                    var FilterDefs = CreateVmRuleFilters(LoadedServices, ServiceTypeOverrides);
                    // Service-type filters are attached before service filters, so they come
                    // earlier in the view's filter list.
                    AddServiceTypeFiltersToView(view, FilterDefs, ServiceTypeOverrides);
                    AddServiceFiltersToView(view, FilterDefs, LoadedServices);
                    // Regenerating before the commit makes the view reflect the new filters and
                    // overrides.
                    VMREVIT.Document.Regenerate();
                    trans.Commit();
                }
                catch (Exception exception)
                {
                    // Any failure rolls back every step above, including deleted and created
                    // filters; the error is reported and the command still returns Succeeded.
                    trans.Abort();
                    VMREVIT.HandleError(exception.ToString());
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Deletes "VM " filters whose name matches no loaded service's and no spec's rule filter
        /// name. For example, if the document holds filters for three services but only two are
        /// loaded, the third is deleted. Filters without the "VM " prefix are not collected and so
        /// are never deleted.
        /// </summary>
        public static void ClearAbandonedVmRuleFilters(List<VMRDBService> LoadedServices, List<WELVANORGraphicSpec> ServiceTypeOverrides)
        {
            var vmFilters = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ParameterFilterElement))
                .Cast<ParameterFilterElement>()
                .Where(x => x.Name.StartsWith("VM "))
                .ToList();
            var filtersToDelete = vmFilters.Where(FD =>
                !LoadedServices.Any(LS => LS.GetRuleFilterName() == FD.Name) &&
                !ServiceTypeOverrides.Any(STO => STO.GetRuleFilterName() == FD.Name))
                .ToList();
            foreach (var filter in filtersToDelete)
            {
                VMREVIT.Document.Delete(filter.Id);
            }
        }

        /// <summary>
        /// Removes from the given view each "VM " filter it has applied; the view's filter list is
        /// re-read for every candidate, so earlier removals are reflected.
        /// </summary>
        public static void ClearVmViewFilters(View View)
        {
            var vmFilters = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ParameterFilterElement))
                .Cast<ParameterFilterElement>()
                .Where(x => x.Name.StartsWith("VM "))
                .ToList();
            foreach (var filter in vmFilters)
            {
                if (View.GetFilters().Contains(filter.Id))
                {
                    View.RemoveFilter(filter.Id);
                }
            }
        }

        /// <summary>
        /// Returns one filter element per loaded service, followed by one per spec. An existing "VM
        /// " filter is reused when its upper-cased name equals the rule filter name; otherwise a
        /// new one is created. New filters apply to the four fabrication categories listed below,
        /// and each holds a single equals rule wrapped in an OR filter.
        /// </summary>
        public static List<ParameterFilterElement> CreateVmRuleFilters(List<VMRDBService> LoadedServices, List<WELVANORGraphicSpec> ServiceTypeOverrides)
        {
            IList<ElementId> categories = new List<ElementId>();
            categories.Add(new ElementId(BuiltInCategory.OST_FabricationDuctwork));
            categories.Add(new ElementId(BuiltInCategory.OST_FabricationPipework));
            categories.Add(new ElementId(BuiltInCategory.OST_FabricationContainment));
            categories.Add(new ElementId(BuiltInCategory.OST_FabricationHangers));
            var vmFilters = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ParameterFilterElement))
                .Cast<ParameterFilterElement>()
                .Where(x => x.Name.StartsWith("VM "))
                .ToList();
            var FilterDefs = new List<ParameterFilterElement>();
            foreach (var LoadedService in LoadedServices)
            {
                var RuleFilterName = LoadedService.GetRuleFilterName();
                // Existing names are upper-cased before comparison with the rule filter name.
                var FilterDef = vmFilters.FirstOrDefault(x => x.Name.ToUpper() == RuleFilterName);
                if (FilterDef != null)
                {
                    FilterDefs.Add(FilterDef);
                    continue;
                }
                IList<FilterRule> rules = new List<FilterRule>();
                // Matches elements whose fabrication service name equals the service's name.
                FilterRule rule1 = ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.FABRICATION_SERVICE_NAME), LoadedService.Name);
                rules.Add(rule1);
                IList<ElementFilter> Filters = new List<ElementFilter>();
                ElementParameterFilter paramFilter = new ElementParameterFilter(rule1);
                Filters.Add(paramFilter);
                LogicalOrFilter FD = new LogicalOrFilter(Filters);
                FilterDef = ParameterFilterElement.Create(VMREVIT.Document, RuleFilterName, categories, FD);
                // Adding the new filter to the search list lets a later entry with the same rule
                // filter name reuse it instead of creating a second element with that name; the
                // returned list then holds that filter twice.
                vmFilters.Add(FilterDef);
                FilterDefs.Add(FilterDef);
            }
            foreach (var ServiceTypeOverride in ServiceTypeOverrides)
            {
                var RuleFilterName = ServiceTypeOverride.GetRuleFilterName();
                var FilterDef = vmFilters.FirstOrDefault(x => x.Name.ToUpper() == RuleFilterName);
                if (FilterDef != null)
                {
                    FilterDefs.Add(FilterDef);
                    continue;
                }
                // Service-type filters test the parameter element found for the VM service type
                // rather than a built-in parameter, comparing it to the spec's service type name.
                var Parameter = VMParameters.VmServiceType().GetParameterElement();
                IList<FilterRule> rules = new List<FilterRule>();
                FilterRule rule1 = ParameterFilterRuleFactory.CreateEqualsRule(Parameter.Id, ServiceTypeOverride.GetServiceTypeName());
                rules.Add(rule1);
                IList<ElementFilter> Filters = new List<ElementFilter>();
                ElementParameterFilter paramFilter = new ElementParameterFilter(rule1);
                Filters.Add(paramFilter);
                LogicalOrFilter FD = new LogicalOrFilter(Filters);
                FilterDef = ParameterFilterElement.Create(VMREVIT.Document, RuleFilterName, categories, FD);
                vmFilters.Add(FilterDef);
                FilterDefs.Add(FilterDef);
            }
            return FilterDefs;
        }

        /// <summary>
        /// Attaches each service filter to the view and sets its overrides from the matching loaded
        /// service's graphic specs. Filters whose name matches no loaded service, or whose service
        /// has no specs, are left off; this is how this pass skips the service-type filters in the
        /// same list.
        /// </summary>
        public static void AddServiceFiltersToView(View View, List<ParameterFilterElement> FilterDefs, List<VMRDBService> LoadedServices)
        {
            ICollection<ElementId> filterIds = null;
            try
            {
                filterIds = View.GetFilters();
            }
            catch (Exception e)
            {
                return;
            }
            // When a view template controls the view, overrides must be set on the template. The
            // filter check below then uses the list read from the template.
            if (View.ViewTemplateId != ElementId.InvalidElementId)
            {
                View = VMREVIT.Document.GetElement(View.ViewTemplateId) as View;
                filterIds = View.GetFilters();
            }
            var collector = new FilteredElementCollector(VMREVIT.Document);
            // The first solid fill pattern in the document is used for every fill override; if
            // there is none, only the fill colour is set.
            var FillPattern = collector.OfClass(typeof(FillPatternElement))
                                       .Cast<FillPatternElement>()
                                       .FirstOrDefault(f => f.GetFillPattern().IsSolidFill);
            foreach (var FilterDef in FilterDefs)
            {
                // Filters already on the target keep whatever overrides they have; because
                // ClearVmViewFilters clears only the active view, this includes filters still on a
                // template.
                if (filterIds.Contains(FilterDef.Id))
                {
                    continue;
                }
                WELVANORGraphicSpec vmRule = null;
                var LoadedService = LoadedServices.FirstOrDefault(x => x.GetRuleFilterName() == FilterDef.Name);
                if (LoadedService != null)
                {
                    vmRule = LoadedService.GraphicSpecs;
                }
                if (vmRule == null)
                {
                    continue;
                }
                View.AddFilter(FilterDef.Id);
                OverrideGraphicSettings ogs = new OverrideGraphicSettings();
                // Colour strings go through the WPF converter, so colour names and hex forms both
                // parse, and white means no override. For example, "#FFFFFF" parses to opaque
                // white, equals Colors.White and sets InvalidColorValue. "#80FFFFFF" has a
                // different alpha and is applied as RGB 255,255,255. Alpha is otherwise dropped.
                var LineColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(vmRule.LineColor);
                if (LineColor == Colors.White)
                {
                    ogs.SetProjectionLineColor(Autodesk.Revit.DB.Color.InvalidColorValue);
                }
                else
                {
                    ogs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(LineColor.R, LineColor.G, LineColor.B));
                }
                var FillColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(vmRule.FillColor);
                if (FillColor == Colors.White)
                {
                    ogs.SetSurfaceForegroundPatternColor(Autodesk.Revit.DB.Color.InvalidColorValue);
                    // A white fill also resets the pattern, so neither fill colour nor fill
                    // pattern is overridden.
                    ogs.SetSurfaceForegroundPatternId(ElementId.InvalidElementId);
                }
                else
                {
                    ogs.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color(FillColor.R, FillColor.G, FillColor.B));
                    if (FillPattern != null)
                    {
                        ogs.SetSurfaceForegroundPatternId(FillPattern.Id);
                    }
                }
                int lineWeight = vmRule.LineWeight;
                // The spec's line weight is passed straight to the override.
                ogs.SetProjectionLineWeight(lineWeight);
                View.SetFilterOverrides(FilterDef.Id, ogs);
            }
        }

        /// <summary>
        /// Follows the same steps as AddServiceFiltersToView, but matches each filter to a spec by
        /// rule filter name, and that spec itself supplies the colours and line weight. Service
        /// filters in the list find no spec and are skipped.
        /// </summary>
        public static void AddServiceTypeFiltersToView(View View, List<ParameterFilterElement> FilterDefs, List<WELVANORGraphicSpec> ServiceTypeOverrides)
        {
            ICollection<ElementId> filterIds = null;
            try
            {
                filterIds = View.GetFilters();
            }
            catch (Exception e)
            {
                return;
            }
            if (View.ViewTemplateId != ElementId.InvalidElementId)
            {
                View = VMREVIT.Document.GetElement(View.ViewTemplateId) as View;
                filterIds = View.GetFilters();
            }
            var collector = new FilteredElementCollector(VMREVIT.Document);
            var FillPattern = collector.OfClass(typeof(FillPatternElement))
                                       .Cast<FillPatternElement>()
                                       .FirstOrDefault(f => f.GetFillPattern().IsSolidFill);
            foreach (var FilterDef in FilterDefs)
            {
                if (filterIds.Contains(FilterDef.Id))
                {
                    continue;
                }
                WELVANORGraphicSpec vmRule = null;
                var serviceTypeOverride = ServiceTypeOverrides.FirstOrDefault(x => x.GetRuleFilterName() == FilterDef.Name);
                if (serviceTypeOverride != null)
                {
                    vmRule = serviceTypeOverride;
                }
                if (vmRule == null)
                {
                    continue;
                }
                View.AddFilter(FilterDef.Id);
                OverrideGraphicSettings ogs = new OverrideGraphicSettings();
                // White again means no line colour override, and for fill below it also means no
                // pattern override.
                var LineColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(vmRule.LineColor);
                if (LineColor == Colors.White)
                {
                    ogs.SetProjectionLineColor(Autodesk.Revit.DB.Color.InvalidColorValue);
                }
                else
                {
                    ogs.SetProjectionLineColor(new Autodesk.Revit.DB.Color(LineColor.R, LineColor.G, LineColor.B));
                }
                var FillColor = (System.Windows.Media.Color)ColorConverter.ConvertFromString(vmRule.FillColor);
                if (FillColor == Colors.White)
                {
                    ogs.SetSurfaceForegroundPatternColor(Autodesk.Revit.DB.Color.InvalidColorValue);
                    ogs.SetSurfaceForegroundPatternId(ElementId.InvalidElementId);
                }
                else
                {
                    ogs.SetSurfaceForegroundPatternColor(new Autodesk.Revit.DB.Color(FillColor.R, FillColor.G, FillColor.B));
                    if (FillPattern != null)
                    {
                        ogs.SetSurfaceForegroundPatternId(FillPattern.Id);
                    }
                }
                int lineWeight = vmRule.LineWeight;
                ogs.SetProjectionLineWeight(lineWeight);
                View.SetFilterOverrides(FilterDef.Id, ogs);
            }
        }
    }
}

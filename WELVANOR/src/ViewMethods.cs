/*
 * Builds Revit sheets in batches, one sheet per assembly, package or scope box. It also supplies
 * the lookups, view and schedule builders and sheet placement helpers those batches use, plus
 * tools that colour, hide and unhide elements in the active view. Each batch opens a VMTransaction
 * and makes a sheet, then measures that sheet once with SheetOutline. For every configured view
 * and schedule setting it then creates the item and places it at the setting's location and
 * offset. Every method works on VMREVIT.Document, and the creating helpers change it inside the
 * batch's transaction. Package views are narrowed by a per-package parameter filter, scope box
 * views take their crop from the scope box's edge lines, and package and scope box schedules are
 * tagged through VMParameters.SetVmScheduleParameter.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

namespace WELVANOR
{
    /// <summary>
    /// Static helpers over the current document; GetFields and IsGraphicalView are extension
    /// methods, so they can be called as members of ViewSchedule and View.
    /// </summary>
    public static class ViewMethods
    {
        #region Elements in the Model

        /// <summary>
        /// Returns every sheet that is not a template, in collector order; no sorting is applied.
        /// </summary>
        public static List<ViewSheet> GetSheets()
        {
            List<ViewSheet> Sheets = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewSheet))
                .Cast<ViewSheet>()
                .Where(x => x.IsTemplate == false).ToList();

            return Sheets;
        }

        /// <summary>
        /// The collector returns every View subclass, so the type test narrows the result to
        /// ViewSection, View3D and ViewPlan objects; sheets, schedules and other kinds are dropped,
        /// and templates of the kept kinds are dropped as well.
        /// </summary>
        public static List<View> Get3dSectionAndPlanViews()
        {
            List<View> Views = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.IsTemplate == false)
                .Where(x => x is ViewSection || x is View3D || x is ViewPlan)
                .ToList();

            return Views;
        }

        /// <summary>
        /// Only schedule templates are considered; non-template schedules never appear in the
        /// result even if they have few filters.
        /// </summary>
        public static List<ViewSchedule> GetScheduleTemplatesWithAvailableFilters()
        {
            List<ViewSchedule> Schedules = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(x => x.IsTemplate == true)
                .ToList();

            // Keeps templates whose definition holds fewer than 8 filters: a template with 7
            // filters passes and one with 8 is dropped.
            return Schedules.Where(x => x.Definition.GetFilters().Count() < 8).ToList();
        }

        /// <summary>
        /// Because ViewSchedule and the other view classes derive from View, this returns templates
        /// of every view kind, schedule templates included.
        /// </summary>
        public static List<View> GetViewTemplates()
        {
            List<View> Schedules = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(View))
                .Cast<View>()
                .Where(x => x.IsTemplate == true).ToList();

            // The extra ToList returns a fresh copy of the already built list.
            return Schedules.ToList();
        }

        public static List<ViewSchedule> GetSchedules()
        {
            List<ViewSchedule> Schedules = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(x => x.IsTemplate == false).ToList();

            return Schedules;
        }

        /// <summary>
        /// Case-insensitive lookup by name among non-template schedules; returns null when nothing
        /// matches and the first match when several do.
        /// </summary>
        public static ViewSchedule GetSchedule(string Name)
        {
            List<ViewSchedule> Schedules = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(x => x.IsTemplate == false).ToList();

            // Both sides are upper-cased, so a request for "level 1 doors" finds a schedule named
            // "Level 1 Doors".
            return Schedules.FirstOrDefault(x => x.Name.ToUpper() == Name.ToUpper());
        }

        /// <summary>
        /// Produces upper-cased, sorted names of schedule templates, leaving out templates whose
        /// category is Assemblies.
        /// </summary>
        public static List<string> GetScheduleTemplateNames()
        {
            List<ViewSchedule> Schedules = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(x => x.IsTemplate == true)
                .ToList();

            // The Assemblies category is looked up again for each schedule inside the lambda; the
            // result is the same each time.
            Schedules = Schedules.Where(x => x.Definition.CategoryId != Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_Assemblies).Id).ToList();

            List<string> Names = Schedules.Select(x => x.Name.ToUpper()).ToList();

            return Names.OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Returns upper-cased, sorted names of non-template schedules that share a category with
        /// at least one of the given elements, are not Assemblies schedules and pass
        /// ScheduleIsVmCompatible.
        /// </summary>
        public static List<string> GetValidVMScheduleNames(List<Element> Elements)
        {
            List<ViewSchedule> Schedules = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewSchedule))
                .Cast<ViewSchedule>()
                .Where(x => x.IsTemplate == false).ToList();

            // A schedule survives only if some element's category id equals the schedule's
            // category id, so an empty Elements list yields an empty result.
            Schedules = Schedules.Where(x => Elements.Any(y => y.Category.Id == x.Definition.CategoryId)).ToList();

            Schedules = Schedules.Where(x => x.Definition.CategoryId != Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_Assemblies).Id).ToList();

            SharedParameterElement VmScheduleParameterDefinition = VMParameters.VmSchedule().GetParameterElement();

            List<ViewSchedule> ValidSchedules = new List<ViewSchedule>();

            // Each remaining schedule must already carry the VmSchedule field with a Contains
            // filter; see ScheduleIsVmCompatible.
            foreach (ViewSchedule Schedule in Schedules)
            {
                if (ScheduleIsVmCompatible(Schedule))
                {
                    ValidSchedules.Add(Schedule);
                }
            }

            // Names are upper-cased before sorting, so callers compare against upper-case text.
            List<string> Names = ValidSchedules.Select(x => x.Name.ToUpper()).ToList();

            return Names.OrderBy(x => x).ToList();
        }

        /// <summary>
        /// A schedule counts as compatible only when it has a field bound to the VmSchedule shared
        /// parameter and that field has the Contains filter that SetVmScheduleParameter adds to
        /// limit the rows to the tagged elements.
        /// </summary>
        public static bool ScheduleIsVmCompatible(ViewSchedule Schedule)
        {
            SharedParameterElement ScheduleParameterDefinition = VMParameters.VmSchedule().GetParameterElement();

            List<ScheduleField> ScheduleFields = Schedule.GetFields();

            // The field is matched on the shared parameter element's id; when no field uses it,
            // VmField is null and the method falls through to false.
            ScheduleField VmField = ScheduleFields.FirstOrDefault(x => x.ParameterId == ScheduleParameterDefinition.Id);
            if (VmField != null)
            {
                // Only the first filter on that field is checked. If that filter is of any other
                // type, the result is false, even when a later filter on the same field is
                // Contains.
                ScheduleFilter VmFilter = Schedule.Definition.GetFilters().FirstOrDefault(x => x.FieldId == VmField.FieldId);
                if (VmFilter != null)
                {
                    if (VmFilter.FilterType == ScheduleFilterType.Contains)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Upper-cases the names of all view templates of any kind; unlike the schedule name lists,
        /// this one is not sorted.
        /// </summary>
        public static List<string> GetViewTemplateNames()
        {
            List<View> Schedules = ViewMethods.GetViewTemplates();
            List<string> Names = Schedules.Select(x => x.Name.ToUpper()).ToList();

            return Names;
        }

        #endregion Elements in the Model

        #region Sheet Creation

        /// <summary>
        /// Creates a plain sheet whose number is derived from Number and the settings' prefix and
        /// suffix, names it with the settings' title, and then writes each configured parameter
        /// onto it.
        /// </summary>
        public static ViewSheet CreateSheet(string Number, ElementId TitleBlockID, VDCSheetSettings Settings)
        {
            // Every existing sheet number in the document is collected so that GetUnusedName can
            // choose a number against that full set.
            List<string> OtherSheetNumbers = ViewMethods.GetSheets().Select(x => x.SheetNumber).ToList();

            string UnusedName = RevitMethods.GetUnusedName(Number, Settings.Prefix, Settings.Suffix, OtherSheetNumbers);

            // The sheet is created with the given title block, so TitleBlockID must refer to a
            // title block type in this document.
            ViewSheet Sheet = ViewSheet.Create(VMREVIT.Document, TitleBlockID);
            Sheet.Name = Settings.Title;
            Sheet.SheetNumber = UnusedName;
            // The document is regenerated before the parameters are written, so the new sheet's
            // name and number are in place by the time each EditableParameter reads or sets
            // values.
            VMREVIT.Document.Regenerate();

            // Each EditableParameter applies its own value to the sheet; parameters run in list
            // order, so a later one that touches the same parameter wins.
            foreach (EditableParameter Param in Settings.Parameters)
            {
                Param.SetValueForElement(Sheet);
            }

            return Sheet;
        }

        #endregion Sheet Creation

        #region 3D View Creation

        /// <summary>
        /// Makes an orthographic 3D view for an assembly, or an isometric view of the whole model
        /// when Assembly is null, then turns it to the direction named by ViewSetting.Type and
        /// locks it.
        /// </summary>
        public static View3D Create3DView(VDCViewSetting ViewSetting, AssemblyInstance Assembly)
        {
            View3D View3D = null;

            // The assembly path scopes the view to that assembly; the other path uses the first 3D
            // view family type the collector finds, so the document must hold at least one.
            if (Assembly != null)
            {
                View3D = AssemblyViewUtils.Create3DOrthographic(VMREVIT.Document, Assembly.Id);
            }
            else
            {
                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);

                View3D = View3D.CreateIsometric(VMREVIT.Document, ViewFamilyType.Id);
            }

            // Type is matched exactly here; a type that contains "3D" but is none of these
            // strings, such as "ISO 3D", keeps its default orientation and is still locked.
            if (ViewSetting.Type == "3D")
            {
                // ViewOrientation3D takes an eye position, an up direction and a forward
                // direction; the up and forward vectors must be perpendicular.
                XYZ Axis1 = new XYZ(-1, 1, 1);
                XYZ Axis2 = new XYZ(1, 1, 0);
                // Axis1 (-1,1,1) crossed with Axis2 (1,1,0) gives (-1,1,-2); its dot product with
                // Axis1 is 1+1-2 = 0, so it is a valid forward direction.
                XYZ Axis3 = Axis1.CrossProduct(Axis2);
                View3D.SetOrientation(new ViewOrientation3D(new XYZ(0, 0, 0), Axis1, Axis3));
            }
            else if (ViewSetting.Type == "TOP 3D")
            {
                // Up is +Y and forward is -Z, so the camera looks straight down with model north
                // at the top of the view.
                View3D.SetOrientation(new ViewOrientation3D(new XYZ(0, 0, 0), XYZ.BasisY, XYZ.BasisZ.Negate()));
            }
            else if (ViewSetting.Type == "BOTTOM 3D")
            {
                // Up is -Y and forward is +Z, so the camera looks straight up from below.
                View3D.SetOrientation(new ViewOrientation3D(new XYZ(0, 0, 0), XYZ.BasisY.Negate(), XYZ.BasisZ));
            }
            else if (ViewSetting.Type == "LEFT 3D")
            {
                // Up is +Z and forward is +X, so the camera looks along +X at the side facing -X.
                View3D.SetOrientation(new ViewOrientation3D(XYZ.Zero, XYZ.BasisZ, XYZ.BasisX));
                // The pivot plane is made from the -Y and +Z directions, which makes it a vertical
                // plane through the origin that faces along X.
                Plane PivotPlane = Plane.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisY.Negate(), XYZ.BasisZ);
                SketchPlane SketchPlane = SketchPlane.Create(VMREVIT.Document, PivotPlane);

                // Any exception from assigning the sketch plane is swallowed, so the view keeps
                // its orientation without that plane; the SketchPlane element has already been
                // created either way.
                try
                {
                    View3D.SketchPlane = SketchPlane;
                }
                catch (Exception) { }
            }
            else if (ViewSetting.Type == "RIGHT 3D")
            {
                // Up is +Z and forward is -X, the opposite of the LEFT case.
                View3D.SetOrientation(new ViewOrientation3D(XYZ.Zero, XYZ.BasisZ, XYZ.BasisX.Negate()));
                Plane PivotPlane = Plane.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisY, XYZ.BasisZ);
                SketchPlane SketchPlane = SketchPlane.Create(VMREVIT.Document, PivotPlane);


                try
                {
                    View3D.SketchPlane = SketchPlane;
                }
                catch (Exception) { }
            }
            else if (ViewSetting.Type == "FRONT 3D")
            {
                // Up is +Z and forward is +Y, so the camera looks along +Y.
                View3D.SetOrientation(new ViewOrientation3D(XYZ.Zero, XYZ.BasisZ, XYZ.BasisY));
                // The frame's third axis is +Y, so the pivot plane is the vertical plane through
                // the origin whose normal points along +Y.
                Plane PivotPlane = Plane.Create(new Frame(XYZ.Zero, XYZ.BasisX, XYZ.BasisZ, XYZ.BasisY));
                SketchPlane SketchPlane = SketchPlane.Create(VMREVIT.Document, PivotPlane);

                try
                {
                    View3D.SketchPlane = SketchPlane;
                }
                catch (Exception) { }
            }
            else if (ViewSetting.Type == "BACK 3D")
            {
                // Up is +Z and forward is -Y; the pivot plane below is made with its X axis and
                // normal both reversed from the FRONT case.
                View3D.SetOrientation(new ViewOrientation3D(XYZ.Zero, XYZ.BasisZ, XYZ.BasisY.Negate()));
                Plane PivotPlane = Plane.Create(new Frame(XYZ.Zero, XYZ.BasisX.Negate(), XYZ.BasisZ, XYZ.BasisY.Negate()));
                SketchPlane SketchPlane = SketchPlane.Create(VMREVIT.Document, PivotPlane);


                try
                {
                    View3D.SketchPlane = SketchPlane;
                }
                catch (Exception) { }
            }

            // Saving and locking happens for every type, including ones that matched no branch
            // above.
            View3D.SaveOrientationAndLock();

            return View3D;
        }

        #endregion 3D View Creation

        #region Assembly Sheet Creation 

        /// <summary>
        /// Builds one sheet per assembly inside a single VMTransaction; for each assembly it places
        /// every configured view and then every configured schedule, and one progress step is
        /// counted per assembly.
        /// </summary>
        public static void CreateAssemblySheets(List<AssemblyInstance> Assemblies, VDCSheetSettings Settings)
        {
            // The title block is resolved once and shared by all sheets in the batch.
            FamilySymbol TitleBlock = Settings.GetTitleBlock();

            using (VMTransaction t = new VMTransaction("CREATE SHEETS", false))
            {
                // The progress window is sized to the assembly count, matching the one Progress
                // call per loop pass.
                t.StartProgressWindow("CREATING SHEETS", Assemblies.Count, 1);

                try
                {
                    foreach (AssemblyInstance Assembly in Assemblies)
                    {
                        // The sheet comes first because SheetOutline and every placement call need
                        // it.
                        ViewSheet Sheet = CreateAssemblySheet(Assembly, TitleBlock.Id, Settings);
                        // The outline is measured once per sheet, and each view and schedule is
                        // positioned against it.
                        SheetOutline SheetOutline = new SheetOutline(Sheet);

                        foreach (VDCViewSetting ViewSetting in Settings.Views)
                        {
                            // Views are created and placed in the order of Settings.Views;
                            // schedules follow in the order of Settings.Schedules.
                            View View = CreateAssemblyView(Assembly, ViewSetting);
                            PlaceView(Sheet, SheetOutline, View, ViewSetting);
                        }

                        foreach (VDCScheduleSetting ScheduleSetting in Settings.Schedules)
                        {
                            ViewSchedule Schedule = CreateAssemblySchedule(Assembly, ScheduleSetting);
                            PlaceSchedule(Sheet, SheetOutline, Schedule, ScheduleSetting);
                        }

                        t.Progress();
                    }

                    // The commit happens only after all assemblies succeed, so the whole batch
                    // lands in one step.
                    t.Commit();
                }
                catch (Exception e)
                {
                    // Any exception aborts the transaction, undoing the sheets already made in
                    // this batch, and passes the full exception text to VMREVIT.HandleError
                    // instead of rethrowing.
                    t.Abort();
                    VMREVIT.HandleError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Makes the assembly's sheet through AssemblyViewUtils, bases its number on the
        /// upper-cased assembly type name, and then applies the settings' title and parameters just
        /// as CreateSheet does.
        /// </summary>
        public static ViewSheet CreateAssemblySheet(AssemblyInstance Assembly, ElementId TitleBlockID, VDCSheetSettings Settings)
        {
            // Only the numbers returned by PackageMethods.GetSheets for this assembly are passed
            // on, not every sheet number in the document.
            List<string> OtherSheetNumbers = PackageMethods.GetSheets(Assembly).Select(x => x.SheetNumber).ToList();

            string UnusedName = RevitMethods.GetUnusedName(Assembly.AssemblyTypeName.ToUpper(), Settings.Prefix, Settings.Suffix, OtherSheetNumbers);

            // AssemblyViewUtils.CreateSheet ties the new sheet to the assembly.
            ViewSheet Sheet = AssemblyViewUtils.CreateSheet(VMREVIT.Document, Assembly.Id, TitleBlockID);
            Sheet.Name = Settings.Title;
            Sheet.SheetNumber = UnusedName;
            // The regenerate runs before the parameters are set, in the same order as CreateSheet.
            VMREVIT.Document.Regenerate();

            foreach (EditableParameter Param in Settings.Parameters)
            {
                Param.SetValueForElement(Sheet);
            }

            return Sheet;
        }

        #endregion Assembly Sheet Creation

        #region Assembly View Creation

        /// <summary>
        /// Creates one assembly view for ViewSetting.Type, gives it a name that is unused among
        /// this assembly's views, optionally applies the setting's template, and writes the
        /// description and parameters; returns null when the type matches no branch.
        /// </summary>
        public static View CreateAssemblyView(AssemblyInstance Assembly, VDCViewSetting ViewSetting)
        {
            // The existing view names are upper-cased before being passed on, so the comparison
            // ignores case.
            List<string> OtherViewNames = PackageMethods.GetViews(Assembly).Select(x => x.Name.ToUpper()).ToList();

            string UnusedName = RevitMethods.GetUnusedName(ViewSetting.Title, "", "", OtherViewNames);

            View View = null;

            // The "3D" test runs first, so a type such as "TOP 3D" becomes an oriented 3D view and
            // never reaches the TOP detail-section branch.
            if (ViewSetting.Type.Contains("3D"))
            {
                View = Create3DView(ViewSetting, Assembly);
            }
            else if (ViewSetting.Type == "PLAN")
            {
                // A horizontal detail section of the assembly serves as the plan.
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.HorizontalDetail);
                View = AssemblyView;
            }
            else if (ViewSetting.Type.Contains("TOP"))
            {
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.ElevationTop);
                View = AssemblyView;
            }
            else if (ViewSetting.Type.Contains("BOTTOM"))
            {
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.ElevationBottom);
                View = AssemblyView;
            }
            else if (ViewSetting.Type.Contains("LEFT"))
            {
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.ElevationLeft);
                View = AssemblyView;
            }
            else if (ViewSetting.Type.Contains("RIGHT"))
            {
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.ElevationRight);
                View = AssemblyView;
            }
            else if (ViewSetting.Type.Contains("FRONT"))
            {
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.ElevationFront);
                View = AssemblyView;
            }
            else if (ViewSetting.Type.Contains("BACK"))
            {
                ViewSection AssemblyView = AssemblyViewUtils.CreateDetailSection(VMREVIT.Document, Assembly.Id, AssemblyDetailViewOrientation.ElevationBack);
                View = AssemblyView;
            }

            // A null return tells the caller that no view was made for this setting.
            if (View == null)
            {
                return null;
            }

            // When a template is present it is assigned first, the document is regenerated, and
            // only then is the template's Scale copied, so the view ends up at the template's
            // scale.
            View ViewTemplate = ViewSetting.GetViewTemplate();

            if (ViewTemplate != null)
            {
                View.ViewTemplateId = ViewTemplate.Id;
                VMREVIT.Document.Regenerate();
                View.Scale = ViewTemplate.Scale;

                // With AssignTemplate false, the template link is removed after the scale has been
                // copied, so the view keeps that scale but is not governed by the template.
                if (ViewSetting.AssignTemplate == false)
                {
                    View.ViewTemplateId = ElementId.InvalidElementId;
                }
            }

            // The name is set after the template handling, so the generated name is what the view
            // ends up with.
            View.Name = UnusedName;
            // The null-conditional call skips views that have no description parameter instead of
            // throwing.
            View.get_Parameter(BuiltInParameter.VIEW_DESCRIPTION)?.Set(ViewSetting.Title);

            VMREVIT.Document.Regenerate();

            // The parameters run last, after the regenerate, so they act on the finished, named
            // view.
            foreach (EditableParameter Param in ViewSetting.Parameters)
            {
                Param.SetValueForElement(View);
            }

            return View;
        }

        #endregion Assembly View Creation

        #region Parameter Sheet Creation 

        /// <summary>
        /// Makes one sheet for each package. Each view is filtered to that package's number (unless
        /// it keeps a template that controls filters), and each schedule is tagged with the
        /// package's elements. As with the assembly batch, one exception aborts all sheets.
        /// </summary>
        public static void CreateParameterSheets(List<Package> Packages, VDCSheetSettings Settings, PackageType PkgType, Level Level )
        {
            // The title block is resolved once for the whole batch.
            FamilySymbol TitleBlock = Settings.GetTitleBlock();

            using (VMTransaction t = new VMTransaction("CREATE SHEETS", true))
            {
                t.StartProgressWindow("CREATING SHEETS", Packages.Count, 1);

                try
                {
                    foreach (Package Package in Packages)
                    {
                        // The sheet number is built from the package number through CreateSheet,
                        // which checks it against every sheet in the document.
                        ViewSheet Sheet = CreateSheet(Package.Number, TitleBlock.Id, Settings);
                        SheetOutline SheetOutline = new SheetOutline(Sheet);

                        foreach (VDCViewSetting ViewSetting in Settings.Views)
                        {
                            // The view is built around the package's elements and the chosen
                            // Level, and is then filtered before it is placed on the sheet.
                            View View = CreateParameterView(Package.Number, ViewSetting, Package.Elements, Level);
                            // The filter hides elements whose package parameter does not equal
                            // this package's number.
                            ViewMethods.ApplyParameterViewFilter(View, PkgType, Package.Number);
                            PlaceView(Sheet, SheetOutline, View, ViewSetting);
                        }

                        foreach (VDCScheduleSetting ScheduleSetting in Settings.Schedules)
                        {
                            // The schedule is named after the package number and is then tagged
                            // with the package's elements, so its rows can be limited to them.
                            ViewSchedule Schedule = CreateSchedule(Package.Number, ScheduleSetting);
                            VMParameters.SetVmScheduleParameter(Schedule, Package.Elements);
                            PlaceSchedule(Sheet, SheetOutline, Schedule, ScheduleSetting);
                        }

                        t.Progress();
                    }

                    t.Commit();
                }
                catch (Exception e)
                {
                    t.Abort();
                    VMREVIT.HandleError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a non-assembly view for a package: 3D views are oriented by Create3DView, section
        /// and detail views are fitted to the bounding box of ParameteredElements, and plans are
        /// cut on Level; returns null for any other type.
        /// </summary>
        public static View CreateParameterView(string Name, VDCViewSetting ViewSetting, List<Element> ParameteredElements, Level Level)
        {
            // Names are checked against all non-template sections, 3D views and plans in the
            // document, upper-cased.
            List<string> OtherViewNames = ViewMethods.Get3dSectionAndPlanViews().Select(x => x.Name.ToUpper()).ToList();

            // Name is the base and the setting's title is passed as the suffix, so views of
            // different settings for the same package get different names.
            string ViewName = RevitMethods.GetUnusedName(Name, "", ViewSetting.Title, OtherViewNames);

            View View = null;

            // A 3D view here always covers the whole model, because Create3DView gets no assembly.
            if (ViewSetting.Type.Contains("3D"))
            {
                View = Create3DView(ViewSetting, null);
            }
            else if (ViewSetting.Type.Contains("SECTION"))
            {
                // One bounding box around all the package's elements drives the section's size and
                // position.
                BoundingBoxXYZ BoundingBox = RevitMethods.GetBoundingBox(ParameteredElements);

                // The first section view family type found is used, so the document must contain
                // one.
                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.Section);

                // The direction words in Type, such as TOP or LEFT, pick the camera side inside
                // SectionBoxFromBoundingBox.
                BoundingBoxXYZ SectionBox = SectionBoxFromBoundingBox(BoundingBox, ViewSetting.Type);

                ViewSection ViewSection = ViewSection.CreateSection(VMREVIT.Document, ViewFamilyType.Id, SectionBox);
                View = ViewSection;
            }
            else if (ViewSetting.Type.Contains("DETAIL"))
            {
                BoundingBoxXYZ BoundingBox = RevitMethods.GetBoundingBox(ParameteredElements);

                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.Detail);

                BoundingBoxXYZ SectionBox = SectionBoxFromBoundingBox(BoundingBox, ViewSetting.Type);

                // Detail views use the same box math as sections but are created from a detail
                // view family type.
                ViewSection ViewSection = ViewSection.CreateDetail(VMREVIT.Document, ViewFamilyType.Id, SectionBox);
                View = ViewSection;
            }

            else if (ViewSetting.Type == "PLAN")
            {
                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan);

                // The plan is created on the given Level, so Level must not be null for the "PLAN"
                // type.
                ViewPlan ParentView = ViewPlan.Create(VMREVIT.Document, ViewFamilyType.Id, Level.Id);
                PlanViewRange ViewRange = ParentView.GetViewRange();
                // The top clip plane is tied to the level above, and a negative offset is raised
                // to zero: an offset of -2 becomes 0, while 3 stays 3.
                ViewRange.SetLevelId(PlanViewPlane.TopClipPlane, PlanViewRange.LevelAbove);
                ViewRange.SetOffset(PlanViewPlane.TopClipPlane, Math.Max(ViewRange.GetOffset(PlanViewPlane.TopClipPlane), 0));
                // The cut plane is placed exactly at the level above, with zero offset.
                ViewRange.SetLevelId(PlanViewPlane.CutPlane, PlanViewRange.LevelAbove);
                ViewRange.SetOffset(PlanViewPlane.CutPlane, 0);
                // The edited range has no effect until it is written back to the view.
                ParentView.SetViewRange(ViewRange);

                View = ParentView;

            }

            if (View == null)
            {
                return null;
            }

            // The template handling matches CreateAssemblyView: assign, regenerate, copy the
            // scale, and unassign unless AssignTemplate is set.
            View ViewTemplate = ViewSetting.GetViewTemplate();

            if (ViewTemplate != null)
            {
                View.ViewTemplateId = ViewTemplate.Id;
                VMREVIT.Document.Regenerate();
                View.Scale = ViewTemplate.Scale;

                if (ViewSetting.AssignTemplate == false)
                {
                    View.ViewTemplateId = ElementId.InvalidElementId;
                }
            }

            // Setting the name after the template handling keeps the generated name on the view.
            View.Name = ViewName;
            View.get_Parameter(BuiltInParameter.VIEW_DESCRIPTION)?.Set(ViewSetting.Title);

            VMREVIT.Document.Regenerate();

            foreach (EditableParameter Param in ViewSetting.Parameters)
            {
                Param.SetValueForElement(View);
            }
            return View;
        }

        /// <summary>
        /// Turns a model bounding box into a section crop box that is padded by d on each axis,
        /// with its transform placing the camera on the side named in ViewType and its local Min at
        /// zero.
        /// </summary>
        public static BoundingBoxXYZ SectionBoxFromBoundingBox(BoundingBoxXYZ BoundingBox, string ViewType)
        {
            // d is the total padding per axis, so half of it is added on each side of the box.
            double d = 1;

            // width, depth and height are the box's extents along world X, Y and Z.
            double width = BoundingBox.Max.X - BoundingBox.Min.X;
            double depth = BoundingBox.Max.Y - BoundingBox.Min.Y;
            double height = BoundingBox.Max.Z - BoundingBox.Min.Z;

            double CropWidth = 1;
            double CropHeight = 1;
            double CropDepth = 1;

            // If ViewType contains none of the direction words, the identity transform stays and
            // the result is a 1 by 1 by 1 box at the world origin.
            Transform t = Transform.Identity;

            // TOP is tested first, so it wins over any later word that also appears in ViewType.
            if (ViewType.Contains("TOP"))
            {
                CropWidth = width + d;
                CropHeight = depth + d;
                CropDepth = height + d;

                // For Min (0,0,0) and Max (10,4,3) the crop is 11 by 5 by 4 and the origin is
                // (-0.5, 4.5, 3.5); local Y runs along -Y and local Z runs downward, so the box
                // covers the padded model box.
                t.Origin = new XYZ(BoundingBox.Min.X - (d / 2), BoundingBox.Max.Y + (d / 2), BoundingBox.Max.Z + (d / 2));
                t.BasisZ = -XYZ.BasisZ;
                t.BasisY = -XYZ.BasisY;
                // BasisX is taken as BasisY cross BasisZ to keep the frame right-handed; here (-Y)
                // cross (-Z) gives +X.
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("BOTTOM"))
            {
                CropWidth = width + d;
                CropHeight = depth + d;
                CropDepth = height + d;

                // The origin starts at the max X and max Y corner below the box; BasisX works out
                // to (-Y) cross (+Z) = -X, so the crop extends back across the model.
                t.Origin = new XYZ(BoundingBox.Max.X + (d / 2), BoundingBox.Max.Y + (d / 2), BoundingBox.Min.Z - (d / 2));
                t.BasisZ = XYZ.BasisZ;
                t.BasisY = -XYZ.BasisY;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("LEFT"))
            {
                // Side views swap the extents: the crop width spans Y, its height spans Z, and its
                // depth runs along X.
                CropWidth = depth + d;
                CropHeight = height + d;
                CropDepth = width + d;

                // Looking along +X from the min corner, BasisX becomes Z cross X = +Y, so the
                // width extends in +Y.
                t.Origin = new XYZ(BoundingBox.Min.X - (d / 2), BoundingBox.Min.Y - (d / 2), BoundingBox.Min.Z - (d / 2));
                t.BasisZ = XYZ.BasisX;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("RIGHT"))
            {
                CropWidth = depth + d;
                CropHeight = height + d;
                CropDepth = width + d;

                // Looking along -X, BasisX becomes Z cross (-X) = -Y, which is why the origin sits
                // at the max Y side.
                t.Origin = new XYZ(BoundingBox.Max.X + (d / 2), BoundingBox.Max.Y + (d / 2), BoundingBox.Min.Z - (d / 2));
                t.BasisZ = -XYZ.BasisX;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("FRONT"))
            {
                CropWidth = width + d;
                CropHeight = height + d;
                CropDepth = depth + d;

                // Looking along +Y, BasisX becomes Z cross Y = -X, so the origin is placed at max
                // X.
                t.Origin = new XYZ(BoundingBox.Max.X + (d / 2), BoundingBox.Min.Y - (d / 2), BoundingBox.Min.Z - (d / 2));
                t.BasisZ = XYZ.BasisY;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("BACK"))
            {
                CropWidth = width + d;
                CropHeight = height + d;
                CropDepth = depth + d;

                // Looking along -Y, BasisX becomes Z cross (-Y) = +X, so the origin is placed at
                // min X and max Y.
                t.Origin = new XYZ(BoundingBox.Min.X - (d / 2), BoundingBox.Max.Y + (d / 2), BoundingBox.Min.Z - (d / 2));
                t.BasisZ = -XYZ.BasisY;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }

            // Min stays at zero and Max holds the crop sizes, so the whole box is expressed in the
            // transform's local frame.
            BoundingBoxXYZ SectionBox = new BoundingBoxXYZ();
            SectionBox.Transform = t;
            XYZ Min = new XYZ(0, 0, 0);
            XYZ Max = new XYZ(CropWidth, CropHeight, CropDepth);
            SectionBox.Min = Min;
            SectionBox.Max = Max;
            return SectionBox;
        }

        #endregion Param Sheet Creation

        #region ScopeBox Sheet Creation 

        /// <summary>
        /// Builds one sheet per scope box inside one VMTransaction, naming sheets, views and
        /// schedules after the scope box and filling each schedule with the elements of its
        /// category that lie inside the scope box.
        /// </summary>
        public static void CreateScopeBoxSheets(List<Element> ScopeBoxes, VDCSheetSettings Settings, Level Level)
        {
            FamilySymbol TitleBlock = Settings.GetTitleBlock();

            using (VMTransaction t = new VMTransaction("CREATE SHEETS", true))
            {
                t.StartProgressWindow("CREATING SHEETS", ScopeBoxes.Count, 1);

                try
                {
                    foreach (Element ScopeBox in ScopeBoxes)
                    {
                        // The scope box's Name is the base of the sheet number, so two scope boxes
                        // with the same name get different numbers through GetUnusedName.
                        ViewSheet Sheet = CreateSheet(ScopeBox.Name, TitleBlock.Id, Settings);
                        SheetOutline SheetOutline = new SheetOutline(Sheet);

                        foreach (VDCViewSetting ViewSetting in Settings.Views)
                        {
                            // Views get their crop from the scope box; no parameter filter is
                            // applied, unlike the package batch.
                            View View = CreateScopeBoxView(ScopeBox.Name, ViewSetting, ScopeBox, Level);
                            PlaceView(Sheet, SheetOutline, View, ViewSetting);
                        }

                        foreach (VDCScheduleSetting ScheduleSetting in Settings.Schedules)
                        {
                            ViewSchedule Schedule = CreateSchedule(ScopeBox.Name, ScheduleSetting);
                            // The schedule's category decides which elements are collected, so
                            // each schedule only receives elements it can list.
                            List<Element> Elements = GetCategoryInScopeBox(ScopeBox, Schedule.Definition.CategoryId);
                            // The elements found inside the box are tagged onto the schedule, just
                            // as package elements are in CreateParameterSheets.
                            VMParameters.SetVmScheduleParameter(Schedule, Elements);
                            PlaceSchedule(Sheet, SheetOutline, Schedule, ScheduleSetting);
                        }

                        t.Progress();
                    }

                    t.Commit();
                }
                catch (Exception e)
                {
                    t.Abort();
                    VMREVIT.HandleError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a view like CreateParameterView, but fits sections and detail views to the scope
        /// box's own edges, and then assigns the scope box to the view.
        /// </summary>
        public static View CreateScopeBoxView(string Name, VDCViewSetting ViewSetting, Element ScopeBox, Level Level)
        {
            List<string> OtherViewNames = ViewMethods.Get3dSectionAndPlanViews().Select(x => x.Name.ToUpper()).ToList();

            string ViewName = RevitMethods.GetUnusedName(Name, "", ViewSetting.Title, OtherViewNames);

            View View = null;

            if (ViewSetting.Type.Contains("3D"))
            {
                View = Create3DView(ViewSetting, null);
            }
            else if (ViewSetting.Type.Contains("SECTION"))
            {
                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.Section);

                // The crop box is read from the scope box geometry and rotated with it, rather
                // than built from an axis-aligned element bounding box.
                BoundingBoxXYZ SectionBox = GetSectionBoxFromScopeBox(ScopeBox, ViewSetting.Type);

                ViewSection ViewSection = ViewSection.CreateSection(VMREVIT.Document, ViewFamilyType.Id, SectionBox);
                View = ViewSection;
            }
            else if (ViewSetting.Type.Contains("DETAIL"))
            {
                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.Detail);

                BoundingBoxXYZ SectionBox = GetSectionBoxFromScopeBox(ScopeBox, ViewSetting.Type);

                ViewSection ViewSection = ViewSection.CreateDetail(VMREVIT.Document, ViewFamilyType.Id, SectionBox);
                View = ViewSection;
            }

            else if (ViewSetting.Type == "PLAN")
            {
                ViewFamilyType ViewFamilyType = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(ViewFamilyType))
                .Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan);

                ViewPlan ParentView = ViewPlan.Create(VMREVIT.Document, ViewFamilyType.Id, Level.Id);
                PlanViewRange ViewRange = ParentView.GetViewRange();
                ViewRange.SetLevelId(PlanViewPlane.TopClipPlane, PlanViewRange.LevelAbove);
                ViewRange.SetOffset(PlanViewPlane.TopClipPlane, Math.Max(ViewRange.GetOffset(PlanViewPlane.TopClipPlane), 0));
                ViewRange.SetLevelId(PlanViewPlane.CutPlane, PlanViewRange.LevelAbove);
                ViewRange.SetOffset(PlanViewPlane.CutPlane, 0);
                ParentView.SetViewRange(ViewRange);

                View = ParentView;

            }

            if (View == null)
            {
                return null;
            }

            View ViewTemplate = ViewSetting.GetViewTemplate();

            if (ViewTemplate != null)
            {
                View.ViewTemplateId = ViewTemplate.Id;
                VMREVIT.Document.Regenerate();
                View.Scale = ViewTemplate.Scale;

                if (ViewSetting.AssignTemplate == false)
                {
                    View.ViewTemplateId = ElementId.InvalidElementId;
                }
            }

            View.Name = ViewName;
            View.get_Parameter(BuiltInParameter.VIEW_DESCRIPTION)?.Set(ViewSetting.Title);
            // The scope box id is written to the view's scope box parameter; the null-conditional
            // call skips views that lack that parameter.
            View.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP)?.Set(ScopeBox.Id);
            VMREVIT.Document.Regenerate();

            foreach (EditableParameter Param in ViewSetting.Parameters)
            {
                Param.SetValueForElement(View);
            }
            return View;
        }

        /// <summary>
        /// Reads the scope box's horizontal edge lines and turns them into a section crop box:
        /// width and height come from two sides of the lower rectangle, depth is the vertical gap
        /// up to the next level of edges, and the box is rotated to match the scope box's angle in
        /// plan.
        /// </summary>
        public static BoundingBoxXYZ GetSectionBoxFromScopeBox(Element ScopeBox, string ViewType)
        {
            Autodesk.Revit.DB.Options Options = new Options();
            Options.ComputeReferences = false;
            GeometryElement Geo = ScopeBox.get_Geometry(Options);

            List<Autodesk.Revit.DB.Line> Lines = new List<Autodesk.Revit.DB.Line>();

            // Only geometry objects that are Lines are kept; other geometry objects are ignored.
            foreach (var line in Geo)
            {
                Line i = line as Autodesk.Revit.DB.Line;

                if (i != null)
                {
                    XYZ StartPoint = i.GetEndPoint(0);
                    XYZ EndPoint = i.GetEndPoint(1);

                    // The Z values are compared exactly, so only edges with identical end heights
                    // count as horizontal, and the vertical edges are dropped.
                    if (StartPoint.Z == EndPoint.Z)
                    {
                        Lines.Add(i);
                    }
                }
            }

            // Sorting by height puts the lower rectangle's four edges first, followed by the upper
            // ones.
            Lines = Lines.OrderBy(x => x.GetEndPoint(0).Z).ToList();

            // The four lowest horizontal edges are taken as the bottom rectangle.
            List<Autodesk.Revit.DB.Line> RectangleLines = Lines.Take(4).ToList();

            List<Curve> Curves = new List<Curve>(RectangleLines);
            // The curves are reordered in place by SortCurvesContiguous, and the fixed indices
            // below refer to that order.
            RevitMethods.SortCurvesContiguous(Curves);

            // The first two sorted curves are assumed to be adjacent sides, giving the crop's
            // width and height.
            double CropWidth = Curves[0].Length;
            double CropHeight = Curves[1].Length;
            // Lines[4] is the first edge above the bottom four, so at least five horizontal edges
            // are needed; with fewer, the index throws.
            double CropDepth = Lines[4].Origin.Z - Lines[0].Origin.Z;

            // The second side is taken from its end toward its start and normalized, so it can be
            // measured as a direction.
            XYZ Diff = (Curves[1].GetEndPoint(0) - Curves[1].GetEndPoint(1)).Normalize();
            // The angle from +Y to that direction is measured about +Z; when the side runs from
            // (0,5,0) to (0,0,0), Diff is (0,1,0) and the angle is 0, so no rotation is applied.
            double angle = XYZ.BasisY.AngleOnPlaneTo(Diff, XYZ.BasisZ);

            Transform t = Transform.Identity;

            if (ViewType.Contains("TOP"))
            {
                // The top view starts from a corner of the bottom rectangle and is lifted by
                // CropDepth, so it looks down from the top of the scope box.
                XYZ TopLeft = Curves[3].GetEndPoint(1);

                t.Origin = new XYZ(TopLeft.X, TopLeft.Y, TopLeft.Z + CropDepth);
                t.BasisZ = -XYZ.BasisZ;
                t.BasisY = -XYZ.BasisY;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("BOTTOM"))
            {
                // The other directions use a corner of the sorted rectangle as the origin, with
                // the same basis vectors as SectionBoxFromBoundingBox.
                t.Origin = Curves[1].GetEndPoint(1);
                t.BasisZ = XYZ.BasisZ;
                t.BasisY = -XYZ.BasisY;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("LEFT"))
            {
                t.Origin = Curves[1].GetEndPoint(1);
                t.BasisZ = XYZ.BasisX;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("RIGHT"))
            {
                t.Origin = Curves[0].GetEndPoint(0);
                t.BasisZ = -XYZ.BasisX;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("FRONT"))
            {
                t.Origin = Curves[2].GetEndPoint(1);
                t.BasisZ = XYZ.BasisY;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }
            else if (ViewType.Contains("BACK"))
            {
                t.Origin = Curves[0].GetEndPoint(1);
                t.BasisZ = -XYZ.BasisY;
                t.BasisY = XYZ.BasisZ;
                t.BasisX = t.BasisY.CrossProduct(t.BasisZ);
            }

            BoundingBoxXYZ SectionBox = new BoundingBoxXYZ();
            SectionBox.Transform = t;
            XYZ Min = new XYZ(0, 0, 0);
            XYZ Max = new XYZ(CropWidth, CropHeight, CropDepth);
            SectionBox.Min = Min;
            SectionBox.Max = Max;

            // The rotation is about the world Z axis through the box origin, applied after the base
            // transform, so the crop box turns with the scope box in plan.
            Transform r = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, SectionBox.Transform.Origin);
            SectionBox.Transform = r.Multiply(SectionBox.Transform);

            return SectionBox;
        }

        #endregion ScopeBox Sheet Creation

        #region Create View Filter

        /// <summary>
        /// Limits a view to one package: it reuses or creates a filter named "VM " plus the value
        /// that matches elements whose package parameter differs from the value, adds that filter
        /// to the view and hides what it matches.
        /// </summary>
        public static void ApplyParameterViewFilter(View View, PackageType PkgType, string ParameterValue)
        {
            // A view that keeps a template which controls filters takes no filter of its own, so
            // it is left as its template shows it.
            View ViewTemplate = VMREVIT.Document.GetElement(View.ViewTemplateId) as View;
            if (ViewTemplate != null && !ViewTemplate.GetNonControlledTemplateParameterIds().Contains(new ElementId(BuiltInParameter.VIS_GRAPHICS_FILTERS)))
            {
                return;
            }

            List<ParameterFilterElement> ParameterFilters = new FilteredElementCollector(VMREVIT.Document)
                          .OfClass(typeof(ParameterFilterElement))
                          .Cast<ParameterFilterElement>()
                          .ToList();

            // The filter is applied to every category that
            // VMParameters.GetSchedulableCategories(true) returns.
            CategorySet SchedulableCategories = VMParameters.GetSchedulableCategories(true);

            List<ElementId> CategoryIDs = new List<ElementId>();

            foreach (Category Cat in SchedulableCategories)
            {
                CategoryIDs.Add(Cat.Id);
            }

            // For the value "P-01" the filter is named "VM P-01"; a filter with that name in any
            // letter case is reused instead of a second one being created.
            string FilterName = "VM " + ParameterValue;

            // PkgType supplies the parameter whose value is compared.
            ElementId FieldId = PkgType.GetParameterElementId();

            IList<FilterRule> FilterRuleList = new List<FilterRule>();

            // The rule matches elements whose value is not the package number, so hiding the
            // filter leaves the package's own elements visible.
            FilterRule FilterRule = ParameterFilterRuleFactory.CreateNotEqualsRule(FieldId, ParameterValue);
            FilterRuleList.Add(FilterRule);

            IList<ElementFilter> FilterList = new List<ElementFilter>();
            ElementParameterFilter ParaFilter = new ElementParameterFilter(FilterRule);
            FilterList.Add(ParaFilter);

            // The OR holds only this one parameter filter, so it matches exactly what the rule
            // matches.
            LogicalOrFilter Filter = new LogicalOrFilter(FilterList);

            // An existing filter with this name gets its categories and rule replaced, so it
            // always reflects the current settings.
            ParameterFilterElement ParameterFilter = ParameterFilters.FirstOrDefault(x => x.Name.ToUpper() == FilterName.ToUpper());

            if (ParameterFilter != null)
            {
                ParameterFilter.SetCategories(CategoryIDs);
                ParameterFilter.SetElementFilter(Filter);
            }
            else
            {
                ParameterFilter = ParameterFilterElement.Create(VMREVIT.Document, FilterName, CategoryIDs, Filter);
            }

            // The filter is added to the view and then turned invisible there, which is what hides
            // the non-matching elements.
            View.AddFilter(ParameterFilter.Id);
            View.SetFilterVisibility(ParameterFilter.Id, false);

            VMREVIT.Document.Regenerate();
        }

        #endregion Create View Filter

        #region Create Schedule

        /// <summary>
        /// Lists a schedule's fields in definition order, skipping any index for which GetField
        /// returns null.
        /// </summary>
        public static List<ScheduleField> GetFields(this ViewSchedule Schedule)
        {
            List<ScheduleField> ScheduleFieldsList = new List<ScheduleField>();

            // The field count is read again on each pass of the loop.
            for (int i = 0; i < Schedule.Definition.GetFieldCount(); i++)
            {
                ScheduleField SF = Schedule.Definition.GetField(i);

                if (SF != null)
                {
                    ScheduleFieldsList.Add(SF);
                }
            }

            return ScheduleFieldsList;
        }

        /// <summary>
        /// Creates a schedule for an assembly from the setting's template, with a name made unique
        /// among that assembly's schedules and the setting's title written into the header; returns
        /// null when there is no template or its category id is null.
        /// </summary>
        public static ViewSchedule CreateAssemblySchedule(AssemblyInstance Assembly, VDCScheduleSetting ScheduleSetting)
        {
            ViewSchedule ScheduleTemplate = ScheduleSetting.GetScheduleTemplate();

            if (ScheduleTemplate == null)
            {
                return null;
            }

            if (ScheduleTemplate.Definition.CategoryId == null)
            {
                return null;
            }

            // Only the schedules that PackageMethods.GetSchedules returns for this assembly take
            // part in the name check.
            List<ViewSchedule> Schedules = PackageMethods.GetSchedules(Assembly);
            string ScheduleName = ScheduleSetting.Title;
            int i = 0;
            // When "PARTS" is taken the loop tries "PARTS 1", then "PARTS 2", and so on; the
            // comparison ignores case.
            while (Schedules.Any(x => x.Name.ToUpper() == ScheduleName.ToUpper()))
            {
                i += 1;
                ScheduleName = ScheduleSetting.Title + " " + i.ToString();
            }

            // The template's category and the template id are both passed to AssemblyViewUtils, so
            // the schedule is created against that template.
            ViewSchedule Schedule = AssemblyViewUtils.CreateSingleCategorySchedule(VMREVIT.Document, Assembly.Id, ScheduleTemplate.Definition.CategoryId, ScheduleTemplate.Id, false);

            Schedule.Name = ScheduleName;

            TableData TableData = Schedule.GetTableData();
            // The setting's title is written into row 0, column 0 of the header section, which
            // assumes the header has at least one cell.
            TableSectionData TableSectionBody = TableData.GetSectionData(SectionType.Header);
            TableSectionBody.SetCellText(0, 0, ScheduleSetting.Title);

            // The regenerate runs before the parameters are applied, as in the other creators.
            VMREVIT.Document.Regenerate();

            foreach (EditableParameter Param in ScheduleSetting.Parameters)
            {
                Param.SetValueForElement(Schedule);
            }
            return Schedule;
        }

        /// <summary>
        /// Creates a document-wide schedule in the template's category, names it from Name and the
        /// setting's title, takes its settings from the template for one regenerate, and then
        /// detaches the template; returns null when there is no template or its category id is
        /// null.
        /// </summary>
        public static ViewSchedule CreateSchedule(string Name, VDCScheduleSetting ScheduleSetting)
        {
            ViewSchedule ScheduleTemplate = ScheduleSetting.GetScheduleTemplate();

            if (ScheduleTemplate == null)
            {
                return null;
            }

            if (ScheduleTemplate.Definition.CategoryId == null)
            {
                return null;
            }

            string ScheduleTitle = ScheduleSetting.Title;

            // When the base name already equals the title, the title is not passed as a suffix, so
            // a package named "DOORS" with the title "DOORS" does not get "DOORS" added twice.
            if (Name == ScheduleTitle)
            {
                ScheduleTitle = "";
            }

            // Existing names are passed with their stored case, unlike the view-name lists, which
            // are upper-cased.
            List<string> OtherScheduleNames = ViewMethods.GetSchedules().Select(x => x.Name).ToList();
            string ScheduleName = RevitMethods.GetUnusedName(Name, "", ScheduleTitle, OtherScheduleNames);

            ViewSchedule Schedule = ViewSchedule.CreateSchedule(VMREVIT.Document, ScheduleTemplate.Definition.CategoryId);

            Schedule.Name = ScheduleName;

            // The template is assigned before the header is written and before the regenerate, so
            // the new schedule picks up the template's settings.
            Schedule.ViewTemplateId = ScheduleTemplate.Id;

            TableData TableData = Schedule.GetTableData();
            TableSectionData TableSectionBody = TableData.GetSectionData(SectionType.Header);
            TableSectionBody.SetCellText(0, 0, ScheduleSetting.Title);

            VMREVIT.Document.Regenerate();

            // The template link is cleared after the regenerate, so later changes such as the
            // filter added by SetVmScheduleParameter are not governed by the template.
            Schedule.ViewTemplateId = ElementId.InvalidElementId;

            foreach (EditableParameter Param in ScheduleSetting.Parameters)
            {
                Param.SetValueForElement(Schedule);
            }
            return Schedule;
        }

        #endregion Create Schedule

        #region Place Views & Schedules

        /// <summary>
        /// Drops the schedule on the sheet at the origin, measures it, and moves it so that the
        /// anchor point matching ScheduleSetting.Location lands on the same named point of the
        /// sheet outline, shifted by the offsets.
        /// </summary>
        public static void PlaceSchedule(ViewSheet Sheet, SheetOutline SheetOutline, ViewSchedule Schedule, VDCScheduleSetting ScheduleSetting)
        {
            // The instance starts at XYZ.Zero; its real position comes only from the move below.
            ScheduleSheetInstance ScheduleSheetInstance = ScheduleSheetInstance.Create(VMREVIT.Document, Sheet.Id, Schedule.Id, XYZ.Zero);
            // The regenerate is needed before get_BoundingBox, so that the box reflects the newly
            // placed instance.
            VMREVIT.Document.Regenerate();

            BoundingBoxXYZ BoundingBox = ScheduleSheetInstance.get_BoundingBox(Sheet);

            // Nine anchors are taken from the schedule's box on the sheet: four corners, four edge
            // midpoints and the centre, all flattened to Z = 0.
            XYZ SouthWest = new XYZ(BoundingBox.Min.X, BoundingBox.Min.Y, 0);
            XYZ NorthEast = new XYZ(BoundingBox.Max.X, BoundingBox.Max.Y, 0);
            XYZ NorthWest = new XYZ(BoundingBox.Min.X, BoundingBox.Max.Y, 0);
            XYZ SouthEast = new XYZ(BoundingBox.Max.X, BoundingBox.Min.Y, 0);
            XYZ Center = RevitMethods.Midpoint(SouthWest, NorthEast);
            XYZ North = new XYZ(Center.X, NorthWest.Y, 0);
            XYZ South = new XYZ(Center.X, SouthWest.Y, 0);
            XYZ East = RevitMethods.Midpoint(NorthEast, SouthEast);
            XYZ West = RevitMethods.Midpoint(NorthWest, SouthWest);

            // Location strings are matched exactly; any other value, including null or an empty
            // string, falls to the centre branch.
            if (ScheduleSetting.Location == "TOP LEFT")
            {
                // The offsets are divided by 12 before use: with TopLeft at (1,2), an XOffset of 6
                // and a YOffset of -12, the target is (1.5, 1.0).
                XYZ TargetPoint1 = new XYZ(SheetOutline.TopLeft.X + ScheduleSetting.XOffset / 12, SheetOutline.TopLeft.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(NorthWest, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "TOP RIGHT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.TopRight.X + ScheduleSetting.XOffset / 12, SheetOutline.TopRight.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(NorthEast, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "BOTTOM LEFT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.BottomLeft.X + ScheduleSetting.XOffset / 12, SheetOutline.BottomLeft.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(SouthWest, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "BOTTOM RIGHT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.BottomRight.X + ScheduleSetting.XOffset / 12, SheetOutline.BottomRight.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(SouthEast, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "TOP")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Top.X + ScheduleSetting.XOffset / 12, SheetOutline.Top.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(North, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "BOTTOM")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Bottom.X + ScheduleSetting.XOffset / 12, SheetOutline.Bottom.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(South, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "LEFT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Left.X + ScheduleSetting.XOffset / 12, SheetOutline.Left.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(West, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else if (ScheduleSetting.Location == "RIGHT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Right.X + ScheduleSetting.XOffset / 12, SheetOutline.Right.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(East, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
            else
            {
                // In the fallback the schedule's centre is aligned to the outline's centre, plus
                // the offsets.
                XYZ TargetPoint1 = new XYZ(SheetOutline.Center.X + ScheduleSetting.XOffset / 12, SheetOutline.Center.Y + ScheduleSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(Center, TargetPoint1);
                ScheduleSheetInstance.Location.Move(MoveVector);
            }
        }

        /// <summary>
        /// Places the view in a viewport, applies the setting's viewport type, and moves the
        /// viewport so its chosen anchor meets the matching outline point plus offsets, using the
        /// same rules as PlaceSchedule.
        /// </summary>
        public static void PlaceView(ViewSheet Sheet, SheetOutline SheetOutline, View View, VDCViewSetting ViewSetting)
        {
            // When Viewport.Create returns null, the method stops and nothing is placed.
            Autodesk.Revit.DB.Viewport Viewport = Autodesk.Revit.DB.Viewport.Create(VMREVIT.Document, Sheet.Id, View.Id, XYZ.Zero);

            if (Viewport == null)
            {
                return;
            }

            // The viewport type is changed before the outline is measured, because the type can
            // change the box's size.
            ElementType ViewportType = ViewSetting.GetViewportType();

            if (ViewportType != null)
            {
                Viewport.ChangeTypeId(ViewportType.Id);
            }

            // The regenerate makes GetBoxOutline return the box after creation and the type
            // change.
            VMREVIT.Document.Regenerate();

            // GetBoxOutline gives the viewport's box on the sheet, and the nine anchors are
            // computed from it as in PlaceSchedule.
            Outline Outline = Viewport.GetBoxOutline();

            XYZ SouthWest = new XYZ(Outline.MinimumPoint.X, Outline.MinimumPoint.Y, 0);
            XYZ NorthEast = new XYZ(Outline.MaximumPoint.X, Outline.MaximumPoint.Y, 0);
            XYZ NorthWest = new XYZ(Outline.MinimumPoint.X, Outline.MaximumPoint.Y, 0);
            XYZ SouthEast = new XYZ(Outline.MaximumPoint.X, Outline.MinimumPoint.Y, 0);
            XYZ Center = RevitMethods.Midpoint(SouthWest, NorthEast);
            XYZ North = new XYZ(Center.X, NorthWest.Y, 0);
            XYZ South = new XYZ(Center.X, SouthWest.Y, 0);
            XYZ East = RevitMethods.Midpoint(NorthEast, SouthEast);
            XYZ West = RevitMethods.Midpoint(NorthWest, SouthWest);

            // The location strings and the fallback to the centre are the same as in
            // PlaceSchedule; only the order of the LEFT and RIGHT tests differs, which does not
            // change any result.
            if (ViewSetting.Location == "TOP LEFT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.TopLeft.X + ViewSetting.XOffset / 12, SheetOutline.TopLeft.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(NorthWest, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "TOP RIGHT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.TopRight.X + ViewSetting.XOffset / 12, SheetOutline.TopRight.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(NorthEast, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "BOTTOM LEFT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.BottomLeft.X + ViewSetting.XOffset / 12, SheetOutline.BottomLeft.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(SouthWest, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "BOTTOM RIGHT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.BottomRight.X + ViewSetting.XOffset / 12, SheetOutline.BottomRight.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(SouthEast, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "TOP")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Top.X + ViewSetting.XOffset / 12, SheetOutline.Top.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(North, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "BOTTOM")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Bottom.X + ViewSetting.XOffset / 12, SheetOutline.Bottom.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(South, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "RIGHT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Right.X + ViewSetting.XOffset / 12, SheetOutline.Right.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(East, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else if (ViewSetting.Location == "LEFT")
            {
                XYZ TargetPoint1 = new XYZ(SheetOutline.Left.X + ViewSetting.XOffset / 12, SheetOutline.Left.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(West, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
            else
            {
                // The centre of the viewport box is aligned to the outline's centre, plus the
                // offsets scaled by 1/12.
                XYZ TargetPoint1 = new XYZ(SheetOutline.Center.X + ViewSetting.XOffset / 12, SheetOutline.Center.Y + ViewSetting.YOffset / 12, 0);
                XYZ MoveVector = RevitMethods.VectorTo(Center, TargetPoint1);
                Viewport.Location.Move(MoveVector);
            }
        }

        #endregion

        #region Scope Box Geometry

        /// <summary>
        /// Rebuilds the scope box as a solid: the bottom rectangle of its horizontal edges is
        /// extruded upward by the height gap to the next edges, using the same edge reading as
        /// GetSectionBoxFromScopeBox.
        /// </summary>
        public static Solid GetScopeSolid(Element ScopeBox)
        {
            Autodesk.Revit.DB.Options Options = new Options();
            Options.ComputeReferences = false;
            GeometryElement Geo = ScopeBox.get_Geometry(Options);

            List<Autodesk.Revit.DB.Line> Lines = new List<Autodesk.Revit.DB.Line>();

            foreach (var line in Geo)
            {
                Line i = line as Line;

                if (i != null)
                {
                    XYZ StartPoint = i.GetEndPoint(0);
                    XYZ EndPoint = i.GetEndPoint(1);

                    if (StartPoint.Z == EndPoint.Z)
                    {
                        Lines.Add(i);
                    }
                }
            }

            // The edges are sorted by height so the bottom rectangle comes first.
            Lines = Lines.OrderBy(x => x.GetEndPoint(0).Z).ToList();

            List<Autodesk.Revit.DB.Line> RectangleLines = Lines.Take(4).ToList();

            // The extrusion height is the Z gap between the first edge above the rectangle and the
            // rectangle itself, so at least five horizontal edges are needed.
            double CropDepth = Lines[4].Origin.Z - Lines[0].Origin.Z;

            List<Autodesk.Revit.DB.Curve> Curves = new List<Curve>(RectangleLines);
            RevitMethods.SortCurvesContiguous(Curves);

            // CurveLoop.Create needs the curves joined end to end, which is why they are sorted
            // contiguously first.
            CurveLoop ScopeBoxCurves = CurveLoop.Create(Curves);

            // The extrusion goes in +Z from the rectangle's plane, so the solid spans from the
            // bottom of the scope box to its top.
            Solid ScopeBoxSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { ScopeBoxCurves }, XYZ.BasisZ, CropDepth);

            return ScopeBoxSolid;
        }

        /// <summary>
        /// Returns non-type elements of one category whose representative point lies inside the
        /// scope box solid; elements with no point are skipped.
        /// </summary>
        public static List<Element> GetCategoryInScopeBox(Element ScopeBox, ElementId CategoryID)
        {
            List<Element> Output = new List<Element>();

            ElementCategoryFilter CatFilter = new ElementCategoryFilter(CategoryID);

            // ElementType objects are removed so only placed instances are tested.
            List<Element> ElementsToCheck = new FilteredElementCollector(VMREVIT.Document)
                .WherePasses(CatFilter)
                .Where(x => !(x is ElementType)).ToList();

            // The solid is built once and reused for every element.
            Solid ScopeSolid = GetScopeSolid(ScopeBox);

            foreach (Element Element in ElementsToCheck)
            {
                XYZ Location = null;

                // A point location is used as is; a curve location is reduced to its midpoint.
                if (Element.Location != null)
                {
                    LocationPoint LP = Element.Location as LocationPoint;

                    if (LP != null)
                    {
                        Location = LP.Point;
                    }
                    else
                    {
                        LocationCurve LC = Element.Location as LocationCurve;

                        if (LC != null)
                        {
                            // Evaluate with normalized true takes a fraction of the curve, so
                            // 0.5 gives the midpoint.
                            Location = LC.Curve.Evaluate(0.5, true);
                        }
                    }
                }

                if (Location == null)
                {
                    // When there is no point or curve location, the centre of the element's model
                    // bounding box is used; passing null asks for the box without reference to a
                    // view.
                    BoundingBoxXYZ BoundingBox = Element.get_BoundingBox(null);

                    if (BoundingBox != null)
                    {
                        Location = RevitMethods.Midpoint(BoundingBox.Min, BoundingBox.Max);
                    }
                }

                if (Location != null)
                {
                    // Only the single representative point is tested, so an element that crosses
                    // the scope box counts only if that point lies inside.
                    if (RevitMethods.IsPointInSolid(ScopeSolid, Location))
                    {
                        Output.Add(Element);
                    }
                }
            }

            return Output;
        }

        #endregion Scope Box Geometry

        #region Visualize Tools

        /// <summary>
        /// Treats a view as graphical when GetFilters runs without throwing; any exception makes it
        /// non-graphical.
        /// </summary>
        public static bool IsGraphicalView(this View View)
        {
            try
            {
                View.GetFilters();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets overrides on the given elements in the active view by applying a default
        /// OverrideGraphicSettings.
        /// </summary>
        public static void ClearElementOverridesForActiveView(List<Element> Elements)
        {
            View View = VMREVIT.Document.ActiveView;
            // A freshly constructed OverrideGraphicSettings holds no overrides, so applying it
            // clears any existing ones.
            OverrideGraphicSettings CurrentSettings = new OverrideGraphicSettings();

            foreach (var Element in Elements)
            {
                try
                {
                    View.SetElementOverrides(Element.Id, CurrentSettings);
                }
                catch (Exception)
                {
                    // The first failure stops the loop, so elements after it in the list keep
                    // their overrides.
                    break;
                }
            }
        }

        /// <summary>
        /// Colours, fills and/or hides the elements in the active view using one colour from
        /// Rainbow.NextColor for the whole call; does nothing when no option is on or the list is
        /// empty.
        /// </summary>
        public static void SetGraphicsOverride(List<Element> Elements, bool LineColor, bool FillColor, bool Hide)
        {
            if (!LineColor && !FillColor && !Hide)
            {
                return;
            }

            if (Elements.Count < 1)
            {
                return;
            }

            // One colour is taken per call, so every element in this call shares it and the next
            // call gets the next colour.
            Autodesk.Revit.DB.Color color = Rainbow.NextColor();

            OverrideGraphicSettings settings = new OverrideGraphicSettings();

            if (LineColor)
            {
                settings.SetProjectionLineColor(color);
            }

            if (FillColor)
            {
                // The first fill pattern whose pattern is a solid fill is used; if there is none,
                // the fill is skipped, but the line colour still applies.
                FillPatternElement SolidFillElement = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .FirstOrDefault(x => x.GetFillPattern().IsSolidFill);

                if (SolidFillElement != null)
                {
                    settings.SetSurfaceForegroundPatternColor(color);
                    settings.SetSurfaceForegroundPatternId(SolidFillElement.Id);
                }
            }

            // Hiding and overriding are independent, so a hidden element can also receive the
            // colour override.
            if (Hide)
            {
                VMREVIT.Document.ActiveView.HideElements(Elements.Select(x => x.Id).ToList());
            }

            // With only Hide on, no overrides are written.
            if (LineColor || FillColor)
            {
                foreach (Element Element in Elements)
                {
                    VMREVIT.Document.ActiveView.SetElementOverrides(Element.Id, settings);
                }
            }
        }

        /// <summary>
        /// Works like SetGraphicsOverride with a fixed pure red colour and no hide option.
        /// </summary>
        public static void SetRed(List<Element> Elements, bool LineColor, bool FillColor)
        {
            if (!LineColor && !FillColor)
            {
                return;
            }

            if (Elements.Count < 1)
            {
                return;
            }

            // RGB 255, 0, 0 gives pure red.
            Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color(255, 0, 0);

            OverrideGraphicSettings settings = new OverrideGraphicSettings();

            if (LineColor)
            {
                settings.SetProjectionLineColor(color);
            }

            if (FillColor)
            {
                FillPatternElement SolidFillElement = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .FirstOrDefault(x => x.GetFillPattern().IsSolidFill);

                if (SolidFillElement != null)
                {
                    settings.SetSurfaceForegroundPatternColor(color);
                    settings.SetSurfaceForegroundPatternId(SolidFillElement.Id);
                }
            }

            foreach (Element Element in Elements)
            {
                VMREVIT.Document.ActiveView.SetElementOverrides(Element.Id, settings);
            }
        }

        /// <summary>
        /// Unhides every non-type element that is hidden in the active view.
        /// </summary>
        public static void UnhideAll()
        {
            // Every non-type element in the document is tested against the active view, not only
            // the elements visible there.
            List<ElementId> HiddenElements = new FilteredElementCollector(VMREVIT.Document)
                .WhereElementIsNotElementType()
                .Where(x => x.IsHidden(VMREVIT.Document.ActiveView))
                .Select(x => x.Id).ToList();

            // Returning early means UnhideElements is only called with at least one id.
            if (HiddenElements.Count < 1)
            {
                return;
            }

            VMREVIT.Document.ActiveView.UnhideElements(HiddenElements);
        }

        #endregion Visualize Tools
    }
}

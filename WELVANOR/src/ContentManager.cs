/*
 * Supplies Revit content from resources embedded in the add-in: tag families, schedule templates,
 * a "VM PACKAGE" view template and families copied from a content project. Tag families come from
 * WPF pack resources under a folder named for VMREVIT.Year, while the content project is a
 * year-keyed byte resource. In both cases the bytes are written to a file in the user's Documents
 * folder, loaded or opened from there, and the file is deleted afterwards. The Copy methods open
 * the content project, copy matching elements into VMREVIT.Document with ElementTransformUtils,
 * and close the content project without saving. The Load methods check the current document first
 * and wrap the copy in a VMTransaction only when something is missing, since Revit only allows
 * changes to a document inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using System.IO;
using System.Windows.Resources;
using System.Windows;

namespace WELVANOR
{
    public static class ContentManager
    {
        #region HELPERS

        #region LOAD FAMILY FROM BYTE ARRAY

        /// <summary>
        /// Writes the bytes to "&lt;Documents&gt;\&lt;FamilyName&gt;.RFA" and loads that file
        /// through FamilyExtensions.LoadFamily. Returns the family's first type, activated if
        /// needed, or null if no family, no type id or no FamilySymbol comes back.
        /// </summary>
        private static FamilySymbol LoadFamilyFromBytes(string FamilyName, BuiltInCategory BIC, byte[] Bytes)
        {
            // The file name comes straight from FamilyName, so "VM DUCT TAG" is written as "VM
            // DUCT TAG.RFA", and any existing file with that name is overwritten.
            var FilePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\" + FamilyName + ".RFA";
            File.WriteAllBytes(FilePath, Bytes);
            var Family = FamilyExtensions.LoadFamily(FilePath);
            // The delete runs right after the load call returns, so the file is removed whether or
            // not a family was loaded.
            File.Delete(FilePath);

            if (Family == null)
            {
                //failed to load family
                return null;
            }

            // Only the first id that GetFamilySymbolIds lists is used, so a family with several
            // types gives back just one of them. An empty set gives null.
            var FirstTypeId = Family.GetFamilySymbolIds().FirstOrDefault();
            if (FirstTypeId == null)
            {
                //could not find family symbol
                return null;
            }

            var Element = VMREVIT.Document.GetElement(FirstTypeId);
            FamilySymbol FamilySymbol = Element as FamilySymbol;
            if (FamilySymbol == null)
            {
                return null;
            }

            // Revit needs a symbol to be active before instances of it can be placed. The
            // regenerate then brings the document up to date after the activation.
            if (FamilySymbol.IsActive == false)
            {
                FamilySymbol.Activate();
                VMREVIT.Document.Regenerate();
            }

            return FamilySymbol;
        }

        #endregion

        #region GET RESOURCE AS BYTE ARRAY

        /// <summary>
        /// Returns the resource's whole content as one array, or null when GetResourceStream
        /// returns null.
        /// </summary>
        private static byte[] GetResourceAsByteArray(Uri URI)
        {
            StreamResourceInfo RSI = System.Windows.Application.GetResourceStream(URI);

            if (RSI == null)
            {
                return null;
            }

            // The stream is declared as a Stream but created as a MemoryStream, which is why the
            // cast to MemoryStream for ToArray holds.
            using (Stream s = new MemoryStream())
            {
                RSI.Stream.CopyTo(s);
                return ((MemoryStream)s).ToArray();
            }
        }
        #endregion

        #region GET CONTENT PROJECT BYTES

        /// <summary>
        /// Maps VMREVIT.Year to the embedded content project for "2022" through "2026". Any other
        /// value gives null, and every caller then returns without doing anything.
        /// </summary>
        private static byte[] GetContentProjectBytes()
        {
            if (VMREVIT.Year == "2022")
            {
                return WELVANOR.Properties.Resources.VM_CONTENT_2022;
            }

            if (VMREVIT.Year == "2023")
            {
                return WELVANOR.Properties.Resources.VM_CONTENT_2023;
            }

            if (VMREVIT.Year == "2024")
            {
                return WELVANOR.Properties.Resources.VM_CONTENT_2024;
            }
            if (VMREVIT.Year == "2025")
            {
                return WELVANOR.Properties.Resources.VM_CONTENT_2025;
            }
            if (VMREVIT.Year == "2026")
            {
                return WELVANOR.Properties.Resources.VM_CONTENT_2026;
            }
            return null;
        }

        #endregion

        #endregion

        #region TAGS

        #region LOAD VM TAG FAMILIES

        /// <summary>
        /// Builds a relative pack URI under the year's tags folder. For example, Year "2024" with
        /// name "VM DUCT TAG" gives "/WELVANOR;COMPONENT/RESOURCES/TAGS 2024/VM DUCT TAG.RFA". A
        /// missing resource loads nothing, and the returned symbol is discarded, so callers must
        /// look the family up again.
        /// </summary>
        private static void LoadVmTagFamily(string TagFamilyName, BuiltInCategory BIC)
        {
            var URI = new Uri("/WELVANOR;COMPONENT/RESOURCES/TAGS " + VMREVIT.Year + @"/" + TagFamilyName + ".RFA", UriKind.Relative);
            byte[] bytes = GetResourceAsByteArray(URI);
            if (bytes != null)
            {
                LoadFamilyFromBytes(TagFamilyName, BIC, bytes);
            }
        }

        #endregion

        #region GET FAB TAG ID FOR PART

        /// <summary>
        /// Picks the tag category that matches the part's category: ductwork, hanger, pipework or
        /// containment tags. TagSpec.Type is used as the tag family name. Parts of any other
        /// category get null.
        /// </summary>
        public static ElementId GetFabTagIdForPart(FabricationPart Part, WELVANORTagSpec TagSpec, bool CreateTransactionIfNeeded)
        {
            string VmTagFamilyName;
            VmTagFamilyName = TagSpec.Type;

            // The category id's numeric value is compared with the built-in category enum cast to
            // long.
            if (Part.Category.Id.Value == (long)BuiltInCategory.OST_FabricationDuctwork)
            {
                var FabTagSymbolID = GetFabTagSymbolID(VmTagFamilyName, BuiltInCategory.OST_FabricationDuctworkTags, CreateTransactionIfNeeded);
                return FabTagSymbolID;
            }
            if (Part.Category.Id.Value == (long)BuiltInCategory.OST_FabricationHangers)
            {
                var FabTagSymbolID = GetFabTagSymbolID(VmTagFamilyName, BuiltInCategory.OST_FabricationHangerTags, CreateTransactionIfNeeded);
                return FabTagSymbolID;
            }
            if (Part.Category.Id.Value == (long)BuiltInCategory.OST_FabricationPipework)
            {
                var FabTagSymbolID = GetFabTagSymbolID(VmTagFamilyName, BuiltInCategory.OST_FabricationPipeworkTags, CreateTransactionIfNeeded);
                return FabTagSymbolID;
            }
            if (Part.Category.Id.Value == (long)BuiltInCategory.OST_FabricationContainment)
            {
                var FabTagSymbolID = GetFabTagSymbolID(VmTagFamilyName, BuiltInCategory.OST_FabricationContainmentTags, CreateTransactionIfNeeded);
                return FabTagSymbolID;
            }
            return null;
        }

        #endregion

        #region GET FAB TAG SYMBOL ID

        /// <summary>
        /// Looks for a family with this name in this category. If none is found and the name begins
        /// with "VM", it loads the family from the embedded resources and searches again. Returns
        /// the family's first type id, or null.
        /// </summary>
        public static ElementId GetFabTagSymbolID(string TagFamilyName, BuiltInCategory Category, bool CreateTransactionIfNeeded)
        {
            var TagFamily = FamilyExtensions.GetFamily(TagFamilyName, Category);

            if (TagFamily == null)
            {
                // StartsWith here is case-sensitive, so a name beginning "vm" is never loaded and
                // returns null when it is absent.
                if (TagFamilyName.StartsWith("VM"))
                {
                    // Passing true opens and commits a separate VMTransaction. Passing false uses
                    // a SubTransaction, which Revit only allows inside a transaction that is
                    // already open, so callers passing false must have one running.
                    if (CreateTransactionIfNeeded == true)
                    {
                        using (VMTransaction t = new VMTransaction("LOAD " + TagFamilyName))
                        {
                            LoadVmTagFamily(TagFamilyName, Category);
                            t.Commit();
                        }
                    }
                    else
                    {
                        using (SubTransaction t = new SubTransaction(VMREVIT.Document))
                        {
                            t.Start();
                            LoadVmTagFamily(TagFamilyName, Category);
                            t.Commit();
                        }
                    }
                    // A second lookup is needed because LoadVmTagFamily returns nothing to its
                    // caller.
                    TagFamily = FamilyExtensions.GetFamily(TagFamilyName, Category);
                }
            }

            if (TagFamily != null)
            {
                // Gives null when the family has no types.
                var FabTagSymbolID = TagFamily.GetFamilySymbolIds().FirstOrDefault();
                return FabTagSymbolID;
            }

            return null;
        }

        #endregion

        #endregion

        #region SCHEDULES

        #region COPY SCHEDULE TEMPLATES

        /// <summary>
        /// Passed to CopyPasteOptions to answer Revit's duplicate-type question in code. When a
        /// copied type's name already exists, the destination's type is kept and the incoming one
        /// is not used.
        /// </summary>
        private class HideAndAcceptDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
        {
            public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
            {
                return DuplicateTypeAction.UseDestinationTypes;
            }
        }

        /// <summary>
        /// Copies each requested schedule template that the current document lacks from the content
        /// project, through the temporary file "&lt;Documents&gt;\VM CONTENT.RVT". The caller must
        /// have a transaction open.
        /// </summary>
        public static void CopyScheduleTemplates(List<string> ScheduleNames)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\VM CONTENT.RVT";
            byte[] bytes = GetContentProjectBytes();
            if (bytes == null)
            {
                return;
            }
            File.WriteAllBytes(path, bytes);
            var ContentDoc = VMREVIT.Document.Application.OpenDocumentFile(path);
            var CurrentDocumentScheduleTemplateNames = ViewMethods.GetScheduleTemplateNames();
            var ScheduleTemplates = new FilteredElementCollector(ContentDoc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(x => x.IsTemplate).ToList();
            // Names already present in the current document are dropped, so their templates are
            // not copied again. Matching against the content project below upper-cases both sides.
            var ScheduleNamesToCopy = ScheduleNames.Where(x => CurrentDocumentScheduleTemplateNames.Contains(x) == false).ToList();
            var ScheduleIDsToCopy = new List<ElementId>();

            foreach (var ScheduleNameToCopy in ScheduleNamesToCopy)
            {
                // For example, "vm pipe schedule" matches a content template named "VM PIPE
                // SCHEDULE". Names with no template in the content project are skipped without
                // notice.
                var ScheduleToCopy = ScheduleTemplates.FirstOrDefault(x => x.Name.ToUpper() == ScheduleNameToCopy.ToUpper());
                if (ScheduleToCopy != null)
                {
                    ScheduleIDsToCopy.Add(ScheduleToCopy.Id);
                }
            }

            // When nothing matched, the copy is skipped, but the content project is still closed
            // and the file deleted.
            if (ScheduleIDsToCopy.Count > 0)
            {
                var opt = new CopyPasteOptions();
                opt.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                ElementTransformUtils.CopyElements(ContentDoc, ScheduleIDsToCopy, VMREVIT.Document, Transform.Identity, opt);
            }
            // Passing false closes the content project without saving, so nothing done to it
            // persists.
            ContentDoc.Close(false);
            File.Delete(path);
        }

        #endregion

        #region GET SCHEDULE TEMPLATES

        /// <summary>
        /// Returns the first schedule template in the current document whose name matches ignoring
        /// case and that is a plain category schedule: it has a category and is neither a material
        /// takeoff nor a key schedule. Returns null if there is none.
        /// </summary>
        public static ViewSchedule GetScheduleTemplate(string TemplateName)
        {
            var Schedule = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .Where(x => x.IsTemplate == true && x.Definition.CategoryId != ElementId.InvalidElementId && x.Definition.IsMaterialTakeoff == false && x.Definition.IsKeySchedule == false)
                .FirstOrDefault(x => x.Name.ToUpper() == TemplateName.ToUpper());
            return Schedule;
        }

        #endregion

        #region LOAD SCHEDULE TEMPLATES

        /// <summary>
        /// Opens a transaction only when at least one listed template is missing.
        /// CopyScheduleTemplates then copies just the missing ones, so if six of the seven exist,
        /// only the seventh is copied.
        /// </summary>
        public static void LoadScheduleTemplates()
        {
            var ExistingTemplateNames = ViewMethods.GetScheduleTemplateNames();
            var ScheduleTemplateNames = GetContentScheduleNames();
            var Exists = ScheduleTemplateNames.Any(x => ExistingTemplateNames.Contains(x) == false);
            if (Exists == true)
            {
                using (VMTransaction t = new VMTransaction("LOAD SCHEDULE TEMPLATES"))
                {
                    CopyScheduleTemplates(ScheduleTemplateNames);
                    t.Commit();
                }
            }
        }

        #endregion

        #region GET CONTENT SCHEDULE NAMES

        /// <summary>
        /// Returns a new list on each call, holding the seven fixed template names.
        /// </summary>
        public static List<string> GetContentScheduleNames()
        {
            var Names = new List<string>();

            Names.Add("VM DUCT SCHEDULE");
            Names.Add("VM DUCT FAB SCHEDULE");
            Names.Add("VM DUCT QC SCHEDULE");
            Names.Add("VM DUCT DATA SCHEDULE");
            Names.Add("VM PIPE SCHEDULE");
            Names.Add("VM PIPE QC SCHEDULE");
            Names.Add("VM PIPE DATA SCHEDULE");

            return Names;
        }

        #endregion

        #endregion

        #region VIEWS

        #region COPY VIEW TEMPLATES

        /// <summary>
        /// Follows the same temporary-file pattern as CopyScheduleTemplates, but copies the single
        /// view template whose upper-cased name is "VM PACKAGE". The caller must have a transaction
        /// open.
        /// </summary>
        public static void CopyVmPackageViewTemplate()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\VM CONTENT.RVT";
            byte[] bytes = GetContentProjectBytes();
            if (bytes == null)
            {
                return;
            }
            File.WriteAllBytes(path, bytes);
            var ContentDoc = VMREVIT.Document.Application.OpenDocumentFile(path);
            var CurrentDocumentViewTemplateNames = ViewMethods.GetViewTemplateNames();
            var ViewTemplates = new FilteredElementCollector(ContentDoc).OfClass(typeof(View)).Cast<View>().Where(x => x.IsTemplate).ToList();

            var ViewToCopy = ViewTemplates.FirstOrDefault(x => x.Name.ToUpper() == "VM PACKAGE");
            if (ViewToCopy == null)
            {
                return;
            }

            var ViewIDsToCopy = new List<ElementId>() { ViewToCopy.Id };

            if (ViewIDsToCopy.Count > 0)
            {
                var opt = new CopyPasteOptions();
                opt.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
                ElementTransformUtils.CopyElements(ContentDoc, ViewIDsToCopy, VMREVIT.Document, Transform.Identity, opt);
            }
            ContentDoc.Close(false);
            File.Delete(path);
        }

        #endregion

        #region LOAD VIEW TEMPLATES

        /// <summary>
        /// Copies the template only when the document's view template names do not contain the
        /// exact string "VM PACKAGE".
        /// </summary>
        public static void LoadVmPackageViewTemplate()
        {
            var ExistingTemplateNames = ViewMethods.GetViewTemplateNames();
            if (ExistingTemplateNames.Contains("VM PACKAGE") == false)
            {
                using (VMTransaction t = new VMTransaction("LOAD VIEW TEMPLATES"))
                {
                    CopyVmPackageViewTemplate();
                    t.Commit();
                }
            }



        }

        #endregion

        #region COPY FAMILY FROM TEMPLATE

        /// <summary>
        /// Copies the family whose name equals FamilyName exactly, case included, together with all
        /// its types, from the content project into the current document. Like the other copy
        /// methods, it needs an open transaction.
        /// </summary>
        public static void LoadFamilyFromContent(string FamilyName)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\VM CONTENT.RVT";
            byte[] bytes = GetContentProjectBytes();
            if (bytes == null)
            {
                return;
            }
            File.WriteAllBytes(path, bytes);
            var ContentDoc = VMREVIT.Document.Application.OpenDocumentFile(path);

            var Collector = new FilteredElementCollector(ContentDoc).OfClass(typeof(Family));
            Family family = Collector.FirstOrDefault(e => e.Name.Equals(FamilyName)) as Family;

            //Setup Elements to copy
            var Ids = new List<ElementId>();
            // The family id and each of its type ids are gathered into one list, so the types are
            // copied along with the family.
            Ids.Add(family.Id);
            foreach (var Id in family.GetFamilySymbolIds())
            {
                Ids.Add(Id);
            }

            var opt = new CopyPasteOptions();
            opt.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());
            ElementTransformUtils.CopyElements(ContentDoc, Ids, VMREVIT.Document, Transform.Identity, opt);

            ContentDoc.Close(false);
            File.Delete(path);
        }

        #endregion

        #endregion


    }
}

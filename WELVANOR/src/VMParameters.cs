/*
 * Defines the VM shared parameters on MEP and fabrication elements and fills them in from element
 * and fabrication data. Each Vm* factory returns a new VMParameter built from a name, a GUID, a
 * spec type, a category set and a flag. The Initialize methods gather these factories, create any
 * missing shared parameters and repair their category bindings, each in its own transaction;
 * before that, they delete VM custom-data parameters that no longer match a loaded definition.
 * UpdateAllMepElements and UpdateWorksetElements collect elements, wrap them as MepElement and
 * hand them to AutoParameter, which runs a parameter pass and then a point pass inside the
 * caller's transaction. The schedule methods keep a semicolon-separated list of bracketed,
 * upper-case schedule names in VM SCHEDULE and filter each schedule on its own token.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR
{
    /// <summary>
    /// Static catalogue and updater with no fields of its own. Every factory call builds a new
    /// VMParameter and a new CategorySet from the current document, so nothing is cached between
    /// calls.
    /// </summary>
    public static class VMParameters
    {
        #region INITIALIZE PARAMETERS
        /// <summary>
        /// Registers every non-point VM parameter plus one per loaded custom-data definition, then
        /// brings the document in line with that list. Nothing happens in family documents. A
        /// transaction opens only when at least one parameter needs work, so a document that is
        /// already up to date gets no new undo entries.
        /// </summary>
        public static void InitializeVmParameters()
        {
            if (VMREVIT.Document.IsFamilyDocument) { return; }

            List<VMParameter> VmParameterList = new List<VMParameter>();

            //MEP ELEMENT PARAMETERS
            VmParameterList.Add(VmAlias());
            // Each call below builds a new VMParameter together with a new category set for it.
            VmParameterList.Add(VmAncillaries());
            VmParameterList.Add(VmAngle());
            VmParameterList.Add(VmBearingLength());
            VmParameterList.Add(VmBoughtOut());
            VmParameterList.Add(VmC1Height());
            VmParameterList.Add(VmC1Shape());
            VmParameterList.Add(VmC1Size());
            VmParameterList.Add(VmC1Type());
            VmParameterList.Add(VmC1Width());
            VmParameterList.Add(VmC2Height());
            VmParameterList.Add(VmC2Shape());
            VmParameterList.Add(VmC2Size());
            VmParameterList.Add(VmC2Type());
            VmParameterList.Add(VmC2Width());
            VmParameterList.Add(VmC3Height());
            VmParameterList.Add(VmC3Shape());
            VmParameterList.Add(VmC3Size());
            VmParameterList.Add(VmC3Type());
            VmParameterList.Add(VmC3Width());
            VmParameterList.Add(VmC4Height());
            VmParameterList.Add(VmC4Shape());
            VmParameterList.Add(VmC4Size());
            VmParameterList.Add(VmC4Type());
            VmParameterList.Add(VmC4Width());
            VmParameterList.Add(VmCenterLineLength());
            VmParameterList.Add(VmRadiusCenter());
            VmParameterList.Add(VmCID());
            VmParameterList.Add(VmConnectorCount());
            VmParameterList.Add(VmConnectorPerimeter());
            VmParameterList.Add(VmData());
            VmParameterList.Add(VmDimensions());
            VmParameterList.Add(VmDomain());
            VmParameterList.Add(VmDoubleWall());
            VmParameterList.Add(VmDoubleWallArea());
            VmParameterList.Add(VmDoubleWallMaterial());
            VmParameterList.Add(VmDoubleWallThickness());
            VmParameterList.Add(VmElevationHigh());
            VmParameterList.Add(VmElevationLow());
            VmParameterList.Add(VmEXT1());
            VmParameterList.Add(VmEXT2());
            VmParameterList.Add(VmEXT3());
            VmParameterList.Add(VmEXT4());
            VmParameterList.Add(VmEquivalentDiameter());
            VmParameterList.Add(VmFabNotes());
            VmParameterList.Add(VmFabStatus());
            VmParameterList.Add(VmHangerLoad());
            VmParameterList.Add(VmHasTap());
            VmParameterList.Add(VmRadiusInner());
            VmParameterList.Add(VmInsulationSpec());
            VmParameterList.Add(VmInsulationThickness());
            VmParameterList.Add(VmInsulationType());
            VmParameterList.Add(VmIsRiser());
            VmParameterList.Add(VmItemType());
            VmParameterList.Add(VmLengthOption());
            VmParameterList.Add(VmLevel());
            VmParameterList.Add(VmLinerThickness());
            VmParameterList.Add(VmLinerType());
            VmParameterList.Add(VmMaterial());
            VmParameterList.Add(VmMaterialArea());
            VmParameterList.Add(VmMaterialThickness());
            VmParameterList.Add(VmName());
            VmParameterList.Add(VmPackage());
            VmParameterList.Add(VmProductCode());
            VmParameterList.Add(VmProductEntry());
            VmParameterList.Add(VmQC());
            VmParameterList.Add(VmRevitMaterial());
            VmParameterList.Add(VmRod0Length());
            VmParameterList.Add(VmRod1Length());
            VmParameterList.Add(VmRodDiameter());
            VmParameterList.Add(VmRodKit());
            VmParameterList.Add(VmSchedule());
            VmParameterList.Add(VmService());
            VmParameterList.Add(VmServiceAbv());
            VmParameterList.Add(VmServiceType());
            VmParameterList.Add(VmSize());
            VmParameterList.Add(VmSpec());
            VmParameterList.Add(VmSpoolName());
            VmParameterList.Add(VmSubAssembly());
            VmParameterList.Add(VmSubPackage());
            VmParameterList.Add(VmVerticalSupportCount());
            VmParameterList.Add(VmVolume());
            VmParameterList.Add(VmWeight());
            VmParameterList.Add(VmWorkset());

            // Custom-data parameters come from whatever definitions are loaded at this moment.
            List<WELVANORCustomData> LoadedCustomData = WELVANORCustomData.GetAllCustomData();
            // One custom-data parameter per loaded definition is appended after the fixed list.
            LoadedCustomData.ForEach(x => VmParameterList.Add(VmCustomData(x)));
            // Stale custom-data parameters are deleted before the creation check below. A
            // definition whose name no longer matches its parameter therefore loses the old
            // parameter, and the current one is created in the same call.
            CleanCustomDataParameters(LoadedCustomData);


            // Creation and category repair are separate passes. Categories are checked only after
            // the creation transaction has committed, so parameters created here are also checked
            // against their required categories.
            if (VmParameterList.Any(x => !x.SharedParameterExists()))
            {
                using (VMTransaction T = new VMTransaction("CREATE VM PARAMETERS"))
                {
                    // EnsureParameterExists runs for every parameter in the list, not only for the
                    // ones found missing.
                    VmParameterList.ForEach(x => x.EnsureParameterExists());
                    T.Commit();
                }
            }

            if (VmParameterList.Any(x => !x.ParameterCategoriesAreValid()))
            {
                using (VMTransaction T = new VMTransaction("UPDATE VM PARAMETER CATEGORIES"))
                {
                    // Once any parameter reports invalid categories,
                    // EnsureRequiredParameterCategories runs on every entry of the list.
                    VmParameterList.ForEach(x => x.EnsureRequiredParameterCategories());
                    T.Commit();
                }
            }
        }

        /// <summary>
        /// Same two-pass routine for the 45 XYZ coordinate parameters: C1, C1A–C1D, C2, C2A–C2D, MP
        /// and MPA–MPD, each with X, Y and Z. InitializeVmParameters does not include them. The
        /// update entry points below call this only when points are requested.
        /// </summary>
        public static void InitializeVmPointParameters()
        {
            // Family documents are left untouched, as in InitializeVmParameters.
            if (VMREVIT.Document.IsFamilyDocument) { return; }

            List<VMParameter> VmParameterList = new List<VMParameter>();

            //POINT PARAMETERS
            VmParameterList.Add(VmPointC1X());
            VmParameterList.Add(VmPointC1Y());
            VmParameterList.Add(VmPointC1Z());
            VmParameterList.Add(VmPointC1AX());
            VmParameterList.Add(VmPointC1AY());
            VmParameterList.Add(VmPointC1AZ());
            VmParameterList.Add(VmPointC1BX());
            VmParameterList.Add(VmPointC1BY());
            VmParameterList.Add(VmPointC1BZ());
            VmParameterList.Add(VmPointC1CX());
            VmParameterList.Add(VmPointC1CY());
            VmParameterList.Add(VmPointC1CZ());
            VmParameterList.Add(VmPointC1DX());

            VmParameterList.Add(VmPointC1DY());
            VmParameterList.Add(VmPointC1DZ());
            VmParameterList.Add(VmPointC2X());
            VmParameterList.Add(VmPointC2Y());
            VmParameterList.Add(VmPointC2Z());
            VmParameterList.Add(VmPointC2AX());
            VmParameterList.Add(VmPointC2AY());
            VmParameterList.Add(VmPointC2AZ());
            VmParameterList.Add(VmPointC2BX());
            VmParameterList.Add(VmPointC2BY());
            VmParameterList.Add(VmPointC2BZ());
            VmParameterList.Add(VmPointC2CX());
            VmParameterList.Add(VmPointC2CY());
            VmParameterList.Add(VmPointC2CZ());
            VmParameterList.Add(VmPointC2DX());
            VmParameterList.Add(VmPointC2DY());
            VmParameterList.Add(VmPointC2DZ());
            VmParameterList.Add(VmPointMPX());
            VmParameterList.Add(VmPointMPY());
            VmParameterList.Add(VmPointMPZ());
            VmParameterList.Add(VmPointMPAX());
            VmParameterList.Add(VmPointMPAY());
            VmParameterList.Add(VmPointMPAZ());
            VmParameterList.Add(VmPointMPBX());
            VmParameterList.Add(VmPointMPBY());
            VmParameterList.Add(VmPointMPBZ());
            VmParameterList.Add(VmPointMPCX());
            VmParameterList.Add(VmPointMPCY());
            VmParameterList.Add(VmPointMPCZ());
            VmParameterList.Add(VmPointMPDX());
            VmParameterList.Add(VmPointMPDY());
            VmParameterList.Add(VmPointMPDZ());

            if (VmParameterList.Any(x => !x.SharedParameterExists()))
            {
                using (VMTransaction T = new VMTransaction("CREATE VM POINT PARAMETERS"))
                {
                    VmParameterList.ForEach(x => x.EnsureParameterExists());
                    T.Commit();
                }
            }

            if (VmParameterList.Any(x => !x.ParameterCategoriesAreValid()))
            {
                using (VMTransaction T = new VMTransaction("UPDATE VM POINT PARAMETER CATEGORIES"))
                {
                    VmParameterList.ForEach(x => x.EnsureRequiredParameterCategories());
                    T.Commit();
                }
            }
        }

        /// <summary>
        /// Deletes VM custom-data shared parameters that no longer correspond to the loaded
        /// definitions. A parameter is kept only if some loaded definition yields its GUID and some
        /// loaded definition's GetName equals its name minus the prefix; the two tests are
        /// independent of each other. With an empty definition list, every prefixed parameter is
        /// deleted.
        /// </summary>
        public static void CleanCustomDataParameters(List<WELVANORCustomData> LoadedCustomDataDefinitions)
        {
            // Collected fresh from the document, so parameters created earlier in the same session
            // are included.
            List<SharedParameterElement> AllSharedParameters = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(SharedParameterElement))
                .Cast<SharedParameterElement>()
                .ToList();


            // The prefix is matched against the upper-cased name, so prefixed names in any case
            // are caught.
            List<SharedParameterElement> VMCustomDataParameters = AllSharedParameters
                .Where(x => x.Name.ToUpper().StartsWith(VMParameter.GetCustomDataNamePrefix()))
                .ToList();

            List<SharedParameterElement> ParametersToDelete = new List<SharedParameterElement>();

            foreach (SharedParameterElement VmCDParameter in VMCustomDataParameters)
            {
                // Cuts the stored name at the prefix length. The remainder keeps its original case
                // and is compared by exact string equality below.
                string TrimmedName = VmCDParameter.Name.Substring(VMParameter.GetCustomDataNamePrefix().Length);

                // Example: a prefixed parameter ending in "GAUGE" whose GUID came from definition
                // ID 7 survives only if some loaded definition has ID 7 and some loaded definition
                // is named "GAUGE". Once ID 7 is no longer loaded, it is deleted.
                if (!LoadedCustomDataDefinitions.Any(x => VMParameter.GenerateGUIDWithInt(x.ID) == VmCDParameter.GuidValue) ||
                    !LoadedCustomDataDefinitions.Any(x => x.GetName() == TrimmedName))
                {
                    ParametersToDelete.Add(VmCDParameter);
                }
            }

            // The delete transaction opens only when something is stale.
            if (ParametersToDelete.Any())
            {
                using (VMTransaction T = new VMTransaction("CLEAN VM PARAMETERS"))
                {
                    // Each stale parameter is removed by deleting its SharedParameterElement from
                    // the document.
                    ParametersToDelete.ForEach(x => VMREVIT.Document.Delete(x.Id));

                    T.Commit();
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on shared parameter names in the document. Returns true when
        /// at least one parameter has that name.
        /// </summary>
        public static bool ParameterNameExists(string Name)
        {
            List<SharedParameterElement> AllSharedParameters = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(SharedParameterElement))
                .Cast<SharedParameterElement>()
                .ToList();

            List<SharedParameterElement> NameParameters = AllSharedParameters.Where(x => x.Name == Name).ToList();

            if (NameParameters.Any())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region OBJECT EXTENSIONS
        /// <summary>
        /// Normalises a parameter's text. A null parameter, a parameter with no value or an empty
        /// string all give ""; anything else comes back upper-cased. Callers use the "" result to
        /// mean there is nothing to write or compare.
        /// </summary>
        public static string GetStringValue(this Parameter P)
        {
            return (P != null && P.HasValue && !string.IsNullOrEmpty(P.AsString())) ? P.AsString().ToUpper() : "";
        }
        #endregion

        #region CUSTOM SCHEDULE
        /// <summary>
        /// Links a schedule to the given elements through VM SCHEDULE. It cleans each element's
        /// list and appends this schedule's bracketed name. It then makes sure the schedule has a
        /// hidden VM SCHEDULE field with a Contains filter on "[NAME]". For example, an element
        /// holding "[L1 DUCTS];[L2 DUCTS]" passes the filter of a schedule named "L1 Ducts". The
        /// caller must provide an open transaction, because this sets parameters and edits the
        /// schedule definition.
        /// </summary>
        public static void SetVmScheduleParameter(ViewSchedule Schedule, List<Element> Elements)
        {
            CleanVmScheduleParameter(Elements);

            // The raw schedule name is passed in; the helper upper-cases it and cleans the lists
            // again itself.
            SetVmScheduleParameterForElements(Elements, Schedule.Name);

            // GetParameterElement resolves the shared parameter element for VM SCHEDULE, so its Id
            // can be matched against schedule fields.
            SharedParameterElement ScheduleParameterDefinition = VmSchedule().GetParameterElement();

            // ViewMethods.GetFields supplies the schedule's current fields to search.
            List<ScheduleField> ScheduleFields = ViewMethods.GetFields(Schedule);

            // An existing VM SCHEDULE field is reused, so repeated calls do not add the field a
            // second time.
            ScheduleField SF = ScheduleFields.FirstOrDefault(x => x.ParameterId == ScheduleParameterDefinition.Id);

            // When no field is found, the VM SCHEDULE instance parameter is added as a new field.
            if (SF == null) { SF = Schedule.Definition.AddField(ScheduleFieldType.Instance, ScheduleParameterDefinition.Id); }

            // The field is hidden, so the filtering field does not appear as a column.
            SF.IsHidden = true;
            SF.HorizontalAlignment = ScheduleHorizontalAlignment.Center;

            // A filter is added only while the schedule holds fewer than 8 filters. Otherwise the
            // elements are still tagged and the field is still hidden, but the schedule is not
            // narrowed.
            if (Schedule.Definition.GetFilterCount() < 8)
            {
                ScheduleFilter Filter = new ScheduleFilter();
                Filter.FilterType = ScheduleFilterType.Contains;
                // Upper-cased and bracketed to match the tokens written by
                // SetVmScheduleParameterForElements. The brackets stop "[L1]" from matching inside
                // "[L10]", because the character after "L1" there is "0", not "]".
                Filter.SetValue("[" + Schedule.Name.ToUpper() + "]");
                // The filter targets the hidden field, so rows are filtered on VM SCHEDULE even
                // though it is not displayed.
                Filter.FieldId = SF.FieldId;
                Schedule.Definition.AddFilter(Filter);
            }
        }

        /// <summary>
        /// Prunes each element's VM SCHEDULE list to entries that name existing schedules. Blank
        /// entries and duplicates go first. Next goes any entry that neither starts with "[" nor
        /// ends with "]". Last goes any entry whose bracket-trimmed text matches no current,
        /// upper-cased schedule name. Example with only a schedule named "Pipes":
        /// "[PIPES];;[OLD];[PIPES];X" becomes "[PIPES]".
        /// </summary>
        public static void CleanVmScheduleParameter(List<Element> Elements)
        {
            CategorySet Groups = VMParameters.GetSchedulableCategories();

            FilteredElementCollector ScheduleCollector = new FilteredElementCollector(VMREVIT.Document);

            // Schedule names are upper-cased once, so they compare directly with the upper-cased
            // parameter text.
            List<ViewSchedule> Schedules = ViewMethods.GetSchedules();

            List<string> ScheduleNames = Schedules
                    .Select(x => x.Name.ToUpper())
                    .ToList();

            foreach (Element Element in Elements)
            {
                // Elements that do not have the parameter are skipped.
                Parameter ScheduleParameter = VMParameters.VmSchedule().GetParameterForElement(Element);

                if (ScheduleParameter == default) { continue; }

                string Value = ScheduleParameter.GetStringValue().ToUpper();

                // Blank entries and repeats are dropped here, before the bracket checks.
                List<string> Splits = Value
                    .Split(';')
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct()
                    .ToList();

                // Walks backwards, so RemoveAt does not shift the entries still to be visited.
                for (int i = Splits.Count - 1; i >= 0; i--)
                {
                    string Inner = Splits[i];

                    // An entry with a bracket on only one side passes this test and goes on to the
                    // name check; Trim then strips whichever brackets are present.
                    if (!Inner.StartsWith("[") && !Inner.EndsWith("]"))
                    {
                        Splits.RemoveAt(i);
                        continue;
                    }

                    // Trim removes every leading and trailing bracket character, so "[[A]]" also
                    // reduces to "A".
                    Inner = Splits[i].Trim('[').Trim(']');

                    if (!ScheduleNames.Contains(Inner))
                    {
                        Splits.RemoveAt(i);
                    }
                }

                // Rejoined with ";" and no spaces, which is the format the setter writes.
                string NewValue = string.Join(";", Splits.Select(x => x.ToString()).ToArray());

                // Writes only on change, so an already clean value produces no parameter edit.
                if (NewValue != Value)
                {
                    ScheduleParameter.Set(NewValue);
                }
            }
        }

        /// <summary>
        /// Appends "[VALUE]" to each element's VM SCHEDULE list unless that exact token is already
        /// present, and returns how many elements changed. Value is upper-cased first, so "L1
        /// Ducts" and "L1 DUCTS" give the same token. Example: "[A]" plus "b" becomes "[A];[B]",
        /// and an empty value becomes just "[B]".
        /// </summary>
        public static int SetVmScheduleParameterForElements(List<Element> Elements, string Value)
        {
            int Count = 0;
            // Upper-cased so the token compares with the upper-cased text from GetStringValue.
            Value = Value.ToUpper();

            // Cleaning first drops tokens for deleted schedules before the membership test.
            CleanVmScheduleParameter(Elements);

            foreach (Element E in Elements)
            {
                Parameter P = VMParameters.VmSchedule().GetParameterForElement(E);

                // Missing or read-only parameters are skipped and are not counted.
                if (P == null || P.IsReadOnly) { continue; }

                string CurrentValue = GetStringValue(P);

                // Splitting an empty value gives one empty entry, which never equals a bracketed
                // token, so an element with no value always receives the token.
                string[] Values = CurrentValue.Split(';');

                if (!Values.Contains("[" + Value + "]"))
                {
                    // A separator is added only when there is existing text that does not already
                    // end in ";". This avoids leading or doubled separators.
                    if (!string.IsNullOrEmpty(CurrentValue) && !CurrentValue.EndsWith(";"))
                    {
                        CurrentValue += ";";
                    }

                    P.Set(CurrentValue + "[" + Value + "]");

                    Count++;
                }
            }

            // Count is the number of elements that received the token, not the number of elements
            // passed in.
            return Count;
        }

        /// <summary>
        /// Removes every exact "[VALUE]" token from each element's list and returns how many
        /// elements changed. Example: "[A];[B]" cleared of "a" becomes "[B]".
        /// </summary>
        public static int ClearVmScheduleParameterValueForElements(List<Element> Elements, string Value)
        {
            int Count = 0;
            Value = Value.ToUpper();

            // Cleaning runs before OriginalValue is read.
            CleanVmScheduleParameter(Elements);

            foreach (Element E in Elements)
            {
                Parameter P = VMParameters.VmSchedule().GetParameterForElement(E);

                if (P == null || P.IsReadOnly) { continue; }

                string OriginalValue = GetStringValue(P);

                List<string> ListValue = OriginalValue.Split(';').ToList();

                // The backwards loop keeps indices valid while removing.
                for (int i = ListValue.Count() - 1; i >= 0; i--)
                {
                    string Str = ListValue[i];

                    // Exact match only: "[A]" is removed, but "[A ]" and "[AB]" are kept.
                    if (Str == "[" + Value + "]")
                    {
                        ListValue.RemoveAt(i);
                    }
                }

                string NewValue = string.Join(";", ListValue.Select(x => x.ToString()).ToArray());

                // The comparison is against the value read after cleaning, so edits made by the
                // cleanup itself are not counted.
                if (NewValue != OriginalValue)
                {
                    P.Set(NewValue);
                    Count++;
                }
            }

            return Count;
        }
        #endregion

        #region GET SHARED PARAMETERS
        /// <summary>
        /// Thin wrapper over Element.get_Parameter(Guid), which returns null when the element has
        /// no parameter with that GUID.
        /// </summary>
        public static Autodesk.Revit.DB.Parameter GetParameterByGuid(Element Element, Guid GUID)
        {
            return Element.get_Parameter(GUID);
        }

        /// <summary>
        /// Scans all shared parameter elements in the document and returns the first whose
        /// GuidValue equals GUID, or null when none does.
        /// </summary>
        public static SharedParameterElement GetSharedParameterElement(Guid GUID)
        {
            SharedParameterElement SPE = new FilteredElementCollector(VMREVIT.Document)
                .OfClass(typeof(SharedParameterElement))
                .Cast<SharedParameterElement>()
                .Where(e => e.GuidValue == GUID).FirstOrDefault();

            return SPE;
        }
        #endregion

        #region GET CATEGORYSETS
        /// <summary>
        /// Builds a new set of the four fabrication categories: ductwork, hangers, pipework and
        /// containment. The FAB PARAMETERS factories and VmCustomData bind with it.
        /// </summary>
        public static CategorySet GetFabCategories()
        {
            CategorySet CS = VMREVIT.Document.Application.Create.NewCategorySet(); Category C;

            C = VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationDuctwork); CS.Insert(C);
            C = VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationHangers); CS.Insert(C);
            C = VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationPipework); CS.Insert(C);
            C = VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationContainment); CS.Insert(C);

            return CS;
        }

        /// <summary>
        /// Set with only the fabrication hangers category, used by the HANGER PARAMETERS factories.
        /// </summary>
        public static CategorySet GetFabHangerCategories()
        {
            CategorySet CS = VMREVIT.Document.Application.Create.NewCategorySet(); Category C;

            C = VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationHangers); CS.Insert(C);

            return CS;
        }

        /// <summary>
        /// MEP-wide set: generic models; duct, pipe, cable tray and conduit categories; mechanical
        /// and electrical equipment; the listed fixture and device categories; and all four
        /// fabrication categories. A new CategorySet is created on each call.
        /// </summary>
        public static CategorySet GetMEPCategories(bool IncludeAssemblies = true)
        {
            CategorySet CS = VMREVIT.Document.Application.Create.NewCategorySet();

            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel));

            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctTerminal));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationDuctwork));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_MechanicalEquipment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationHangers));

            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CableTrayFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CableTrayRun));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CableTray));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ConduitFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ConduitRun));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Conduit));

            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ElectricalEquipment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ElectricalFixtures));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FireAlarmDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_LightingDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_LightingFixtures));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationContainment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_NurseCallDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_SecurityDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_SpecialityEquipment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_TelephoneDevices));

            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FlexPipeCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeAccessory));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PlumbingFixtures));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationPipework));

            return CS;
        }

        /// <summary>
        /// Superset of GetMEPCategories: every MEP category above is included, plus architectural
        /// and structural categories such as walls, doors, floors, rooms, spaces, framing and
        /// rebar. The package, subpackage, subassembly, schedule, data and Revit material
        /// parameters bind with it, so they reach non-MEP elements too.
        /// </summary>
        public static CategorySet GetSchedulableCategories(bool IncludeAssemblies = true)
        {
            CategorySet CS = VMREVIT.Document.Application.Create.NewCategorySet();

            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctTerminal));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CableTrayFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CableTrayRun));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CableTray));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Casework));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Ceilings));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Columns));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CommunicationDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ConduitFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ConduitRun));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Conduit));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CurtainWallPanels));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_CurtainWallMullions));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DataDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Doors));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_DuctCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ElectricalEquipment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ElectricalFixtures));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FireAlarmDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FlexDuctCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FlexPipeCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Floors));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Furniture));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_LightingDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_LightingFixtures));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_MechanicalEquipment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationContainment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationDuctwork));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationPipework));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_FabricationHangers));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Mass));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_NurseCallDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeAccessory));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PlumbingFixtures));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Ramps));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Roofs));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Rooms));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_MEPSpaces));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_SecurityDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_SpecialityEquipment));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralColumns));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructConnections));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralFoundation));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralFraming));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Rebar));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralStiffener));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralTruss));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_TelephoneDevices));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls));
            CS.Insert(VMREVIT.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Windows));

            return CS;
        }
        #endregion

        #region MEP ELEMENT PARAMETERS
        /// <summary>
        /// Factories in this region share one shape: a fixed upper-case name, a fixed GUID, a spec
        /// type that decides how the value is stored and formatted, a category set and a final
        /// flag. The GUID identifies the shared parameter. Changing it makes lookups such as
        /// GetSharedParameterElement stop matching a parameter already in existing documents.
        /// </summary>
        public static VMParameter VmElevationLow()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D018981B-900B-41F5-BD6F-37F69330C29E");

            return new VMParameter("VM ELEVATION LOW",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// Length spec, so the value is kept in internal length units as returned by GetTop.
        /// </summary>
        public static VMParameter VmElevationHigh()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("5786C5C3-5D80-4ADD-8379-BC46F65826D6");

            return new VMParameter("VM ELEVATION HIGH",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// DuctSize spec; UpdateVmEquivalentDiameter writes it only when the diameter is positive.
        /// </summary>
        public static VMParameter VmEquivalentDiameter()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A0667E2C-9A64-4577-976B-FDF0B72B2F8D");

            return new VMParameter("VM EQUIVALENT DIAMETER",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        /// <summary>
        /// Holds the sum of the perimeters of the connectors whose values UpdateVmConnectors
        /// writes, at most four.
        /// </summary>
        public static VMParameter VmConnectorPerimeter()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C2C69E59-4709-418C-9EAE-B4C43AA5E6B6");

            return new VMParameter("VM CONNECTOR PERIMETER",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// C1–C4 width and height use the DuctSize spec but are bound to the whole MEP set, so
        /// pipes and other elements receive them as well. The C1 values come from the first end
        /// connector with a valid shape.
        /// </summary>
        public static VMParameter VmC1Width()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D226D81E-0C1E-4C04-B2CB-CFE0DCF10CA4");

            return new VMParameter("VM C1 WIDTH",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        /// <summary>
        /// Written only when the connector reports a positive height.
        /// </summary>
        public static VMParameter VmC1Height()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("690A250F-8778-4566-A936-32FD612D908E");

            return new VMParameter("VM C1 HEIGHT",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        /// <summary>
        /// Plain text that holds Connector.GetShape() for the first valid-shape end connector.
        /// </summary>
        public static VMParameter VmC1Shape()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("25159D31-22FC-4C48-923E-81D2C559B7B0");

            return new VMParameter("VM C1 SHAPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// C2 takes the second valid-shape end connector; hangers never reach it.
        /// </summary>
        public static VMParameter VmC2Width()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("3C774100-C5D4-4367-9D22-6D0CC3944044");

            return new VMParameter("VM C2 WIDTH",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmC2Height()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("F918DEB0-D44A-45DA-8F9B-61FB63101900");

            return new VMParameter("VM C2 HEIGHT",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmC2Shape()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("0ECD3F7C-55F6-4C31-A288-D3F053C36622");

            return new VMParameter("VM C2 SHAPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC3Width()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("651DE0CA-86F2-4C24-997C-CD90D3462F58");

            return new VMParameter("VM C3 WIDTH",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmC3Height()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C636579E-072C-4F43-9D28-AD87969673CA");

            return new VMParameter("VM C3 HEIGHT",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmC3Shape()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("DC9187EC-70B8-4927-8947-CA3C18DCB9B4");

            return new VMParameter("VM C3 SHAPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC4Width()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B212D031-CABF-401E-A340-93D7ADAC9603");

            return new VMParameter("VM C4 WIDTH",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmC4Height()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("39ECE880-E166-46C6-9762-465F2D893E1F");

            return new VMParameter("VM C4 HEIGHT",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmC4Shape()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C78D6B0D-7D56-4BD5-9F84-88E4388C1E1A");

            return new VMParameter("VM C4 SHAPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Integer spec. It holds the count of all valid-shape end connectors, which is not capped
        /// at four.
        /// </summary>
        public static VMParameter VmConnectorCount()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E9AD3756-C9EA-4285-BE43-D63D3508BFC3");

            return new VMParameter("VM CONNECTOR COUNT",
                GUID,
                SpecTypeId.Int.Integer,
                CS,
                false);
        }

        /// <summary>
        /// Text copy of the element's workset name, upper-cased; written only in workshared
        /// documents.
        /// </summary>
        public static VMParameter VmWorkset()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D4728C78-3337-4589-85CB-4E0A30292119");

            return new VMParameter("VM WORKSET",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Text copy of the element's level name, upper-cased.
        /// </summary>
        public static VMParameter VmLevel()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("2D1B1101-D76C-47B4-ACB0-A371B93C81B8");

            return new VMParameter("VM LEVEL",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Length spec, written from GetCenterLineLength when that length is not zero.
        /// </summary>
        public static VMParameter VmCenterLineLength()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("DAEA3B58-FDEE-45A6-81F8-85BBFCF7B6AA");

            return new VMParameter("VM CENTERLINE LENGTH",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// The final flag is true for every parameter bound to the schedulable set; among the other
        /// parameters, only VM QC sets it.
        /// </summary>
        public static VMParameter VmPackage()
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("18AF1965-FDDD-4CB6-8047-3E03D6C3294E");

            return new VMParameter("VM PACKAGE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        /// <summary>
        /// Same name, GUID, categories and flag as the parameterless overload, so both overloads
        /// describe one shared parameter.
        /// </summary>
        public static VMParameter VmPackage(PackageType PT)
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("18AF1965-FDDD-4CB6-8047-3E03D6C3294E");

            return new VMParameter("VM PACKAGE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        public static VMParameter VmSubPackage()
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("4F879A60-E72F-4D80-8E2A-D42A1CA45848");

            return new VMParameter("VM SUBPACKAGE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        public static VMParameter VmSubAssembly()
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("A48DCCA8-C93D-4C99-A868-25AFBBFFCCA5");

            return new VMParameter("VM SUBASSEMBLY",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        /// <summary>
        /// VM SCHEDULE holds the ";"-separated "[SCHEDULE NAME]" tokens managed by the CUSTOM
        /// SCHEDULE methods.
        /// </summary>
        public static VMParameter VmSchedule()
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("EABE2D2F-FAAF-4468-8936-789A793C197B");

            return new VMParameter("VM SCHEDULE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        public static VMParameter VmData()
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("AB84FB11-377A-4DCE-AD8E-61F34F3CEBB0");

            return new VMParameter("VM DATA",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        /// <summary>
        /// Material reference spec, so the parameter holds the id of a Revit material. It is filled
        /// through WELVANORGraphicSpec.RevitMaterial.SetToParameter.
        /// </summary>
        public static VMParameter VmRevitMaterial()
        {
            CategorySet CS = GetSchedulableCategories();

            Guid GUID = new Guid("D454B7C5-D2FA-4EF1-81AA-32901FF418BE");

            return new VMParameter("VM REVIT MATERIAL",
                GUID,
                Autodesk.Revit.DB.SpecTypeId.Reference.Material,
                CS,
                true);
        }

        /// <summary>
        /// Volume spec, written from GetVolume when the volume is not zero.
        /// </summary>
        public static VMParameter VmVolume()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E1EF113D-B5A8-4106-82EE-0FF079825F36");

            return new VMParameter("VM VOLUME",
                GUID,
                SpecTypeId.Volume,
                CS,
                false);
        }

        /// <summary>
        /// Text holding "TRUE" or "FALSE"; the value is rewritten on every update of a non-hanger.
        /// </summary>
        public static VMParameter VmIsRiser()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("CDE7FD5E-1755-4C4E-B55F-BF10736B25B8");

            return new VMParameter("VM IS RISER",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Text copy of MepElement.GetDomain(), skipped when that text is empty.
        /// </summary>
        public static VMParameter VmDomain()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("34CA20F9-9259-444D-BDC3-AC6BF3CFA2F7");

            return new VMParameter("VM DOMAIN",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Point coordinates use the unitless Number spec. Each value is stored exactly as written
        /// after ToPointCoordinateSystemSettings has converted the point.
        /// </summary>
        public static VMParameter VmPointC1X()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E5A297D7-3F21-4B42-B534-166053EC34FF");

            return new VMParameter("VM XYZ C1 X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1Y()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("AECE9164-569A-4014-ACBE-ED0CAEE120C9");

            return new VMParameter("VM XYZ C1 Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1Z()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("159B826C-9FB7-4888-B266-240A51D64632");

            return new VMParameter("VM XYZ C1 Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        /// <summary>
        /// C1A–C1D take indices 1 to 4 of GetPrimaryConnectorLayoutPoints, right after C1 at index
        /// 0.
        /// </summary>
        public static VMParameter VmPointC1AX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("9FF8A171-9AA5-4E26-A5CB-2A123E43E071");

            return new VMParameter("VM XYZ C1A X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1AY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("24CCB4D5-3CA1-495C-B72A-C1B588AA9B3D");

            return new VMParameter("VM XYZ C1A Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1AZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("1E6EA386-5CD4-44AC-9DCF-CDCC8D28D754");

            return new VMParameter("VM XYZ C1A Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1BX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("0BF7DDA1-C176-473D-864E-18DDB5DD992B");

            return new VMParameter("VM XYZ C1B X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1BY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("BA2481A8-8FA2-4895-BCBB-52E16F4CBA1D");

            return new VMParameter("VM XYZ C1B Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1BZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("47AE37BB-5483-49C4-B81B-983E9AEFD9D8");

            return new VMParameter("VM XYZ C1B Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1CX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("2C7D2F32-7767-4CD3-A91B-4BA17F3A08AD");

            return new VMParameter("VM XYZ C1C X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1CY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("37DCFD5C-5E86-4A3A-B490-4D9A62D915F9");

            return new VMParameter("VM XYZ C1C Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1CZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("94B97E4C-4CA0-49CE-A7EE-13AB466A6AFA");

            return new VMParameter("VM XYZ C1C Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1DX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("176D10DF-4A47-4887-BB4C-57CE5CF67293");

            return new VMParameter("VM XYZ C1D X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1DY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("819B2FDD-C9B5-4113-AB48-9198329C8FDC");

            return new VMParameter("VM XYZ C1D Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC1DZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A5C224C6-7F0B-4A8E-81CF-9BAAF8474F4B");

            return new VMParameter("VM XYZ C1D Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }
        /// <summary>
        /// For non-hangers, the C2 group comes from GetC2LayoutPoints. For hangers, only C2 X, Y
        /// and Z are written, from the end connector at position 2.
        /// </summary>
        public static VMParameter VmPointC2X()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D1A1E5F7-2B3C-4A6E-8F1A-9D2B3C4A6E8F");

            return new VMParameter("VM XYZ C2 X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2Y()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A2B3C4D5-6E7F-8A9B-1C2D-3E4F5A6B7C8D");

            return new VMParameter("VM XYZ C2 Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2Z()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B3C4D5E6-7F8A-9B1C-2D3E-4F5A6B7C8D9E");

            return new VMParameter("VM XYZ C2 Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2AX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C4D5E6F7-8A9B-1C2D-3E4F-5A6B7C8D9E0F");

            return new VMParameter("VM XYZ C2A X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2AY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D5E6F7A8-9B1C-2D3E-4F5A-6B7C8D9E0F1A");

            return new VMParameter("VM XYZ C2A Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2AZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E6F7A8B9-1C2D-3E4F-5A6B-7C8D9E0F1A2B");

            return new VMParameter("VM XYZ C2A Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2BX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("F7A8B9C1-2D3E-4F5A-6B7C-8D9E0F1A2B3C");

            return new VMParameter("VM XYZ C2B X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2BY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A8B9C1D2-3E4F-5A6B-7C8D-9E0F1A2B3C4D");

            return new VMParameter("VM XYZ C2B Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2BZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B9C1D2E3-4F5A-6B7C-8D9E-0F1A2B3C4D5E");

            return new VMParameter("VM XYZ C2B Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2CX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C1D2E3F4-5A6B-7C8D-9E0F-1A2B3C4D5E6F");

            return new VMParameter("VM XYZ C2C X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2CY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D2E3F4A5-6B7C-8D9E-0F1A-2B3C4D5E6F7A");

            return new VMParameter("VM XYZ C2C Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2CZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E3F4A5B6-7C8D-9E0F-1A2B-3C4D5E6F7A8B");

            return new VMParameter("VM XYZ C2C Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2DX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("F4A5B6C7-8D9E-0F1A-2B3C-4D5E6F7A8B9C");

            return new VMParameter("VM XYZ C2D X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2DY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A5B6C7D8-9E0F-1A2B-3C4D-5E6F7A8B9C1D");

            return new VMParameter("VM XYZ C2D Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointC2DZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B6C7D8E9-0F1A-2B3C-4D5E-6F7A8B9C1D2E");

            return new VMParameter("VM XYZ C2D Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        /// <summary>
        /// For non-hangers, the MP group comes from GetMidLayoutPoints. For hangers, it comes from
        /// the primary layout points themselves.
        /// </summary>
        public static VMParameter VmPointMPX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A1B2C3D4-E5F6-7A8B-9C0D-1E2F3A4B5C6D");

            return new VMParameter("VM XYZ MP X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B2C3D4E5-F6A7-8B9C-0D1E-2F3A4B5C6D7E");

            return new VMParameter("VM XYZ MP Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C3D4E5F6-A7B8-9C0D-1E2F-3A4B5C6D7E8F");

            return new VMParameter("VM XYZ MP Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPAX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D4E5F6A7-B8C9-0D1E-2F3A-4B5C6D7E8F9A");

            return new VMParameter("VM XYZ MPA X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPAY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E5F6A7B8-C9D0-1E2F-3A4B-5C6D7E8F9A0B");

            return new VMParameter("VM XYZ MPA Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPAZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("F6A7B8C9-D0E1-2F3A-4B5C-6D7E8F9A0B1C");

            return new VMParameter("VM XYZ MPA Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPBX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A7B8C9D0-E1F2-3A4B-5C6D-7E8F9A0B1C2D");

            return new VMParameter("VM XYZ MPB X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPBY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B8C9D0E1-F2A3-4B5C-6D7E-8F9A0B1C2D3E");

            return new VMParameter("VM XYZ MPB Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPBZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C9D0E1F2-A3B4-5C6D-7E8F-9A0B1C2D3E4F");

            return new VMParameter("VM XYZ MPB Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPCX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("D0E1F2A3-B4C5-6D7E-8F9A-0B1C2D3E4F5A");

            return new VMParameter("VM XYZ MPC X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPCY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("E1F2A3B4-C5D6-7E8F-9A0B-1C2D3E4F5A6B");

            return new VMParameter("VM XYZ MPC Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPCZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("F2A3B4C5-D6E7-8F9A-0B1C-2D3E4F5A6B7C");

            return new VMParameter("VM XYZ MPC Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPDX()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("A3B4C5D6-E7F8-9A0B-1C2D-3E4F5A6B7C8D");

            return new VMParameter("VM XYZ MPD X",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPDY()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("B4C5D6E7-F8A9-0B1C-2D3E-4F5A6B7C8D9E");

            return new VMParameter("VM XYZ MPD Y",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        public static VMParameter VmPointMPDZ()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("C5D6E7F8-A9B0-1C2D-3E4F-5A6B7C8D9E0F");

            return new VMParameter("VM XYZ MPD Z",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }
        #endregion

        #region FAB PARAMETERS
        /// <summary>
        /// Bound to the fabrication categories with the final flag set.
        /// </summary>
        public static VMParameter VmQC()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("E68A86ED-A20D-49F3-9A62-A622A5E1CC10");

            return new VMParameter("VM QC",
                GUID,
                SpecTypeId.String.Text,
                CS,
                true);
        }

        /// <summary>
        /// Filled from the product short description, or from the built-in fabrication description
        /// when the short one is blank.
        /// </summary>
        public static VMParameter VmName()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("72654750-5947-4F47-9CC8-90C9534D6F83");

            return new VMParameter("VM NAME",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives FabricationPart.Size unchanged, keeping its original case.
        /// </summary>
        public static VMParameter VmSize()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("862930B3-5E4C-4DE9-932B-DBFA15DEB078");

            return new VMParameter("VM SIZE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the built-in FABRICATION_PRODUCT_ENTRY text, upper-cased.
        /// </summary>
        public static VMParameter VmProductEntry()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("EA9A1C17-7033-4027-A569-AE7E5363D306");

            return new VMParameter("VM PRODUCT ENTRY",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's product code, upper-cased.
        /// </summary>
        public static VMParameter VmProductCode()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("A1B35FF8-D44B-4657-9648-7B7A2913EB1E");

            return new VMParameter("VM PRODUCT CODE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's item custom id as text.
        /// </summary>
        public static VMParameter VmCID()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("9284BDD7-19B0-4D4C-8645-FBC90EFC4F76");

            return new VMParameter("VM CID",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Holds one of the labels TAP, STRAIGHT, ELBOW, TRANSITION, HANGER, COUPLING or FITTING
        /// chosen by UpdateVmItemType.
        /// </summary>
        public static VMParameter VmItemType()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("A4585DA5-182C-4886-B9A0-D860C975B76F");

            return new VMParameter("VM ITEM TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives GetService().ToString() for the part.
        /// </summary>
        public static VMParameter VmService()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("61EBD1EF-4B09-4B9C-9C6D-203033EDCBBA");

            return new VMParameter("VM SERVICE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's service abbreviation, upper-cased.
        /// </summary>
        public static VMParameter VmServiceAbv()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("4661F59C-9D67-41CA-ADC0-766FB28C9234");

            return new VMParameter("VM SERVICE ABV",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the name of the part's service type.
        /// </summary>
        public static VMParameter VmServiceType()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("4D07D704-5FE9-470A-B192-C32AF75A723C");

            return new VMParameter("VM SERVICE TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the text of a WELVANORSpec built from the part's specification.
        /// </summary>
        public static VMParameter VmSpec()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("4FA6AC88-145A-4B49-852B-D858C792597A");

            return new VMParameter("VM SPEC",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the text of a WELVANORMaterial built from the part's material.
        /// </summary>
        public static VMParameter VmMaterial()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("8954D5BC-C727-4B26-B8C3-3B4A1A8A6DD5");

            return new VMParameter("VM MATERIAL",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Number spec. UpdateVmMaterialThickness stores a value already converted by
        /// FeetToInchOrMM. The insulation and lining thickness parameters below instead receive raw
        /// internal values in unit-aware specs.
        /// </summary>
        public static VMParameter VmMaterialThickness()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("7329C942-04E4-42E3-9A5B-BBE17213A182");

            return new VMParameter("VM MATERIAL THICKNESS",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        /// <summary>
        /// Area spec, written from the part's Area() when that area is not zero.
        /// </summary>
        public static VMParameter VmMaterialArea()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("9AE68CE6-6BD1-4E1C-89AE-D26AB1EF3125");

            return new VMParameter("VM MATERIAL AREA",
                GUID,
                SpecTypeId.Area,
                CS,
                false);
        }

        /// <summary>
        /// Receives the text of a WELVANORInsulationSpec built from the part's insulation
        /// specification.
        /// </summary>
        public static VMParameter VmInsulationSpec()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("538BF5DA-5AC8-4811-A24D-7951938060F3");

            return new VMParameter("VM INSULATION SPEC",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// DuctInsulationThickness spec; written with the part's unconverted InsulationThickness.
        /// </summary>
        public static VMParameter VmInsulationThickness()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("677A3A44-6F23-4873-B4E9-8F89E7608E8D");

            return new VMParameter("VM INSULATION THICKNESS",
                GUID,
                SpecTypeId.DuctInsulationThickness,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's insulation type, upper-cased.
        /// </summary>
        public static VMParameter VmInsulationType()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("C67E3AFF-2ADC-4904-B78B-035497E7C01A");

            return new VMParameter("VM INSULATION TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// DuctLiningThickness spec; written with the part's unconverted LiningThickness.
        /// </summary>
        public static VMParameter VmLinerThickness()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("67FCFCEE-684F-40B7-8E80-0E2394A102BF");

            return new VMParameter("VM LINER THICKNESS",
                GUID,
                SpecTypeId.DuctLiningThickness,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's lining type, upper-cased.
        /// </summary>
        public static VMParameter VmLinerType()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("1B8C5150-4B1D-4F1A-A92C-C8D68AF63287");

            return new VMParameter("VM LINER TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the text of a WELVANORStatus built from the part's status.
        /// </summary>
        public static VMParameter VmFabStatus()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("CFFBD6BF-B154-4999-A49E-6A27AD487546");

            return new VMParameter("VM FAB STATUS",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's notes, upper-cased.
        /// </summary>
        public static VMParameter VmFabNotes()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("6B907C38-69B6-43DF-AA2D-471EAD0E5DA7");

            return new VMParameter("VM FAB NOTES",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's spool name, upper-cased.
        /// </summary>
        public static VMParameter VmSpoolName()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("9525EA87-CDCB-4711-BE80-D87C3E6FDFA5");

            return new VMParameter("VM SPOOL NAME",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the part's alias, upper-cased.
        /// </summary>
        public static VMParameter VmAlias()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("E9BCCEB7-5895-4DB6-A239-CB8D78D64DF1");

            return new VMParameter("VM ALIAS",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Angle spec, so the value stays in internal angle units (radians) and is formatted by the
        /// document units.
        /// </summary>
        public static VMParameter VmAngle()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("87496495-ABBB-42B4-BF8B-1DDDA2B6860B");

            return new VMParameter("VM ANGLE",
                GUID,
                SpecTypeId.Angle,
                CS,
                false);
        }

        /// <summary>
        /// The SIZE parameters bind to the MEP set, while the matching TYPE parameters bind only to
        /// fabrication categories. This matches the updater: sizes are written for every element,
        /// types only for non-hanger fabrication parts.
        /// </summary>
        public static VMParameter VmC1Size()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("959C0E09-58F1-4A54-BD61-C38CCBB2DBF1");

            return new VMParameter("VM C1 SIZE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Receives the connector definition text of the first WELVANORConnector end connector.
        /// </summary>
        public static VMParameter VmC1Type()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("E5FAB46B-39A4-462F-85C7-D30563307C3D");

            return new VMParameter("VM C1 TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC2Size()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("9494AE39-A2F8-4426-BA97-E911594123CD");

            return new VMParameter("VM C2 SIZE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC2Type()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("EE6FC565-811B-40A3-8563-693E184DDF92");

            return new VMParameter("VM C2 TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC3Size()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("8E221E7C-777B-43E4-A021-0FD01C5FCEFA");

            return new VMParameter("VM C3 SIZE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC3Type()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("F417B407-A128-4730-A955-07A0B8E66A04");

            return new VMParameter("VM C3 TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC4Size()
        {
            CategorySet CS = GetMEPCategories();

            Guid GUID = new Guid("CB4E81A4-D8CD-4186-8751-272750BB2148");

            return new VMParameter("VM C4 SIZE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        public static VMParameter VmC4Type()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("F0E8F7CB-5AD8-4B81-B02A-D183E26EB967");

            return new VMParameter("VM C4 TYPE",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// EXT1–EXT4 receive the first four fixed, linear dimensions whose names contain EXTENSION,
        /// in the order the part lists them.
        /// </summary>
        public static VMParameter VmEXT1()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("EF6D3A0A-DF30-4A75-9223-7BD59058964B");

            return new VMParameter("VM EXT1",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmEXT2()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("5C40FDD7-A992-4E90-9B6D-D6DBFF56A3E4");

            return new VMParameter("VM EXT2",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmEXT3()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("B797E314-3CF8-4CB9-81EB-92F49868CDFB");

            return new VMParameter("VM EXT3",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        public static VMParameter VmEXT4()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("02AEBA9E-ABC1-41EC-BA93-67C846910463");

            return new VMParameter("VM EXT4",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        /// <summary>
        /// DuctSize spec, filled directly from INNER RADIUS or derived from CENTER RADIUS.
        /// </summary>
        public static VMParameter VmRadiusInner()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("C8B6F6BB-AEB9-4188-B3DD-3B4F2EB88FC6");

            return new VMParameter("VM RADIUS INNER",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        /// <summary>
        /// DuctSize spec, filled directly from CENTER RADIUS or derived from INNER RADIUS.
        /// </summary>
        public static VMParameter VmRadiusCenter()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("C1E8E4BD-DE64-4987-8A2A-37867C7C1B9A");

            return new VMParameter("VM RADIUS CENTER",
                GUID,
                SpecTypeId.DuctSize,
                CS,
                false);
        }

        /// <summary>
        /// Text; written only for straights.
        /// </summary>
        public static VMParameter VmLengthOption()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("B831D15D-E2D1-4D86-BD79-597830C78CD3");

            return new VMParameter("VM LENGTH OPTION",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Mass spec, written with the part's Weight when that weight is not zero.
        /// </summary>
        public static VMParameter VmWeight()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("2A056166-F1EB-4D0D-888B-EA1882640873");

            return new VMParameter("VM WEIGHT",
                GUID,
                SpecTypeId.Mass,
                CS,
                false);
        }

        /// <summary>
        /// Text summary of every fabrication dimension of the part, built by UpdateVmDims.
        /// </summary>
        public static VMParameter VmDimensions()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("95382428-6BD5-4012-8048-6703F0A38EEC");

            return new VMParameter("VM DIMENSIONS",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Text list of the part's ancillaries, built by UpdateVmAncillaries.
        /// </summary>
        public static VMParameter VmAncillaries()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("C54E8080-5E10-4CBA-B17D-A8B2AB7CB3DB");

            return new VMParameter("VM ANCILLARIES",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// "TRUE" or "FALSE" taken from IsBoughtOut.
        /// </summary>
        public static VMParameter VmBoughtOut()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("714B09A9-C856-4E22-B8D1-CDFA2756209D");

            return new VMParameter("VM BOUGHT OUT",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// "TRUE" or "FALSE" taken from HasDoubleWall; written only for non-hangers.
        /// </summary>
        public static VMParameter VmDoubleWall()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("EFF71F2B-E368-4DEC-8D6A-168B8635CA4F");

            return new VMParameter("VM DOUBLEWALL",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Material name for the double wall; skipped when the material value is 0.
        /// </summary>
        public static VMParameter VmDoubleWallMaterial()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("E5015F0A-6422-4CFA-A8A3-291DA436DEC7");

            return new VMParameter("VM DOUBLEWALL MATERIAL",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Area spec for the double-wall material area.
        /// </summary>
        public static VMParameter VmDoubleWallArea()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("29C41254-9D87-490B-8EAB-A7618166E2E3");

            return new VMParameter("VM DOUBLEWALL AREA",
                GUID,
                SpecTypeId.Area,
                CS,
                false);
        }

        /// <summary>
        /// Number spec; holds the double-wall thickness after FeetToInchOrMM conversion.
        /// </summary>
        public static VMParameter VmDoubleWallThickness()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("8F356EF5-0B87-4993-BA7C-63E1BC9DFBDF");

            return new VMParameter("VM DOUBLEWALL THICKNESS",
                GUID,
                SpecTypeId.Number,
                CS,
                false);
        }

        /// <summary>
        /// Builds the parameter for one loaded custom-data definition, bound to the fabrication
        /// categories. Its GUID comes from GenerateGUIDWithInt on the definition ID, which is the
        /// same value CleanCustomDataParameters compares against. Its name is the custom-data
        /// prefix plus the definition's ToString().
        /// </summary>
        public static VMParameter VmCustomData(WELVANORCustomData NewWELVANORCustomData)
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = VMParameter.GenerateGUIDWithInt(NewWELVANORCustomData.ID);

            // Text is the default storage type. Only Real maps to Number and only Integer maps
            // to Integer, so every other custom-data type is stored as text.
            ForgeTypeId ForgeTypeId = SpecTypeId.String.Text;
            if (NewWELVANORCustomData.GetDataType() == FabricationCustomDataType.Real) { ForgeTypeId = SpecTypeId.Number; }
            if (NewWELVANORCustomData.GetDataType() == FabricationCustomDataType.Integer) { ForgeTypeId = SpecTypeId.Int.Integer; }

            return new VMParameter(VMParameter.GetCustomDataNamePrefix() + NewWELVANORCustomData.ToString(),
                GUID,
                ForgeTypeId,
                CS,
                false);
        }

        /// <summary>
        /// Text "TRUE" or "FALSE"; written only for straights.
        /// </summary>
        public static VMParameter VmHasTap()
        {
            CategorySet CS = GetFabCategories();

            Guid GUID = new Guid("25CDEF51-8056-43E7-83C7-B4F4E42CB115");


            return new VMParameter("VM HAS TAP",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }
        #endregion

        #region HANGER PARAMETERS
        /// <summary>
        /// Hanger parameters bind only to the fabrication hangers category. This one is a Length
        /// holding the bearer centerline length.
        /// </summary>
        public static VMParameter VmBearingLength()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("D599C7FC-6E62-47DA-B74D-65C9A48D05FB");

            return new VMParameter("VM BEARING LENGTH",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// Named ROD LENGTH A; it receives GetRodLengthA.
        /// </summary>
        public static VMParameter VmRod0Length()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("975D645D-EC7E-4FE7-B6F2-65605091508A");

            return new VMParameter("VM ROD LENGTH A",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// Named ROD LENGTH B; it receives GetRodLengthB.
        /// </summary>
        public static VMParameter VmRod1Length()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("682D911C-3708-4C5D-889F-25FD5A61C255");

            return new VMParameter("VM ROD LENGTH B",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// Length spec for the rod diameter, skipped when the diameter is zero.
        /// </summary>
        public static VMParameter VmRodDiameter()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("B328B4E6-C14F-4794-A6B0-36527F09E7BC");

            return new VMParameter("VM ROD DIAMETER",
                GUID,
                SpecTypeId.Length,
                CS,
                false);
        }

        /// <summary>
        /// Text holding the upper-cased ancillary name of the hanger's rod kit.
        /// </summary>
        public static VMParameter VmRodKit()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("AF9F5B66-F4AE-4552-8D8D-66905AA87326");

            return new VMParameter("VM ROD KIT",
                GUID,
                SpecTypeId.String.Text,
                CS,
                false);
        }

        /// <summary>
        /// Mass spec bound to hangers only.
        /// </summary>
        public static VMParameter VmHangerLoad()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("A038928C-D149-48CF-AA75-5530A7A1D8E1");

            return new VMParameter("VM HANGER LOAD",
                GUID,
                SpecTypeId.Mass,
                CS,
                false);
        }

        /// <summary>
        /// Integer spec, written from GetRodCount when the count is not zero.
        /// </summary>
        public static VMParameter VmVerticalSupportCount()
        {
            CategorySet CS = VMParameters.GetFabHangerCategories();

            Guid GUID = new Guid("210C5495-A052-46E2-816D-054747725CFE");

            return new VMParameter("VM VERTICAL SUPPORT COUNT",
                GUID,
                SpecTypeId.Int.Integer,
                CS,
                false);
        }
        #endregion

        #region UPDATE PARAMETERS
        /// <summary>
        /// Writes the element's lowest point from GetBottom with no zero test, so zero and negative
        /// elevations are stored. The ?. skips elements where the parameter is not bound.
        /// </summary>
        private static void UpdateVmLowestElevation(MepElement MepElement)
        {
            double Elevation = MepElement.GetBottom();

            VmElevationLow().GetParameterForElement(MepElement.Element)?.Set(Elevation);
        }

        /// <summary>
        /// Writes the highest point from GetTop with no zero test.
        /// </summary>
        private static void UpdateVmHighestElevation(MepElement MepElement)
        {
            double Elevation = MepElement.GetTop();

            VmElevationHigh().GetParameterForElement(MepElement.Element)?.Set(Elevation);
        }

        /// <summary>
        /// Non-positive diameters are skipped, so an element with no usable diameter keeps whatever
        /// value it had.
        /// </summary>
        private static void UpdateVmEquivalentDiameter(MepElement MepElement)
        {
            double Diameter = MepElement.GetEquivalentDiameter();

            if (Diameter > 0)
            {
                VmEquivalentDiameter().GetParameterForElement(MepElement.Element)?.Set(Diameter);
            }
        }

        /// <summary>
        /// Works in two stages. Non-hanger fabrication parts first get C1–C4 TYPE from their first
        /// four WELVANORConnector end connectors. Then every element gets size, width, height and
        /// shape for its first four valid-shape end connectors, capped at one for hangers, plus the
        /// perimeter total and the connector count.
        /// </summary>
        private static void UpdateVmConnectors(MepElement MepElement)
        {
            // PARTS
            FabricationPart Part = MepElement.GetFabricationPart();
            bool IsHanger = MepElement.IsFabHanger();

            // Hangers skip the TYPE values, and elements that are not fabrication parts have no
            // Part, so they skip them too.
            if (Part != null && !IsHanger)
            {
                List<WELVANORConnector> Connectors = WELVANORConnector.GetEndConnectors(Part);

                // The loop stops at four. A part with two connectors writes only C1 and C2 TYPE
                // and leaves C3 and C4 as they were.
                for (int i = 0; i < Math.Min(Connectors.Count, 4); i++)
                {
                    if (i == 0) { VmC1Type().GetParameterForElement(Part)?.Set(Connectors[i].ConnectorDefinition.ToString()); }
                    if (i == 1) { VmC2Type().GetParameterForElement(Part)?.Set(Connectors[i].ConnectorDefinition.ToString()); }
                    if (i == 2) { VmC3Type().GetParameterForElement(Part)?.Set(Connectors[i].ConnectorDefinition.ToString()); }
                    if (i == 3) { VmC4Type().GetParameterForElement(Part)?.Set(Connectors[i].ConnectorDefinition.ToString()); }
                }
            }


            // ALL ELEMENTS
            double Perimeter = 0;

            // Taken from the element's own connector manager, separately from the
            // WELVANORConnector list used for the TYPE values above.
            List<Connector> Connectors2 = MepElement.ConnectorManager.Connectors.GetEndConnectorsWithValidShape();

            int EndConnectorCount = Connectors2.Count;

            // A hanger describes only one connector, so C2–C4 values and their perimeters are
            // never written for it.
            if (IsHanger) { EndConnectorCount = Math.Min(EndConnectorCount, 1); }

            for (int i = 0; i < Math.Min(EndConnectorCount, 4); i++)
            {
                Connector C = Connectors2[i];

                // Width and height are written only when positive. A connector that reports 0 for
                // height leaves its HEIGHT parameter untouched, while size and shape are still
                // written.
                double Width = C.Width();

                double Height = C.Height();

                string Size = C.GetSizeString();

                // The perimeter is summed only over the connectors actually written. A hanger with
                // three connectors contributes only the first one's perimeter.
                double P = C.GetPerimeter();

                string Shape = C.GetShape();

                if (i == 0)
                {
                    VmC1Size().GetParameterForElement(MepElement.Element)?.Set(Size);
                    if (Width > 0) { VmC1Width().GetParameterForElement(MepElement.Element)?.Set(Width); }
                    if (Height > 0) { VmC1Height().GetParameterForElement(MepElement.Element)?.Set(Height); }
                    VmC1Shape().GetParameterForElement(MepElement.Element)?.Set(Shape);
                    Perimeter += P;
                }
                else if (i == 1)
                {
                    VmC2Size().GetParameterForElement(MepElement.Element)?.Set(Size);
                    if (Width > 0) { VmC2Width().GetParameterForElement(MepElement.Element)?.Set(Width); }
                    if (Height > 0) { VmC2Height().GetParameterForElement(MepElement.Element)?.Set(Height); }
                    VmC2Shape().GetParameterForElement(MepElement.Element)?.Set(Shape);
                    Perimeter += P;
                }
                else if (i == 2)
                {
                    VmC3Size().GetParameterForElement(MepElement.Element)?.Set(Size);
                    if (Width > 0) { VmC3Width().GetParameterForElement(MepElement.Element)?.Set(Width); }
                    if (Height > 0) { VmC3Height().GetParameterForElement(MepElement.Element)?.Set(Height); }
                    VmC3Shape().GetParameterForElement(MepElement.Element)?.Set(Shape);
                    Perimeter += P;
                }
                else if (i == 3)
                {
                    VmC4Size().GetParameterForElement(MepElement.Element)?.Set(Size);
                    if (Width > 0) { VmC4Width().GetParameterForElement(MepElement.Element)?.Set(Width); }
                    if (Height > 0) { VmC4Height().GetParameterForElement(MepElement.Element)?.Set(Height); }
                    VmC4Shape().GetParameterForElement(MepElement.Element)?.Set(Shape);
                    Perimeter += P;
                }
            }

            // A zero total is not written, so elements whose connectors report no perimeter keep
            // their previous value.
            if (Perimeter != 0)
            {
                VmConnectorPerimeter().GetParameterForElement(MepElement.Element)?.Set(Perimeter);
            }

            // The count is the full number of valid-shape end connectors, not the capped loop
            // count. A fitting with 5 such connectors writes C1–C4 but a count of 5; a hanger with
            // 3 writes only C1 but a count of 3.
            if (Connectors2.Count != 0)
            {
                VmConnectorCount().GetParameterForElement(MepElement.Element)?.Set(Connectors2.Count);
            }
        }

        /// <summary>
        /// Runs only in workshared documents and only for elements on a valid workset; otherwise
        /// nothing is written.
        /// </summary>
        private static void UpdateVmWorkset(MepElement MepElement)
        {
            if (VMREVIT.Document.IsWorkshared && MepElement.Element.WorksetId != WorksetId.InvalidWorksetId)
            {
                WorksetTable WST = VMREVIT.Document.GetWorksetTable();

                Workset W = WST.GetWorkset(MepElement.Element.WorksetId);

                if (W != null)
                {
                    VmWorkset().GetParameterForElement(MepElement.Element)?.Set(W.Name.ToUpper());
                    return;
                }
            }
        }

        private static void UpdateVmLevel(MepElement MepElement)
        {
            // An element whose LevelId resolves to no level is skipped.
            Level L = VMREVIT.Document.GetLevel(MepElement.Element.LevelId);

            if (L != null)
            {
                VmLevel().GetParameterForElement(MepElement.Element)?.Set(L.Name.ToUpper());
            }
        }

        /// <summary>
        /// A zero length means there is nothing to record, so the stored value is left as it is.
        /// </summary>
        private static void UpdateVmCenterLineLength(MepElement MepElement)
        {
            double Length = MepElement.GetCenterLineLength();

            if (Length == 0) { return; }

            VmCenterLineLength().GetParameterForElement(MepElement.Element)?.Set(Length);
        }

        /// <summary>
        /// A zero volume is skipped the same way, leaving the previous value.
        /// </summary>
        private static void UpdateVmVolume(MepElement MepElement)
        {
            double Volume = MepElement.GetVolume();

            if (Volume == 0) { return; }

            VmVolume().GetParameterForElement(MepElement.Element)?.Set(Volume);
        }

        #region POINTS
        /// <summary>
        /// Fills the C1, MP and C2 point groups. From each of the three lists, indices 0–4 are
        /// read: index 0 is the base point and indices 1–4 are its A–D points. The mid and C2 lists
        /// are derived from the primary list. A null primary list writes nothing; a null mid or C2
        /// list skips only that group.
        /// </summary>
        private static void UpdateVmPoints(MepElement MepElement)
        {
            List<XYZ> MEPCurvePoints = MepElement.GetPrimaryConnectorLayoutPoints();

            if (MEPCurvePoints == null) { return; }

            // Each point is converted with ToPointCoordinateSystemSettings before its X, Y and Z
            // are split into separate Number parameters.
            XYZ PointC1 = MEPCurvePoints[0].ToPointCoordinateSystemSettings();

            XYZ PointC1A = MEPCurvePoints[1].ToPointCoordinateSystemSettings();

            XYZ PointC1B = MEPCurvePoints[2].ToPointCoordinateSystemSettings();

            XYZ PointC1C = MEPCurvePoints[3].ToPointCoordinateSystemSettings();

            XYZ PointC1D = MEPCurvePoints[4].ToPointCoordinateSystemSettings();

            VmPointC1X().GetParameterForElement(MepElement.Element)?.Set(PointC1.X);
            VmPointC1Y().GetParameterForElement(MepElement.Element)?.Set(PointC1.Y);
            VmPointC1Z().GetParameterForElement(MepElement.Element)?.Set(PointC1.Z);

            VmPointC1AX().GetParameterForElement(MepElement.Element)?.Set(PointC1A.X);
            VmPointC1AY().GetParameterForElement(MepElement.Element)?.Set(PointC1A.Y);
            VmPointC1AZ().GetParameterForElement(MepElement.Element)?.Set(PointC1A.Z);

            VmPointC1BX().GetParameterForElement(MepElement.Element)?.Set(PointC1B.X);
            VmPointC1BY().GetParameterForElement(MepElement.Element)?.Set(PointC1B.Y);
            VmPointC1BZ().GetParameterForElement(MepElement.Element)?.Set(PointC1B.Z);

            VmPointC1CX().GetParameterForElement(MepElement.Element)?.Set(PointC1C.X);
            VmPointC1CY().GetParameterForElement(MepElement.Element)?.Set(PointC1C.Y);
            VmPointC1CZ().GetParameterForElement(MepElement.Element)?.Set(PointC1C.Z);

            VmPointC1DX().GetParameterForElement(MepElement.Element)?.Set(PointC1D.X);
            VmPointC1DY().GetParameterForElement(MepElement.Element)?.Set(PointC1D.Y);
            VmPointC1DZ().GetParameterForElement(MepElement.Element)?.Set(PointC1D.Z);


            // Mid points are computed from the primary layout list, which has already been checked
            // for null.
            List<XYZ> MEPCurveMidPoints = MepElement.GetMidLayoutPoints(MEPCurvePoints);

            // A null mid-point list leaves the whole MP group untouched.
            if (MEPCurveMidPoints != null)
            {
                XYZ PointMP = MEPCurveMidPoints[0].ToPointCoordinateSystemSettings();

                XYZ PointMPA = MEPCurveMidPoints[1].ToPointCoordinateSystemSettings();

                XYZ PointMPB = MEPCurveMidPoints[2].ToPointCoordinateSystemSettings();

                XYZ PointMPC = MEPCurveMidPoints[3].ToPointCoordinateSystemSettings();

                XYZ PointMPD = MEPCurveMidPoints[4].ToPointCoordinateSystemSettings();

                VmPointMPX().GetParameterForElement(MepElement.Element)?.Set(PointMP.X);
                VmPointMPY().GetParameterForElement(MepElement.Element)?.Set(PointMP.Y);
                VmPointMPZ().GetParameterForElement(MepElement.Element)?.Set(PointMP.Z);

                VmPointMPAX().GetParameterForElement(MepElement.Element)?.Set(PointMPA.X);
                VmPointMPAY().GetParameterForElement(MepElement.Element)?.Set(PointMPA.Y);
                VmPointMPAZ().GetParameterForElement(MepElement.Element)?.Set(PointMPA.Z);

                VmPointMPBX().GetParameterForElement(MepElement.Element)?.Set(PointMPB.X);
                VmPointMPBY().GetParameterForElement(MepElement.Element)?.Set(PointMPB.Y);
                VmPointMPBZ().GetParameterForElement(MepElement.Element)?.Set(PointMPB.Z);

                VmPointMPCX().GetParameterForElement(MepElement.Element)?.Set(PointMPC.X);
                VmPointMPCY().GetParameterForElement(MepElement.Element)?.Set(PointMPC.Y);
                VmPointMPCZ().GetParameterForElement(MepElement.Element)?.Set(PointMPC.Z);

                VmPointMPDX().GetParameterForElement(MepElement.Element)?.Set(PointMPD.X);
                VmPointMPDY().GetParameterForElement(MepElement.Element)?.Set(PointMPD.Y);
                VmPointMPDZ().GetParameterForElement(MepElement.Element)?.Set(PointMPD.Z);
            }

            // C2 points are also derived from the primary layout list.
            List<XYZ> MEPCurveC2Points = MepElement.GetC2LayoutPoints(MEPCurvePoints);

            // A null C2 list leaves the whole C2 group untouched.
            if (MEPCurveC2Points != null)
            {
                XYZ PointC2 = MEPCurveC2Points[0].ToPointCoordinateSystemSettings();

                XYZ PointC2A = MEPCurveC2Points[1].ToPointCoordinateSystemSettings();

                XYZ PointC2B = MEPCurveC2Points[2].ToPointCoordinateSystemSettings();

                XYZ PointC2C = MEPCurveC2Points[3].ToPointCoordinateSystemSettings();

                XYZ PointC2D = MEPCurveC2Points[4].ToPointCoordinateSystemSettings();

                VmPointC2X().GetParameterForElement(MepElement.Element)?.Set(PointC2.X);
                VmPointC2Y().GetParameterForElement(MepElement.Element)?.Set(PointC2.Y);
                VmPointC2Z().GetParameterForElement(MepElement.Element)?.Set(PointC2.Z);

                VmPointC2AX().GetParameterForElement(MepElement.Element)?.Set(PointC2A.X);
                VmPointC2AY().GetParameterForElement(MepElement.Element)?.Set(PointC2A.Y);
                VmPointC2AZ().GetParameterForElement(MepElement.Element)?.Set(PointC2A.Z);

                VmPointC2BX().GetParameterForElement(MepElement.Element)?.Set(PointC2B.X);
                VmPointC2BY().GetParameterForElement(MepElement.Element)?.Set(PointC2B.Y);
                VmPointC2BZ().GetParameterForElement(MepElement.Element)?.Set(PointC2B.Z);

                VmPointC2CX().GetParameterForElement(MepElement.Element)?.Set(PointC2C.X);
                VmPointC2CY().GetParameterForElement(MepElement.Element)?.Set(PointC2C.Y);
                VmPointC2CZ().GetParameterForElement(MepElement.Element)?.Set(PointC2C.Z);

                VmPointC2DX().GetParameterForElement(MepElement.Element)?.Set(PointC2D.X);
                VmPointC2DY().GetParameterForElement(MepElement.Element)?.Set(PointC2D.Y);
                VmPointC2DZ().GetParameterForElement(MepElement.Element)?.Set(PointC2D.Z);
            }
        }
        #endregion

        #region POINTS - HANGERS
        /// <summary>
        /// Hanger version of the point update. The five primary layout points fill the MP group,
        /// not C1. C1 and C2 get only X, Y and Z, taken from the end connectors at positions 1 and
        /// 2; position 0 is not written to any point parameter.
        /// </summary>
        private static void UpdateVmHangerPoints(MepElement MepElement)
        {
            // Repeats the caller's hanger test, so non-hangers return at once.
            if (!MepElement.IsFabHanger()) { return; }

            List<XYZ> MepElementPoints = MepElement.GetPrimaryConnectorLayoutPoints();

            // Without layout points, neither the MP group nor the connector points are written.
            if (MepElementPoints == null) { return; }

            XYZ PointMP = MepElementPoints[0].ToPointCoordinateSystemSettings();

            XYZ PointMPA = MepElementPoints[1].ToPointCoordinateSystemSettings();

            XYZ PointMPB = MepElementPoints[2].ToPointCoordinateSystemSettings();

            XYZ PointMPC = MepElementPoints[3].ToPointCoordinateSystemSettings();

            XYZ PointMPD = MepElementPoints[4].ToPointCoordinateSystemSettings();


            VmPointMPX().GetParameterForElement(MepElement.Element)?.Set(PointMP.X);
            VmPointMPY().GetParameterForElement(MepElement.Element)?.Set(PointMP.Y);
            VmPointMPZ().GetParameterForElement(MepElement.Element)?.Set(PointMP.Z);

            VmPointMPAX().GetParameterForElement(MepElement.Element)?.Set(PointMPA.X);
            VmPointMPAY().GetParameterForElement(MepElement.Element)?.Set(PointMPA.Y);
            VmPointMPAZ().GetParameterForElement(MepElement.Element)?.Set(PointMPA.Z);

            VmPointMPBX().GetParameterForElement(MepElement.Element)?.Set(PointMPB.X);
            VmPointMPBY().GetParameterForElement(MepElement.Element)?.Set(PointMPB.Y);
            VmPointMPBZ().GetParameterForElement(MepElement.Element)?.Set(PointMPB.Z);

            VmPointMPCX().GetParameterForElement(MepElement.Element)?.Set(PointMPC.X);
            VmPointMPCY().GetParameterForElement(MepElement.Element)?.Set(PointMPC.Y);
            VmPointMPCZ().GetParameterForElement(MepElement.Element)?.Set(PointMPC.Z);

            VmPointMPDX().GetParameterForElement(MepElement.Element)?.Set(PointMPD.X);
            VmPointMPDY().GetParameterForElement(MepElement.Element)?.Set(PointMPD.Y);
            VmPointMPDZ().GetParameterForElement(MepElement.Element)?.Set(PointMPD.Z);


            // This end-connector list is not filtered by shape, unlike the one in
            // UpdateVmConnectors.
            List<Connector> Connectors = MepElement.ConnectorManager.Connectors.GetEndConnectors();

            // Connector points are written only when the list is long enough: two end connectors
            // give C1, three give C1 and C2. The A–D variants are never written for hangers.
            if (Connectors.Count > 1)
            {
                Connector C1 = Connectors[1];

                XYZ C1Point = C1.Origin.ToPointCoordinateSystemSettings();

                VmPointC1X().GetParameterForElement(MepElement.Element)?.Set(C1Point.X);
                VmPointC1Y().GetParameterForElement(MepElement.Element)?.Set(C1Point.Y);
                VmPointC1Z().GetParameterForElement(MepElement.Element)?.Set(C1Point.Z);
            }

            if (Connectors.Count > 2)
            {
                Connector C2 = Connectors[2];

                XYZ C2Point = C2.Origin.ToPointCoordinateSystemSettings();

                VmPointC2X().GetParameterForElement(MepElement.Element)?.Set(C2Point.X);
                VmPointC2Y().GetParameterForElement(MepElement.Element)?.Set(C2Point.Y);
                VmPointC2Z().GetParameterForElement(MepElement.Element)?.Set(C2Point.Z);
            }
        }
        #endregion
        #endregion

        #region UPDATE FABRICATION PARAMETERS
        /// <summary>
        /// Prefers ProductShortDescription. When it is blank or whitespace, the formatted built-in
        /// FABRICATION_PART_DESCRIPTION value is used instead. Either text is upper-cased.
        /// </summary>
        private static void UpdateVmName(FabricationPart Part)
        {
            if (!string.IsNullOrWhiteSpace(Part.ProductShortDescription))
            {
                VmName().GetParameterForElement(Part)?.Set(Part.ProductShortDescription.ToUpper());
            }
            else
            {
                VmName().GetParameterForElement(Part)?.Set(Part.get_Parameter(BuiltInParameter.FABRICATION_PART_DESCRIPTION).AsValueString().ToUpper());
            }
        }

        /// <summary>
        /// An empty Size leaves the parameter unchanged.
        /// </summary>
        private static void UpdateVmSize(FabricationPart Part)
        {
            if (Part.Size == "") { return; }

            VmSize().GetParameterForElement(Part)?.Set(Part.Size);
        }

        /// <summary>
        /// The pattern match both null-checks the built-in parameter and names it. GetStringValue
        /// then upper-cases the text and turns a missing value into "", which writes nothing.
        /// </summary>
        private static void UpdateVmProductEntry(FabricationPart Part)
        {
            if (Part.get_Parameter(BuiltInParameter.FABRICATION_PRODUCT_ENTRY) is Parameter P)
            {
                string Str = GetStringValue(P);

                if (Str == "") { return; }

                VmProductEntry().GetParameterForElement(Part)?.Set(Str);
            }
        }

        private static void UpdateVmProductCode(FabricationPart Part)
        {
            // Upper-cased before the empty test; an empty product code writes nothing.
            string Value = Part.ProductCode.ToUpper();

            if (Value == "") { return; }

            VmProductCode().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmCID(FabricationPart Part)
        {
            string Value = Part.ItemCustomId.ToString();

            if (Value == "") { return; }

            VmCID().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmService(FabricationPart Part)
        {
            // The service object's ToString() supplies the stored text.
            string Value = Part.GetService().ToString();

            if (Value == "") { return; }

            VmService().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmServiceAbv(FabricationPart Part)
        {
            // An empty service abbreviation writes nothing.
            string Value = Part.ServiceAbbreviation.ToUpper();

            if (Value == "") { return; }

            VmServiceAbv().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins. A part that passes IsTap is
        /// labelled TAP even if a later test such as IsAStraight would also pass. Anything that
        /// matches none of the six tests becomes FITTING. Every branch sets a value, so the label
        /// is refreshed on each update.
        /// </summary>
        private static void UpdateVmItemType(FabricationPart Part)
        {
            Parameter P = VmItemType().GetParameterForElement(Part);

            if (Part.IsTap())
            {
                P.Set("TAP");
            }
            else if (Part.IsAStraight())
            {
                P.Set("STRAIGHT");
            }
            else if (Part.IsAnElbow())
            {
                P.Set("ELBOW");
            }
            else if (Part.IsTransition())
            {
                P.Set("TRANSITION");
            }
            else if (Part.IsAHanger())
            {
                P.Set("HANGER");
            }
            else if (Part.IsCoupling())
            {
                P.Set("COUPLING");
            }
            else
            {
                P.Set("FITTING");
            }
        }

        private static void UpdateVmServiceType(FabricationPart Part)
        {
            // The service type's GetName supplies the text; an empty name writes nothing.
            string Value = Part.GetServiceType().GetName();

            if (Value == "") { return; }

            VmServiceType().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmSpec(FabricationPart Part)
        {
            // The WELVANORSpec wrapper turns the specification into text; empty text writes
            // nothing.
            string Value = new WELVANORSpec(Part.Specification).ToString();

            if (Value == "") { return; }

            VmSpec().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmMaterial(FabricationPart Part)
        {
            // The WELVANORMaterial wrapper turns the material into text; empty text writes
            // nothing.
            string Value = new WELVANORMaterial(Part.Material).ToString();

            if (Value == "") { return; }

            VmMaterial().GetParameterForElement(Part)?.Set(new WELVANORMaterial(Part.Material).ToString());
        }

        /// <summary>
        /// The value is converted by FeetToInchOrMM before the zero test and the write, so the
        /// Number parameter holds display-unit values. A thickness of 0 skips the write.
        /// </summary>
        private static void UpdateVmMaterialThickness(FabricationPart Part)
        {
            double Value = Part.MaterialThickness.FeetToInchOrMM();

            if (Value == 0) { return; }

            VmMaterialThickness().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmMaterialArea(FabricationPart Part)
        {
            // A zero area leaves the stored value unchanged.
            double Value = Part.Area();

            if (Value == 0) { return; }

            VmMaterialArea().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmInsulationSpec(FabricationPart Part)
        {
            // The WELVANORInsulationSpec wrapper supplies the text; empty text writes nothing.
            string Value = new WELVANORInsulationSpec(Part.InsulationSpecification).ToString();

            if (Value == "") { return; }

            VmInsulationSpec().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// InsulationThickness is written unconverted into a unit-aware spec, unlike the material
        /// thickness above.
        /// </summary>
        private static void UpdateVmInsulationThickness(FabricationPart Part)
        {
            double Value = Part.InsulationThickness;

            if (Value == 0) { return; }

            VmInsulationThickness().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmInsulationType(FabricationPart Part)
        {
            // Upper-cased insulation type; empty text writes nothing.
            string Value = Part.InsulationType.ToUpper();

            if (Value == "") { return; }

            VmInsulationType().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// LiningThickness is written unconverted, with zero skipped.
        /// </summary>
        private static void UpdateVmLinerThickness(FabricationPart Part)
        {
            double Value = Part.LiningThickness;

            if (Value == 0) { return; }

            VmLinerThickness().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmLinerType(FabricationPart Part)
        {
            // Upper-cased lining type; empty text writes nothing.
            string Value = Part.LiningType.ToUpper();

            if (Value == "") { return; }

            VmLinerType().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Always written as "TRUE" or "FALSE" from the boolean, so false is recorded too.
        /// </summary>
        private static void UpdateVmBoughtOut(FabricationPart Part)
        {
            VmBoughtOut().GetParameterForElement(Part)?.Set(Part.IsBoughtOut.ToString().ToUpper());
        }

        /// <summary>
        /// Always written as "TRUE" or "FALSE" from HasDoubleWall.
        /// </summary>
        private static void UpdateVmDoubleWall(FabricationPart Part)
        {
            VmDoubleWall().GetParameterForElement(Part)?.Set(Part.HasDoubleWall.ToString().ToUpper());
        }

        /// <summary>
        /// A material value of 0 is treated as none and skipped. Any other value is turned into a
        /// name through WELVANORMaterial.
        /// </summary>
        private static void UpdateVmDoublewallMaterial(FabricationPart Part)
        {
            int Value = Part.DoubleWallMaterial;

            if (Value == 0) { return; }

            VmDoubleWallMaterial().GetParameterForElement(Part)?.Set(new WELVANORMaterial(Value).ToString());
        }

        /// <summary>
        /// Converted with FeetToInchOrMM like VM MATERIAL THICKNESS, but the zero test runs on the
        /// raw value before conversion.
        /// </summary>
        private static void UpdateVmDoubleWallThickness(FabricationPart Part)
        {
            double Value = Part.DoubleWallMaterialThickness;

            if (Value == 0) { return; }

            VmDoubleWallThickness().GetParameterForElement(Part)?.Set(Value.FeetToInchOrMM());
        }

        /// <summary>
        /// Raw double-wall area, skipped when zero.
        /// </summary>
        private static void UpdateVmDoubleWallArea(FabricationPart Part)
        {
            double Value = Part.DoubleWallMaterialArea;

            if (Value == 0) { return; }

            VmDoubleWallArea().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// The WELVANORStatus wrapper turns the part status into text; empty text writes nothing.
        /// </summary>
        public static void UpdateVmFabStatus(FabricationPart Part)
        {
            string Value = new WELVANORStatus(Part.PartStatus).ToString();

            if (Value == "") { return; }

            VmFabStatus().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Upper-cased notes; empty notes leave the stored value as it is.
        /// </summary>
        public static void UpdateVmFabNotes(FabricationPart Part)
        {
            string Value = Part.Notes.ToUpper();

            if (Value == "") { return; }

            VmFabNotes().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Upper-cased spool name; an empty name writes nothing.
        /// </summary>
        public static void UpdateVmSpoolName(FabricationPart Part)
        {
            string Value = Part.SpoolName.ToUpper();

            if (Value == "") { return; }

            VmSpoolName().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Upper-cased alias; an empty alias writes nothing.
        /// </summary>
        public static void UpdateVmAlias(FabricationPart Part)
        {
            string Value = Part.Alias.ToUpper();

            if (Value == "") { return; }

            VmAlias().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Copies the built-in part angle whenever the part has that parameter, including an angle
        /// of 0. Unlike most updaters here, there is no zero test.
        /// </summary>
        public static void UpdateVmAngle(FabricationPart Part)
        {
            if (Part.get_Parameter(BuiltInParameter.FABRICATION_PART_ANGLE) is Parameter P)
            {
                if (P.AsDouble() is double Value)
                {
                    VmAngle().GetParameterForElement(Part)?.Set(Value);
                }
            }
        }

        #region DIMENSIONS
        /// <summary>
        /// Joins every fabrication dimension into one text value: "NAME: value" pairs separated by
        /// ", ". Angular dimensions use the Angle spec; other dimensions use PipeSize for piping
        /// parts and DuctSize for the rest, each formatted with the document units. A part with
        /// WIDTH and ANGLE dimensions gives "WIDTH: &lt;w&gt;, ANGLE: &lt;a&gt;", and a part with
        /// no dimensions writes nothing.
        /// </summary>
        private static void UpdateVmDims(FabricationPart Part)
        {
            Parameter DimensionParam = VmDimensions().GetParameterForElement(Part);

            IList<FabricationDimensionDefinition> FabricationDimensionDefinitions = Part.GetDimensions();

            // The domain decides between pipe-size and duct-size formatting for non-angular
            // values.
            ConnectorDomainType Domain = Part.DomainType;

            string Output = "";

            for (int i = 0; i < FabricationDimensionDefinitions.Count; i++)
            {
                FabricationDimensionDefinition Dimension = FabricationDimensionDefinitions[i];

                string DimensionName = Dimension.Name.ToUpper();

                string Extension = ", ";
                // The last pair gets no trailing separator.
                if (i == FabricationDimensionDefinitions.Count - 1) { Extension = ""; }

                double DimensionValue = Part.GetDimensionValue(Dimension);

                FabricationDimensionUnitType UnitType = Dimension.UnitType;

                // Angular dimensions are tested first, so angles on piping parts are still
                // formatted as angles.
                if (UnitType == FabricationDimensionUnitType.Angular)
                {
                    // The fourth argument is forEditing, so the value is formatted in the form
                    // used for editing rather than for display.
                    string AngleString = UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), SpecTypeId.Angle, DimensionValue, true, new FormatValueOptions());

                    Output += DimensionName + ": " + AngleString + Extension;
                }
                else if (Domain == ConnectorDomainType.Piping)
                {
                    string PipeString = UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), SpecTypeId.PipeSize, DimensionValue, true, new FormatValueOptions());

                    Output += DimensionName + ": " + PipeString + Extension;
                }
                else
                {
                    string DuctString = UnitFormatUtils.Format(VMREVIT.Document.GetUnits(), SpecTypeId.DuctSize, DimensionValue, true, new FormatValueOptions());

                    Output += DimensionName + ": " + DuctString + Extension;
                }
            }

            if (Output == "") { return; }

            DimensionParam.Set(Output);
        }

        /// <summary>
        /// Writes up to four extension dimensions to EXT1–EXT4.
        /// </summary>
        private static void UpdateVmEXT(FabricationPart Part)
        {
            IList<FabricationDimensionDefinition> FabricationDimensionDefinitions = Part.GetDimensions();

            // Extensions are taken in the order the part lists its dimensions. Only fixed linear
            // dimensions with "EXTENSION" in their name qualify.
            List<FabricationDimensionDefinition> List = FabricationDimensionDefinitions
                .Where(x => x.Name.ToUpper().Contains("EXTENSION") &&
                x.Type == FabricationDimensionType.Fixed &&
                x.UnitType == FabricationDimensionUnitType.Linear)
                .ToList();

            for (int i = 0; i < List.Count(); i++)
            {
                FabricationDimensionDefinition Dimension = List[i];

                double DimensionValue = Part.GetDimensionValue(Dimension);

                // A non-positive value is skipped without shifting the rest. If the first
                // extension is 0 and the second is 50, EXT1 is untouched and EXT2 gets 50.
                // Extensions past the fourth are ignored.
                if (DimensionValue <= 0) { continue; }

                if (i == 0)
                {
                    Parameter DimensionParam = VmEXT1().GetParameterForElement(Part);
                    DimensionParam.Set(DimensionValue);
                }
                else if (i == 1)
                {
                    Parameter DimensionParam = VmEXT2().GetParameterForElement(Part);
                    DimensionParam.Set(DimensionValue);
                }
                else if (i == 2)
                {
                    Parameter DimensionParam = VmEXT3().GetParameterForElement(Part);
                    DimensionParam.Set(DimensionValue);
                }
                else if (i == 3)
                {
                    Parameter DimensionParam = VmEXT4().GetParameterForElement(Part);
                    DimensionParam.Set(DimensionValue);
                }
            }
        }

        /// <summary>
        /// Prefers a fixed linear dimension named exactly INNER RADIUS, in any case. Without one,
        /// it derives the value from CENTER RADIUS minus half the primary connector width: a center
        /// radius of 12 with a width of 8 gives 12 − 4 = 8. If neither dimension exists, or the
        /// primary connector is null, nothing is written.
        /// </summary>
        private static void UpdateVmInnerRadius(FabricationPart Part)
        {
            // INNER RADIUS
            IList<FabricationDimensionDefinition> FabricationDimensionDefinitions = Part.GetDimensions();

            // The name match is exact after upper-casing, so "Inner Radius" matches but "Inner
            // Radius 2" does not.
            FabricationDimensionDefinition InnerRad = FabricationDimensionDefinitions
                .FirstOrDefault(x => x.Name.ToUpper() == "INNER RADIUS" &&
                x.Type == FabricationDimensionType.Fixed &&
                x.UnitType == FabricationDimensionUnitType.Linear);

            if (InnerRad != null)
            {
                double DimensionValue = Part.GetDimensionValue(InnerRad);

                Parameter DimensionParam = VmRadiusInner().GetParameterForElement(Part);

                DimensionParam.Set(DimensionValue);

                // Returning here means CENTER RADIUS is not consulted when INNER RADIUS exists.
                return;
            }

            FabricationDimensionDefinition CenterRad = FabricationDimensionDefinitions
                .FirstOrDefault(x => x.Name.ToUpper() == "CENTER RADIUS" &&
                x.Type == FabricationDimensionType.Fixed &&
                x.UnitType == FabricationDimensionUnitType.Linear);

            if (CenterRad != null)
            {
                // The primary connector's width supplies the half-width offset; without a
                // connector, no value is derived.
                Connector Connector = Part.PrimaryConnector();

                if (Connector != null)
                {
                    double DimensionValue = Part.GetDimensionValue(CenterRad);

                    Parameter DimensionParam = VmRadiusInner().GetParameterForElement(Part);

                    DimensionParam.Set(DimensionValue - Connector.Width() / 2);
                }
            }
        }

        /// <summary>
        /// Mirror of UpdateVmInnerRadius. CENTER RADIUS is used as it is; otherwise the value is
        /// INNER RADIUS plus half the primary connector width, so an inner radius of 8 with a width
        /// of 8 gives 12.
        /// </summary>
        private static void UpdateVmCenterRadius(FabricationPart Part)
        {
            IList<FabricationDimensionDefinition> FabricationDimensionDefinitions = Part.GetDimensions();

            FabricationDimensionDefinition CenterRad = FabricationDimensionDefinitions
                .FirstOrDefault(x => x.Name.ToUpper() == "CENTER RADIUS" &&
                x.Type == FabricationDimensionType.Fixed &&
                x.UnitType == FabricationDimensionUnitType.Linear);

            if (CenterRad != null)
            {
                double DimensionValue = Part.GetDimensionValue(CenterRad);

                Parameter DimensionParam = VmRadiusCenter().GetParameterForElement(Part);

                DimensionParam.Set(DimensionValue);

                // Returning here means INNER RADIUS is not consulted when CENTER RADIUS exists.
                return;
            }

            FabricationDimensionDefinition InnerRad = FabricationDimensionDefinitions
                .FirstOrDefault(x => x.Name.ToUpper() == "INNER RADIUS" &&
                x.Type == FabricationDimensionType.Fixed &&
                x.UnitType == FabricationDimensionUnitType.Linear);

            if (InnerRad != null)
            {
                Connector Connector = Part.PrimaryConnector();

                if (Connector != null)
                {
                    double DimensionValue = Part.GetDimensionValue(InnerRad);

                    Parameter DimensionParam = VmRadiusCenter().GetParameterForElement(Part);

                    DimensionParam.Set(DimensionValue + Connector.Width() / 2);
                }
            }
        }

        /// <summary>
        /// Straights only. It uses the calculated value text of the first Length-type dimension,
        /// upper-cased. Parts with no such dimension are left alone.
        /// </summary>
        private static void UpdateVmLengthOption(FabricationPart Part)
        {
            if (!Part.IsAStraight()) { return; }

            Parameter DimensionParam = VmLengthOption().GetParameterForElement(Part);

            IList<FabricationDimensionDefinition> FabricationDimensionDefinitions = Part.GetDimensions();

            // The first dimension of type Length is the one used.
            FabricationDimensionDefinition LengthDimension = FabricationDimensionDefinitions.FirstOrDefault(x => x.Type == FabricationDimensionType.Length);

            if (LengthDimension == null) { return; }

            string DimensionValue = Part.GetCalculatedDimensionValue(LengthDimension).ToUpper();

            // A blank calculated value is stored as "VALUE", so this path never sets the parameter
            // to an empty string.
            if (string.IsNullOrWhiteSpace(DimensionValue))
            {
                DimensionValue = "VALUE";
            }

            DimensionParam.Set(DimensionValue);
        }
        #endregion

        /// <summary>
        /// A zero weight leaves the stored value unchanged.
        /// </summary>
        private static void UpdateVmWeight(FabricationPart Part)
        {
            double Value = Part.Weight;

            if (Value == 0) { return; }

            VmWeight().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Builds one text entry per ancillary, sorted by Type and joined with " | ". Each entry
        /// has NAME and CODE, then WIDTH, DEPTH and LENGTH only when positive (converted with
        /// FeetToInchOrMM), then QUANTITY. Example: "NAME: A, CODE: X, LENGTH: 50, QUANTITY: 2 |
        /// NAME: B, CODE: Y, QUANTITY: 1". A part with no ancillaries writes nothing.
        /// </summary>
        private static void UpdateVmAncillaries(FabricationPart Part, FabricationConfiguration Config)
        {
            string Output = "";

            // OrderBy is stable, so ancillaries of the same Type keep the order in which the part
            // returns them.
            IOrderedEnumerable<FabricationAncillaryUsage> Ancillaries = Part.GetPartAncillaryUsage()
                .ToList()
                .OrderBy(x => x.Type);

            foreach (FabricationAncillaryUsage A in Ancillaries)
            {
                string Extension = "";

                // The separator goes before every entry except the first.
                if (!string.IsNullOrEmpty(Output)) { Extension += " | "; }

                // Ancillary names are looked up by id in the fabrication configuration and
                // upper-cased.
                Extension += "NAME: " + Config.GetAncillaryName(A.AncillaryId).ToUpper() + ", ";
                Extension += "CODE: " + A.ProductCode.ToUpper() + ", ";
                if (A.AncillaryWidthOrDiameter > 0) { Extension += "WIDTH: " + A.AncillaryWidthOrDiameter.FeetToInchOrMM().ToString() + ", "; }
                if (A.AncillaryDepth > 0) { Extension += "DEPTH: " + A.AncillaryDepth.FeetToInchOrMM().ToString() + ", "; }
                if (A.Length > 0) { Extension += "LENGTH: " + A.Length.FeetToInchOrMM().ToString() + ", "; }
                Extension += "QUANTITY: " + A.Quantity.ToString();

                Output += Extension;
            }

            if (!string.IsNullOrEmpty(Output))
            {
                VmAncillaries().GetParameterForElement(Part)?.Set(Output);
            }
        }

        /// <summary>
        /// Looks up the part's graphic spec in the database and lets its RevitMaterial write the
        /// material reference. Parts with no graphic spec, or without the parameter, are skipped.
        /// </summary>
        private static void UpdateVmRevitMaterial(FabricationPart Part, WELVANORDatabase VMDB)
        {
            WELVANORGraphicSpec GS = VMDB.GetGraphicSpec(Part);

            if (GS == null) { return; }

            Parameter VmRevitMaterialParameter = VmRevitMaterial().GetParameterForElement(Part);

            if (VmRevitMaterialParameter == null) { return; }

            GS.RevitMaterial.SetToParameter(VmRevitMaterialParameter);
        }

        /// <summary>
        /// For every currently loaded custom-data definition, reads the part's value with
        /// GetCustomData and passes non-empty values to SetCustomData; empty values are left alone.
        /// The definitions are fetched again on each call, once per part.
        /// </summary>
        public static void UpdateVmCustomData(FabricationPart Part)
        {
            List<WELVANORCustomData> LoadedCustomDataDefinitions = WELVANORCustomData.GetAllCustomData();

            foreach (WELVANORCustomData CD in LoadedCustomDataDefinitions)
            {
                string Value = Part.GetCustomData(CD);

                if (Value == "") { continue; }

                Part.SetCustomData(CD, Value);
            }
        }

        /// <summary>
        /// Straights only. The value is TRUE when GetTaps returns any tap and FALSE otherwise, so
        /// it is refreshed on every update of a straight.
        /// </summary>
        private static void UpdateVmHasTap(FabricationPart Part)
        {
            if (!Part.IsAStraight()) { return; }

            string Value = "FALSE";

            if (Part.GetTaps().Any()) { Value = "TRUE"; }

            VmHasTap().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Always writes TRUE or FALSE, depending on IsRiser.
        /// </summary>
        private static void UpdateVmIsRiser(MepElement MepElement)
        {
            string Value = "FALSE";

            if (MepElement.IsRiser()) { Value = "TRUE"; }

            VmIsRiser().GetParameterForElement(MepElement.Element)?.Set(Value);
        }

        private static void UpdateVmDomain(MepElement MepElement)
        {
            // An empty domain text writes nothing.
            string Value = MepElement.GetDomain();

            if (Value == "") { return; }

            VmDomain().GetParameterForElement(MepElement.Element)?.Set(Value);
        }

        #region HANGER PARAMETERS
        /// <summary>
        /// Hangers only: writes the length of the bearer centerline taken from the hosted info.
        /// Missing info, a null line or a zero length write nothing. Any exception while reading
        /// the bearer is caught, so one hanger cannot stop the rest of the batch.
        /// </summary>
        private static void UpdateVmBearingLength(FabricationPart Part)
        {
            if (!Part.IsAHanger()) { return; }

            FabricationHostedInfo Info = Part.GetHostedInfo();

            if (Info == null) { return; }

            try
            {
                Line L = Info.GetBearerCenterline();

                if (L == null) { return; }

                double Length = L.Length;

                if (Length == 0) { return; }

                VmBearingLength().GetParameterForElement(Part)?.Set(Length);
            }
            catch (Exception)
            {
            }
        }

        private static void UpdateVmRod0Length(FabricationPart Part)
        {
            // Zero rod lengths are skipped, leaving the previous value.
            double Value = Part.GetRodLengthA();

            if (Value == 0) { return; }

            VmRod0Length().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmRod1Length(FabricationPart Part)
        {
            double Value = Part.GetRodLengthB();

            if (Value == 0) { return; }

            VmRod1Length().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmRodDiameter(FabricationPart Part)
        {
            double Value = Part.GetRodDiameter();

            if (Value == 0) { return; }

            VmRodDiameter().GetParameterForElement(Part)?.Set(Value);
        }

        private static void UpdateVmVerticalSupportCount(FabricationPart Part)
        {
            // A rod count of zero means nothing is recorded.
            int Value = Part.GetRodCount();

            if (Value == 0) { return; }

            VmVerticalSupportCount().GetParameterForElement(Part)?.Set(Value);
        }

        /// <summary>
        /// Needs the configuration to turn the HangerRodKit id into an ancillary name. An id of 0
        /// means no rod kit and writes nothing.
        /// </summary>
        private static void UpdateVmRodKit(FabricationPart Part, FabricationConfiguration Config)
        {
            if (Config == null || !Part.IsAHanger()) { return; }

            string Value = "";

            if (Part.HangerRodKit != 0)
            {
                Value = Config.GetAncillaryName(Part.HangerRodKit).ToUpper();
            }

            if (Value == "") { return; }

            VmRodKit().GetParameterForElement(Part)?.Set(Value);
        }
        #endregion
        #endregion

        #region AUTOPARAMETER UPDATING
        /// <summary>
        /// Core update loop that runs inside the caller's transaction T. It stops early for family
        /// documents, when the document has no fabrication configuration, or when GetVDCDatabase
        /// returns null. The parameter pass covers every element before the point pass starts, and
        /// each pass has its own progress window when T is given. Any exception ends the whole run
        /// at the failing element and goes to VMREVIT.HandleError, so later elements are not
        /// updated.
        /// </summary>
        public static void AutoParameter(List<MepElement> MepElements, bool UpdateParameters, bool UpdatePoints, VMTransaction T, double ProgressWindwoMin = 1)
        {
            if (VMREVIT.Document.IsFamilyDocument) { return; }

            // Without a fabrication configuration, the whole update is skipped, including elements
            // that are not fabrication parts.
            FabricationConfiguration Config = FabricationConfiguration.GetFabricationConfiguration(VMREVIT.Document);

            if (Config == null) { return; }

            // Only UpdateVmRevitMaterial uses the database, but a null database also stops the
            // whole update.
            WELVANORDatabase VMDB = WELVANORDatabase.GetVDCDatabase();

            if (VMDB == null) { return; }

            List<FabricationPart> Parts = MepElements
                .Where(x => x.Element is FabricationPart)
                .Select(x => (FabricationPart)x.Element)
                .ToList();

            try
            {
                #region UPDATE PARAMETERS
                if (UpdateParameters)
                {
                    // The progress maximum is the element count, and T.Progress is called once per
                    // element, whether it is a fabrication part or not.
                    if (T != null) { T.StartProgressWindow(Minimum: ProgressWindwoMin, Text: "UPDATING PARAMETERS", Maximum: MepElements.Count); }

                    foreach (MepElement M in MepElements)
                    {
                        // Fabrication parts get the fabrication updaters first. Then every
                        // element, fabrication parts included, gets the general MEP updaters.
                        if (M.Element is FabricationPart)
                        {
                            FabricationPart P = M.Element as FabricationPart;

                            UpdateFabPartParameters(P, Config, VMDB);
                        }

                        UpdateMepElementParameters(M);

                        if (T != null) { T.Progress(); }
                    }
                }
                #endregion

                #region UPDATE POINTS
                if (UpdatePoints)
                {
                    // The point pass restarts the progress window from ProgressWindwoMin with the
                    // same maximum.
                    if (T != null) { T.StartProgressWindow(Text: "UPDATING POINTS", Maximum: MepElements.Count, Minimum: ProgressWindwoMin); }

                    foreach (MepElement M in MepElements)
                    {
                        UpdateMepElementPoints(M);

                        if (T != null) { T.Progress(); }
                    }
                }
                #endregion
            }
            catch (Exception E)
            {
                // Both update entry points below still commit T after this returns, so writes made
                // before the failure are kept.
                VMREVIT.HandleError(E.ToString());
            }
        }

        /// <summary>
        /// Skips parts that are no longer valid objects. The common updaters run for every part.
        /// Non-hangers then get length option, extensions, radii, double-wall values and the tap
        /// flag, and hangers get bearer and rod data.
        /// </summary>
        private static void UpdateFabPartParameters(FabricationPart Part, FabricationConfiguration Config, WELVANORDatabase VMDB)
        {
            if (Part.IsValidObject)
            {
                UpdateVmAlias(Part);
                UpdateVmAngle(Part);
                UpdateVmName(Part);
                UpdateVmSize(Part);
                UpdateVmProductEntry(Part);
                UpdateVmProductCode(Part);
                UpdateVmCID(Part);
                UpdateVmItemType(Part);
                UpdateVmService(Part);
                UpdateVmServiceAbv(Part);
                UpdateVmServiceType(Part);
                UpdateVmSpec(Part);
                UpdateVmMaterial(Part);
                UpdateVmMaterialThickness(Part);
                UpdateVmMaterialArea(Part);
                UpdateVmInsulationSpec(Part);
                UpdateVmInsulationThickness(Part);
                UpdateVmInsulationType(Part);
                UpdateVmLinerThickness(Part);
                UpdateVmLinerType(Part);
                UpdateVmFabStatus(Part);
                UpdateVmFabNotes(Part);
                UpdateVmSpoolName(Part);
                UpdateVmWeight(Part);
                UpdateVmDims(Part);
                UpdateVmAncillaries(Part, Config);
                UpdateVmBoughtOut(Part);
                UpdateVmCustomData(Part);
                UpdateVmRevitMaterial(Part, VMDB);

                if (!Part.IsAHanger())
                {
                    UpdateVmLengthOption(Part);
                    UpdateVmEXT(Part);
                    UpdateVmInnerRadius(Part);
                    UpdateVmCenterRadius(Part);
                    UpdateVmDoubleWall(Part);
                    UpdateVmDoublewallMaterial(Part);
                    UpdateVmDoubleWallThickness(Part);
                    UpdateVmDoubleWallArea(Part);
                    UpdateVmHasTap(Part);
                }
                else
                {
                    UpdateVmBearingLength(Part);
                    UpdateVmRod0Length(Part);
                    UpdateVmRod1Length(Part);
                    UpdateVmRodDiameter(Part);
                    UpdateVmRodKit(Part, Config);
                    UpdateVmVerticalSupportCount(Part);
                }
            }
        }

        /// <summary>
        /// Elevations, workset, level and connector data are written for every valid element.
        /// Fabrication hangers do not get equivalent diameter, the riser flag, domain, centerline
        /// length or volume.
        /// </summary>
        private static void UpdateMepElementParameters(MepElement MepElement)
        {
            if (MepElement.Element.IsValidObject)
            {
                UpdateVmLowestElevation(MepElement);
                UpdateVmHighestElevation(MepElement);
                UpdateVmWorkset(MepElement);
                UpdateVmLevel(MepElement);
                UpdateVmConnectors(MepElement);

                if (!MepElement.IsFabHanger())
                {
                    UpdateVmEquivalentDiameter(MepElement);
                    UpdateVmIsRiser(MepElement);
                    UpdateVmDomain(MepElement);
                    UpdateVmCenterLineLength(MepElement);
                    UpdateVmVolume(MepElement);
                }
            }
        }

        /// <summary>
        /// Chooses the hanger or non-hanger point layout; invalid elements are skipped.
        /// </summary>
        private static void UpdateMepElementPoints(MepElement MepElement)
        {
            if (MepElement.Element.IsValidObject)
            {
                if (!MepElement.IsFabHanger())
                {
                    UpdateVmPoints(MepElement);
                }
                else
                {
                    UpdateVmHangerPoints(MepElement);
                }
            }
        }
        #endregion  

        #region UPDATE
        /// <summary>
        /// Collects all fabrication parts, MEP curves and family instances, wraps them with
        /// MepElement.GetMepElements, and updates them in one transaction named UPDATE ALL
        /// PARAMETERS.
        /// </summary>
        public static void UpdateAllMepElements(bool UpdateVMParameters, bool UpdateVMPoints)
        {
            FilteredElementCollector Collector = new FilteredElementCollector(VMREVIT.Document);

            ElementClassFilter F1 = new ElementClassFilter(typeof(FabricationPart));

            ElementClassFilter F2 = new ElementClassFilter(typeof(MEPCurve));

            ElementClassFilter F3 = new ElementClassFilter(typeof(FamilyInstance));

            // The OR of the three class filters keeps any element that is a FabricationPart, an
            // MEPCurve or a FamilyInstance; GetMepElements then decides which of them become
            // MepElements.
            LogicalOrFilter LOF = new LogicalOrFilter(new List<ElementFilter>() { F1, F2, F3 });

            List<Element> Elements = Collector.WherePasses(LOF).Cast<Element>().ToList();

            List<MepElement> MepElements = MepElement.GetMepElements(Elements);

            // Point parameters are created and committed in their own transactions before the
            // update transaction opens, so the point pass has parameters to write to.
            if (UpdateVMPoints) { InitializeVmPointParameters(); }

            using (VMTransaction T = new VMTransaction("UPDATE ALL PARAMETERS", true))
            {
                // The progress minimum keeps its default of 1.
                AutoParameter(MepElements, UpdateVMParameters, UpdateVMPoints, T);

                T.Commit();
            }
        }

        /// <summary>
        /// Same as UpdateAllMepElements, but keeps only elements on the workset returned by
        /// RevitMethods.GetCurrentWorksetID.
        /// </summary>
        public static void UpdateWorksetElements(bool UpdateVMParameters, bool UpdateVMPoints)
        {
            WorksetId CurrentWorksetID = RevitMethods.GetCurrentWorksetID();

            FilteredElementCollector Collector = new FilteredElementCollector(VMREVIT.Document);

            ElementClassFilter F1 = new ElementClassFilter(typeof(FabricationPart));

            ElementClassFilter F2 = new ElementClassFilter(typeof(MEPCurve));

            ElementClassFilter F3 = new ElementClassFilter(typeof(FamilyInstance));

            LogicalOrFilter LOF = new LogicalOrFilter(new List<ElementFilter>() { F1, F2, F3 });

            List<Element> Elements = Collector.WherePasses(LOF).Cast<Element>().ToList();

            // The workset filter runs after wrapping and compares each wrapped element's WorksetId
            // with the current one.
            List<MepElement> MepElements = MepElement.GetMepElements(Elements).Where(x => x.Element.WorksetId == CurrentWorksetID).ToList();

            // As in UpdateAllMepElements, point parameters are set up before the update
            // transaction opens.
            if (UpdateVMPoints) { InitializeVmPointParameters(); }

            using (VMTransaction T = new VMTransaction("UPDATE WORKSET PARAMETERS", true))
            {
                AutoParameter(MepElements, UpdateVMParameters, UpdateVMPoints, T);

                T.Commit();
            }
        }
        #endregion
    }
}

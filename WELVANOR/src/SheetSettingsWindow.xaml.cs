/*
 * A Revit dialog where the user defines a sheet layout and then creates sheets from it: title
 * block, title, prefix, suffix and sheet type, plus rows of view settings and schedule settings.
 * The constructor reads the sheet, view and schedule parameters inside a transaction that it then
 * aborts, and reconciles the stored settings with them. It then fills the combo boxes and grid
 * columns from the document, binds the controls to one static settings object and calls
 * ShowDialog. Grid buttons add, copy and delete rows in that object's lists, and save and load
 * write and read it with DataContractSerializer. Saving and sheet creation both first pass
 * ValidateInput, and creation branches on the sheet type to the assembly, scope box or package
 * routine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WELVANOR;
using Binding = System.Windows.Data.Binding;
using TextBox = System.Windows.Controls.TextBox;
using Forms = System.Windows.Forms;

namespace WELVANOR
{
    public partial class SheetSettingsWindow : UserControl
    {
        /// <summary>
        /// Host window for this control. CreateSheetsButton_Click closes it before asking for a
        /// level and running creation.
        /// </summary>
        private MELRALOR.UI.Window Window;
        /// <summary>
        /// Static, so the settings outlive each window instance, and a second dialog in the same
        /// session starts from the last values. LoadSettings replaces this reference, so Bind has
        /// to run again to point the controls at the new object.
        /// </summary>
        static private VDCSheetSettings Settings = new VDCSheetSettings();

        /// <summary>
        /// Parameters each kind of row can carry, read once in the constructor. They serve as
        /// templates for new rows and as the reference lists in UpdateParameters and the parameter
        /// edit buttons.
        /// </summary>
        private readonly List<EditableParameter> AvailableSheetParameters = new List<EditableParameter>();
        private readonly List<EditableParameter> AvailableViewParameters = new List<EditableParameter>();
        private readonly List<EditableParameter> AvailableScheduleParameters = new List<EditableParameter>();

        /// <summary>
        /// Accepted view type names. The list feeds the view type column, and ValidateInput rejects
        /// any view row whose Type is not in it. Scope box sheets further exclude the TOP and
        /// BOTTOM SECTION and DETAIL entries.
        /// </summary>
        private static List<string> ViewTypeList = new List<string>
        {
            "3D", "PLAN",
            "TOP 3D", "TOP SECTION", "TOP DETAIL",
            "BOTTOM 3D", "BOTTOM SECTION", "BOTTOM DETAIL",
            "LEFT 3D", "LEFT SECTION", "LEFT DETAIL",
            "RIGHT 3D", "RIGHT SECTION", "RIGHT DETAIL",
            "FRONT 3D", "FRONT SECTION", "FRONT DETAIL",
            "BACK 3D", "BACK SECTION", "BACK DETAIL"
        };

        /// <summary>
        /// Sheet types offered, starting from the package parameter names, with "SCOPE BOX"
        /// appended in the constructor. CreateSheetsButton_Click handles "ASSEMBLY" and "SCOPE BOX"
        /// itself and treats any other value as a package type name.
        /// </summary>
        private List<string> SheetTypeList = PackageType.GetVMPackageParameterNames();

        public SheetSettingsWindow()
        {
            InitializeComponent();
            // ValidateInput checks SheetType against this list, so "SCOPE BOX" is accepted only
            // because of this line.
            SheetTypeList.Add("SCOPE BOX");

            // Loaded before the parameter lists and item sources are built.
            ContentManager.LoadScheduleTemplates();
            ContentManager.LoadVmPackageViewTemplate();

            // Get selected element IDs
            UIApplication uiApp = new UIApplication(VMREVIT.Document.Application);
            // The current selection is saved here and set back after the aborted transaction.
            // Whatever the parameter queries do to the selection therefore does not last.
            var selectedIds = uiApp.ActiveUIDocument.Selection.GetElementIds();

            // Get project parameters
            using (VMTransaction vmt = new VMTransaction("GET PARAMETERS FOR PROJECT"))
            {
                // The transaction is aborted right after these reads, so any model changes the
                // queries make are rolled back. Only the returned lists are kept.
                AvailableSheetParameters = EditableParameter.GetParametersForSheet();
                AvailableViewParameters = EditableParameter.GetParametersForView();
                AvailableScheduleParameters = EditableParameter.GetParametersForSchedule();
                vmt.Abort();
            }

            // Set selected element ids
            uiApp.ActiveUIDocument.Selection.SetElementIds(selectedIds);

            // UpdateParameters first brings the static Settings in line with the fresh parameter
            // lists. InitItemSources fills the choice lists before Bind sets the selected values,
            // so those values can be matched to existing items. ShowDialog comes last, once
            // everything is in place.
            UpdateParameters();
            InitItemSources();
            Bind();
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "CREATE SHEETS", this, true, true);
            Window.ShowDialog();
        }

        /// <summary>
        /// Each binding holds the Settings object that is current at call time, which is why
        /// LoadSettings calls this again after swapping it. The grids take the Views and Schedules
        /// lists directly, so every add or remove is followed by Items.Refresh.
        /// </summary>
        private void Bind()
        {
            SheetTitleBlockBox.SetBinding(Selector.SelectedItemProperty, new Binding(path: "TitleBlock") { Source = Settings });
            SheetTitleBox.SetBinding(TextBox.TextProperty, new Binding(path: "Title") { Source = Settings });
            SheetPrefixBox.SetBinding(TextBox.TextProperty, new Binding(path: "Prefix") { Source = Settings });
            SheetSuffixBox.SetBinding(TextBox.TextProperty, new Binding(path: "Suffix") { Source = Settings });
            SheetTypeBox.SetBinding(Selector.SelectedItemProperty, new Binding(path: "SheetType") { Source = Settings });

            ViewsDG.ItemsSource = Settings.Views;
            SchedulesDG.ItemsSource = Settings.Schedules;
        }

        /// <summary>
        /// Fills every choice list from the document. Title blocks appear as upper-cased "FAMILY -
        /// TYPE": family "A1 Sheet" with type "Standard" shows as "A1 SHEET - STANDARD". View
        /// templates, schedule template names, viewport type names and the fixed location names are
        /// added as well. Most lists are sorted alphabetically.
        /// </summary>
        private void InitItemSources()
        {
            SheetTypeBox.ItemsSource = SheetTypeList;
            ViewTypeColumn.ItemsSource = ViewTypeList;

            // Title Block Combo Box
            List<FamilySymbol> TitleBlocks = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_TitleBlocks).Cast<FamilySymbol>().ToList();
            List<string> TitleBlockIds = new List<string>();
            foreach (FamilySymbol TitleBlock in TitleBlocks)
            {
                TitleBlockIds.Add(TitleBlock.FamilyName.ToUpper() + " - " + TitleBlock.Name.ToUpper());
            }
            // Sorting a string by x.ToString() is the same as sorting by the string itself.
            TitleBlockIds = TitleBlockIds.OrderBy(x => x.ToString()).ToList();
            SheetTitleBlockBox.ItemsSource = TitleBlockIds;

            // View Template Column
            List<View> ThreeDTemplates = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(View3D)).Cast<View>().Where(x => x.IsTemplate).ToList();
            List<View> PlanTemplates = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ViewPlan)).Cast<View>().Where(x => x.IsTemplate).ToList();
            List<View> SectionTemplates = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ViewSection)).Cast<View>().Where(x => x.IsTemplate).ToList();
            List<View> AllViewTemplates = ThreeDTemplates.Concat(PlanTemplates).Concat(SectionTemplates).ToList();

            List<string> ViewTemplates = new List<string>();
            foreach (View template in AllViewTemplates)
            {
                ViewTemplates.Add(template.Name.ToUpper());
            }
            ViewTemplates = ViewTemplates.OrderBy(x => x.ToString()).ToList();
            ViewTemplateColumn.ItemsSource = ViewTemplates;

            // Template Schedules
            List<string> ScheduleTemplateNames = ViewMethods.GetScheduleTemplateNames();
            // Used as returned, without the upper-casing and sorting applied to the other lists.
            ScheduleTemplateColumn.ItemsSource = ScheduleTemplateNames;

            // Viewports column
            List<ElementType> AllElementTypes = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ElementType)).Cast<ElementType>().Where(x => x.FamilyName == "Viewport").ToList();
            List<string> ViewportTypes = new List<string>();
            foreach (ElementType ViewportType in AllElementTypes)
            {
                ViewportTypes.Add(ViewportType.Name.ToUpper());
            }
            ViewportTypes = ViewportTypes.OrderBy(x => x.ToString()).ToList();
            ViewViewportColumn.ItemsSource = ViewportTypes;

            // Location can be CENTER, a side or a corner
            List<string> LocationTypes = new List<string> { "CENTER", "LEFT", "RIGHT", "TOP", "TOP LEFT", "TOP RIGHT", "BOTTOM", "BOTTOM LEFT", "BOTTOM RIGHT" };
            ViewLocationColumn.ItemsSource = LocationTypes;
            ScheduleLocationColumn.ItemsSource = LocationTypes;
        }

        /// <summary>
        /// Reconciles each parameter list in Settings with what this project offers. The sheet list
        /// is matched against the sheet parameters, each view row against the view parameters and
        /// each schedule row against the schedule parameters. It runs at startup and after a file
        /// is loaded, so loaded rows are matched to the current project's parameters.
        /// </summary>
        private void UpdateParameters()
        {
            Settings.Parameters = EditableParameter.UpdateList(Settings.Parameters, AvailableSheetParameters);

            foreach (VDCViewSetting viewSetting in Settings.Views)
            {
                viewSetting.Parameters = EditableParameter.UpdateList(viewSetting.Parameters, AvailableViewParameters);
            }

            foreach (VDCScheduleSetting scheduleSetting in Settings.Schedules)
            {
                scheduleSetting.Parameters = EditableParameter.UpdateList(scheduleSetting.Parameters, AvailableScheduleParameters);
            }
        }

        /// <summary>
        /// A new row starts with a value-less copy of every available view parameter. This gives
        /// each row its own list, holding the entries EditViewParametersButton_Click later looks
        /// up.
        /// </summary>
        private void NewViewButton_Click(object sender, RoutedEventArgs e)
        {
            VDCViewSetting NewView = new VDCViewSetting
            {
                Parameters = AvailableViewParameters.Select(x => x.CopyWithoutValue()).ToList()
            };
            Settings.Views.Add(NewView);
            ViewsDG.Items.Refresh();
        }

        /// <summary>
        /// Appends a duplicate of each selected row at the end of the list. Each parameter goes
        /// through Copy rather than the list being shared, so the new row gets a list of its own.
        /// </summary>
        private void CopyViewButton_Click(object sender, RoutedEventArgs e)
        {
            List<VDCViewSetting> SelectedViews = ViewsDG.SelectedItems.Cast<VDCViewSetting>().ToList();
            // An empty selection shows "INVALID SELECTION" and changes nothing. The other row
            // buttons use the same check.
            if (SelectedViews.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", isUtilityWindow: true);
                return;
            }

            foreach (VDCViewSetting SelectedView in SelectedViews)
            {
                VDCViewSetting NewView = new VDCViewSetting
                {
                    Title = SelectedView.Title,
                    Type = SelectedView.Type,
                    Template = SelectedView.Template,
                    Viewport = SelectedView.Viewport,
                    Location = SelectedView.Location,
                    XOffset = SelectedView.XOffset,
                    YOffset = SelectedView.YOffset,
                    Parameters = SelectedView.Parameters.Select(x => x.Copy()).ToList()
                };
                Settings.Views.Add(NewView);
            }
            ViewsDG.Items.Refresh();
        }

        private void DeleteViewButton_Click(object sender, RoutedEventArgs e)
        {
            List<VDCViewSetting> SelectedViews = ViewsDG.SelectedItems.Cast<VDCViewSetting>().ToList();
            if (SelectedViews.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", isUtilityWindow: true);
                return;
            }

            // Rows are removed by reference. The selection was first copied into a list, so the
            // loop does not walk SelectedItems while rows are removed.
            foreach (VDCViewSetting SelectedView in SelectedViews)
            {
                Settings.Views.Remove(SelectedView);
            }
            ViewsDG.Items.Refresh();
        }

        /// <summary>
        /// Schedule counterpart of NewViewButton_Click, seeded from the schedule parameters.
        /// </summary>
        private void NewScheduleButton_Click(object sender, RoutedEventArgs e)
        {
            VDCScheduleSetting NewSchedule = new VDCScheduleSetting
            {
                Parameters = AvailableScheduleParameters.Select(x => x.CopyWithoutValue()).ToList()
            };
            Settings.Schedules.Add(NewSchedule);
            SchedulesDG.Items.Refresh();
        }

        /// <summary>
        /// Schedule rows have no Type or Viewport, so only title, template, location, offsets and
        /// parameters are duplicated.
        /// </summary>
        private void CopyScheduleButton_Click(object sender, RoutedEventArgs e)
        {
            List<VDCScheduleSetting> SelectedSchedules = SchedulesDG.SelectedItems.Cast<VDCScheduleSetting>().ToList();
            if (SelectedSchedules.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", isUtilityWindow: true);
                return;
            }

            foreach (VDCScheduleSetting SelectedSchedule in SelectedSchedules)
            {
                VDCScheduleSetting NewSchedule = new VDCScheduleSetting
                {
                    Title = SelectedSchedule.Title,
                    Template = SelectedSchedule.Template,
                    Location = SelectedSchedule.Location,
                    XOffset = SelectedSchedule.XOffset,
                    YOffset = SelectedSchedule.YOffset,
                    Parameters = SelectedSchedule.Parameters.Select(x => x.Copy()).ToList()
                };
                Settings.Schedules.Add(NewSchedule);
            }
            SchedulesDG.Items.Refresh();
        }

        private void DeleteScheduleButton_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as DeleteViewButton_Click, applied to the schedule list.
            List<VDCScheduleSetting> SelectedSchedules = SchedulesDG.SelectedItems.Cast<VDCScheduleSetting>().ToList();
            if (SelectedSchedules.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", isUtilityWindow: true);
                return;
            }

            foreach (VDCScheduleSetting SelectedSchedule in SelectedSchedules)
            {
                Settings.Schedules.Remove(SelectedSchedule);
            }
            SchedulesDG.Items.Refresh();
        }

        private void SaveSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
        }

        private void LoadSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            LoadSettings();
            // Runs whether or not a file was loaded. After a successful load, Bind has already
            // pointed the grids at the new lists, and this redraws them.
            ViewsDG.Items.Refresh();
            SchedulesDG.Items.Refresh();
        }

        /// <summary>
        /// Saving is refused unless ValidateInput passes, so only settings that pass every check
        /// get written. Cancelling the file dialog writes nothing.
        /// </summary>
        public void SaveSettings()
        {
            if (!ValidateInput()) { return; }
            Forms.SaveFileDialog SaveDialog = new Forms.SaveFileDialog();
            SaveDialog.DefaultExt = "VST";
            SaveDialog.Filter = "VST FILES | *.VST";
            SaveDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            Forms.DialogResult result = SaveDialog.ShowDialog();
            if (result == Forms.DialogResult.OK) Serialize(SaveDialog.FileName);
        }

        /// <summary>
        /// If Deserialize returns null, the current settings stay in place and "INVALID FILE" is
        /// shown. On success, the static Settings is replaced, its parameters are reconciled with
        /// this project and the controls are bound again.
        /// </summary>
        public void LoadSettings()
        {
            Forms.OpenFileDialog OpenDialog = new Forms.OpenFileDialog();
            OpenDialog.DefaultExt = "VST";
            OpenDialog.Filter = "VST FILES | *.VST";
            OpenDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            Forms.DialogResult result = OpenDialog.ShowDialog();
            if (result == Forms.DialogResult.OK)
            {
                VDCSheetSettings deserializedSettings = Deserialize(OpenDialog.FileName);
                if (deserializedSettings != null)
                {
                    Settings = deserializedSettings;
                    UpdateParameters();
                    Bind();
                }
                else
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID FILE", isUtilityWindow: true);
                }
            }
        }

        /// <summary>
        /// File.Create empties any existing file at the path before writing. Errors from
        /// WriteObject go to VMREVIT.HandleError, and the stream is closed in finally either way.
        /// </summary>
        public void Serialize(string FilePath)
        {
            FileStream FS = File.Create(FilePath);
            DataContractSerializer DCS = new DataContractSerializer(typeof(VDCSheetSettings));
            try { DCS.WriteObject(FS, Settings); }
            catch (Exception xcp) { VMREVIT.HandleError(xcp.ToString()); }
            finally { FS.Close(); }
        }

        public static VDCSheetSettings Deserialize(string FilePath)
        {
            VDCSheetSettings Settings = null;
            FileStream FS = null;
            DataContractSerializer DCS = new DataContractSerializer(typeof(VDCSheetSettings));
            // OpenOrCreate creates an empty file when the path does not exist. Reading that empty
            // file throws, the catch turns the error into null, and LoadSettings reports null as
            // an invalid file.
            try { FS = File.Open(FilePath, FileMode.OpenOrCreate); Settings = (VDCSheetSettings)DCS.ReadObject(FS); }
            catch (Exception) { Settings = null; }
            finally { if (FS != null) FS.Close(); }
            return Settings;
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, showing one message
        /// that names the field and returning false. Title, prefix and suffix only go through
        /// NamingUtils.IsValidName, while view and schedule titles must also be non-blank. Sheet
        /// type "SCOPE BOX" with one view of type "TOP SECTION" passes every row check and fails
        /// only the final one.
        /// </summary>
        public bool ValidateInput()
        {
            FamilySymbol titleBlock = Settings.GetTitleBlock();
            if (titleBlock == null)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID TITLE BLOCK", isUtilityWindow: true);
                return false;
            }
            if (!NamingUtils.IsValidName(Settings.Title))
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID TITLE", isUtilityWindow: true);
                return false;
            }
            if (!NamingUtils.IsValidName(Settings.Prefix))
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID PREFIX", isUtilityWindow: true);
                return false;
            }
            if (!NamingUtils.IsValidName(Settings.Suffix))
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SUFFIX", isUtilityWindow: true);
                return false;
            }
            // SheetType must match an entry of SheetTypeList exactly: a package parameter name or
            // "SCOPE BOX".
            if (!SheetTypeList.Contains(Settings.SheetType))
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SHEET TYPE", isUtilityWindow: true);
                return false;
            }
            foreach (VDCViewSetting ViewSetting in Settings.Views)
            {
                View viewTemplate = ViewSetting.GetViewTemplate();
                if (viewTemplate == null)
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW TEMPLATE", isUtilityWindow: true);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(ViewSetting.Title) || !NamingUtils.IsValidName(ViewSetting.Title))
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW TITLE", isUtilityWindow: true);
                    return false;
                }
                if (!ViewTypeList.Contains(ViewSetting.Type))
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW TYPE", isUtilityWindow: true);
                    return false;
                }
            }
            foreach (VDCScheduleSetting ScheduleSetting in Settings.Schedules)
            {
                ViewSchedule scheduleTemplate = ScheduleSetting.GetScheduleTemplate();
                if (scheduleTemplate == null)
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SCHEDULE TEMPLATE", isUtilityWindow: true);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(ScheduleSetting.Title) || !NamingUtils.IsValidName(ScheduleSetting.Title))
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SCHEDULE TITLE", isUtilityWindow: true);
                    return false;
                }
            }
            // Only TOP and BOTTOM SECTION and DETAIL are refused for scope boxes. TOP 3D, BOTTOM
            // 3D and every side view remain allowed.
            if (Settings.SheetType == "SCOPE BOX"
                && (Settings.Views.Any(x => x.Type == "TOP SECTION")
                || Settings.Views.Any(x => x.Type == "TOP DETAIL")
                || Settings.Views.Any(x => x.Type == "BOTTOM SECTION")
                || Settings.Views.Any(x => x.Type == "BOTTOM DETAIL")))
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "TOP AND BOTTOM SECTIONS/DETAILS ARE NOT SUPPORTED FOR SCOPE BOXES", isUtilityWindow: true);
                return false;
            }

            return true;
        }

        private void EditSheetParametersButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the live Settings.Parameters list rather than a copy, unlike the view and
            // schedule editors.
            new EditParameterWindow
            (
                "SHEET PARAMETERS",
                Settings.Parameters
            );
        }

        /// <summary>
        /// Edits several view rows at once through one shared list. A fresh copy of the available
        /// parameters is seeded from the selected rows. A parameter keeps a value only when every
        /// selected row holds the same non-blank value, and otherwise becomes an empty string.
        /// After the editor's constructor returns, each selected row receives its own copy of the
        /// edited list.
        /// </summary>
        private void EditViewParametersButton_Click(object sender, RoutedEventArgs e)
        {
            // Get selected views
            List<VDCViewSetting> SelectedViews = ViewsDG.SelectedItems.Cast<VDCViewSetting>().ToList();
            if (SelectedViews.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", isUtilityWindow: true);
                return;
            }

            // Get available parameters
            List<EditableParameter> editableParameters = AvailableViewParameters.Select(x => x.CopyWithoutValue()).ToList();
            // With no view parameters in the project there is nothing to edit, so the editor is
            // not opened.
            if (editableParameters.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THERE ARE NO SHARED PARAMETERS TO EDIT", isUtilityWindow: true);
                return;
            }
            // Null means "no row seen yet" and the empty string means "blank or mixed". The first
            // row supplies the value, and later rows can only keep it or clear it.
            editableParameters.ForEach(x => x.Value = null);

            // Set value of editable parameter
            foreach (VDCViewSetting viewSetting in SelectedViews)
            {
                foreach (EditableParameter Parameter in editableParameters)
                {
                    // Traced values: rows holding "A" and "A" give "A". Rows holding "A" and "B"
                    // give "". A first row that is blank gives "", and no later row can restore a
                    // value, because "" is not null.
                    EditableParameter CompareParameter = viewSetting.Parameters.First(x => x.Equals(Parameter));
                    if (!string.IsNullOrWhiteSpace(CompareParameter.Value))
                    {
                        if (Parameter.Value == null)
                        {
                            Parameter.Value = CompareParameter.Value;
                        }
                        else
                        {
                            if (Parameter.Value != CompareParameter.Value)
                            {
                                Parameter.Value = "";
                            }
                        }
                    }
                    else
                    {
                        Parameter.Value = "";
                    }
                }
            }

            new EditParameterWindow
            (
                "VIEW PARAMETERS",
                editableParameters
            );

            // Every selected row's whole list is replaced, so all selected rows end up with
            // identical values, including parameters that differed before the edit.
            foreach (VDCViewSetting viewSetting in SelectedViews)
            {
                viewSetting.Parameters = editableParameters.Select(x => x.Copy()).ToList();
            }
        }

        /// <summary>
        /// Schedule counterpart of EditViewParametersButton_Click, with the same merge rule for
        /// shared and mixed values.
        /// </summary>
        private void EditScheduleParametersButton_Click(object sender, RoutedEventArgs e)
        {
            // Get selected schedules
            List<VDCScheduleSetting> SelectedSchedules = SchedulesDG.SelectedItems.Cast<VDCScheduleSetting>().ToList();
            if (SelectedSchedules.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", isUtilityWindow: true);
                return;
            }

            // Get available parameters
            List<EditableParameter> editableParameters = AvailableScheduleParameters.Select(x => x.CopyWithoutValue()).ToList();
            if (editableParameters.Count < 1)
            {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "THERE ARE NO SHARED PARAMETERS TO EDIT", isUtilityWindow: true);
                return;
            }
            editableParameters.ForEach(x => x.Value = null);

            // Set value of editable parameter
            foreach (VDCScheduleSetting scheduleSetting in SelectedSchedules)
            {
                foreach (EditableParameter Parameter in editableParameters)
                {
                    // Same trace as for views: equal non-blank values survive, and any difference
                    // or blank gives "".
                    EditableParameter CompareParameter = scheduleSetting.Parameters.First(x => x.Equals(Parameter));
                    if (!string.IsNullOrWhiteSpace(CompareParameter.Value))
                    {
                        if (Parameter.Value == null)
                        {
                            Parameter.Value = CompareParameter.Value;
                        }
                        else
                        {
                            if (Parameter.Value != CompareParameter.Value)
                            {
                                Parameter.Value = "";
                            }
                        }
                    }
                    else
                    {
                        Parameter.Value = "";
                    }
                }
            }

            new EditParameterWindow
            (
                "SCHEDULE PARAMETERS",
                editableParameters
            );

            foreach (VDCScheduleSetting scheduleSetting in SelectedSchedules)
            {
                scheduleSetting.Parameters = editableParameters.Select(x => x.Copy()).ToList();
            }
        }

        /// <summary>
        /// Validates, closes the dialog, then asks for a level only when the sheet type is not
        /// "ASSEMBLY" and at least one view row has type PLAN. Without such a row, SelectedLevel
        /// stays null.
        /// </summary>
        private void CreateSheetsButton_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateInput()) { return; }

            Window.Close();

            Level SelectedLevel = null;
            if (Settings.SheetType != "ASSEMBLY" && Settings.Views.Any(x => x.Type == "PLAN"))
            {
                LevelSelectWindow Levels = new LevelSelectWindow();
                Level NewSelectedLevel = Levels.GetSelectedLevel();
                // Closing the level window with its X, or ending up with no level or an invalid
                // one, abandons creation. The settings dialog is already closed at this point.
                if (NewSelectedLevel == null || !NewSelectedLevel.IsValidObject || Levels.Window.ClosedWithX) { return; }
                SelectedLevel = NewSelectedLevel;
            }

            // Assembly sheets take the selected assemblies and no level. Scope box sheets take
            // selected elements of the OST_VolumeOfInterest category. Any other type builds a
            // PackageType from its name. An empty selection in any branch returns without creating
            // anything.
            if (Settings.SheetType == "ASSEMBLY")
            {
                List<AssemblyInstance> SelectedAssemblies = SelectionManager.GetAssemblies();
                if (SelectedAssemblies.Count < 1) { return; }                

                ViewMethods.CreateAssemblySheets(SelectedAssemblies, Settings);
            }
            else if (Settings.SheetType == "SCOPE BOX")
            {
                ElementId scopeboxCategoryId = Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_VolumeOfInterest).Id;
                List<Element> SelectedElements = SelectionManager.GetCategory(scopeboxCategoryId);
                if (SelectedElements.Count < 1) { return; }

                ViewMethods.CreateScopeBoxSheets(SelectedElements, Settings, SelectedLevel);
            }
            else
            {
                PackageType selectedPackageType = new PackageType(Settings.SheetType);
                List<Package> SelectedElements = SelectionManager.GetPackagedElements(selectedPackageType);
                if (SelectedElements.Count < 1) { return; }

                ViewMethods.CreateParameterSheets(SelectedElements, Settings, selectedPackageType, SelectedLevel);
            }
        }

        /// <summary>
        /// On a grid validation error, the pending edit is cancelled and the refresh is queued on
        /// the dispatcher rather than run at once. Items.Refresh is not allowed while an edit
        /// transaction is still open, so the grid redraws from the underlying settings once the
        /// current event has finished.
        /// </summary>
        private void DG_Error(object sender, ValidationErrorEventArgs e)
        {
            DataGrid DG = sender as DataGrid;
            DG.CancelEdit();
            DG.CancelEdit();
            DG.Dispatcher.InvokeAsync(() => DG.Items.Refresh());
        }
    }
}

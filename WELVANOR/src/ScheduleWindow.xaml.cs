/*
 * Collects a schedule name, a template and schedule parameters, then creates the schedule for the
 * chosen elements in one transaction. The constructor reads the parameters available to schedules,
 * merges them into the remembered list and blocks in ShowDialog. OK validates the input, closes
 * the window, and only then does the model work.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DB = Autodesk.Revit.DB;
using Window = MELRALOR.UI.Window;
using MessageBox = MELRALOR.UI.MessageBox;
using Binding = System.Windows.Data.Binding;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;

namespace WELVANOR
{
    public partial class ScheduleWindow : UserControl
    {
        public Window Window;
        /// <summary>
        /// Static, so parameter edits carry over to later openings of the window in the same
        /// session.
        /// </summary>
        private static List<EditableParameter> Parameters = new();
        private readonly List<EditableParameter> AvailableScheduleParameters = new();

        public static string ScheduleName { get; set; } = "";

        public static string ScheduleTemplateName { get; set; } = "";

        public ScheduleWindow()
        {
            InitializeComponent();

            ContentManager.LoadScheduleTemplates();
            Window = new Window(VMREVIT.ProductName, "CREATE SCHEDULE", this, true, true);

            Binding b1 = new Binding("ScheduleName") { Source = this };
            ScheduleNameBox.SetBinding(TextBox.TextProperty, b1);

            Binding b2 = new Binding("ScheduleTemplateName") { Source = this };
            ScheduleTemplateBox.SetBinding(ComboBox.SelectedItemProperty, b2);
            ScheduleTemplateBox.ItemsSource = ViewMethods.GetScheduleTemplateNames();

            ScheduleNameBox.Focus();
            ScheduleNameBox.CaretIndex = ScheduleNameBox.Text.Length;

            var RevitUI = new UIApplication(VMREVIT.Document.Application);
            var ElementIds = RevitUI.ActiveUIDocument.Selection.GetElementIds();

            // Any model change made while reading parameters is discarded by aborting, and the
            // selection captured above is restored afterwards so the user's picks survive this
            // step.
            using (VMTransaction t = new VMTransaction("GET PARAMETERS FOR PROJECT", false))
            {
                AvailableScheduleParameters = EditableParameter.GetParametersForSchedule();
                t.Abort();
            }
            RevitUI.ActiveUIDocument.Selection.SetElementIds(ElementIds);

            Parameters = EditableParameter.UpdateList(Parameters, AvailableScheduleParameters);

            Window.ShowDialog();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Rejects empty names, names NamingUtils reports as invalid and names containing a
            // comma; returning keeps the window open for correction.
            if (string.IsNullOrEmpty(ScheduleName) || !NamingUtils.IsValidName(ScheduleName) || ScheduleName.Contains(","))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SCHEDULE NAME", true);
                return;
            }

            if (ScheduleTemplateBox.SelectedIndex == -1)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID TEMPLATE", true);
                return;
            }

            // From here the dialog is gone, so later failures show up only as message boxes while
            // the typed values stay in the static properties.
            Window.Close();

            ViewSchedule Template = ContentManager.GetScheduleTemplate(ScheduleTemplateName);
            if (Template == null) { new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID TEMPLATE", true); return; }

            List<Element> Elements = new List<Element>();
            Category category = Category.GetCategory(VMREVIT.Document, Template.Definition.CategoryId);
            Elements = SelectionManager.GetCategory(Template.Definition.CategoryId);

            // An empty result stops before any transaction opens, so nothing in the model changes.
            if (Elements.Count < 1) { new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true); return; }

            VDCScheduleSetting Setting = new VDCScheduleSetting();
            Setting.Template = Template.Name;
            Setting.Title = ScheduleName;
            Setting.Parameters = Parameters;

            ViewSchedule schedule = null;
            using (VMTransaction t = new VMTransaction("CREATE SCHEDULE", true))
            {
                // MEP elements go through AutoParameter inside this transaction, so an abort below
                // also undoes that work.
                List<MepElement> mepElements = MepElement.GetMepElements(Elements);
                if (mepElements.Count > 0)
                    VMParameters.AutoParameter(mepElements, true, false, t, 1);

                schedule = ViewMethods.CreateSchedule(ScheduleName, Setting);

                if (schedule == null)
                {
                    t.Abort();
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "FAILED TO CREATE SCHEDULE", true);
                    return;
                }

                // Detaches the new schedule from any view template.
                schedule.ViewTemplateId = ElementId.InvalidElementId;

                if (Elements.Count > 0)
                {
                    VMParameters.SetVmScheduleParameter(schedule, Elements);
                }

                // The view is switched only after commit, so it shows a schedule that already
                // exists in the committed model.
                t.Commit();

                UIApplication RevitUI = new UIApplication(VMREVIT.Document.Application);
                RevitUI.ActiveUIDocument.ActiveView = schedule;
            }
        }

        private void EditScheduleParametersButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the editor on the static list; its bindings write into those same objects,
            // which the next OK passes to the schedule setting.
            if (Parameters.Count < 1) { new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "NO SCHEDULE PARAMETERS IN PROJECT", true); return; }
            EditParameterWindow parametersWindow = new("SHEET PARAMETERS", Parameters);
        }

        private void ScheduleNameBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Handling Enter stops it from reaching other handlers; focus moves to OK instead
                // of submitting, so the user confirms with a second press.
                e.Handled = true;
                OkBtn.Focus();
            }
        }
    }
}

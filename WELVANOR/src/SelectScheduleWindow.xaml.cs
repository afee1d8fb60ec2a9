/*
 * Shows a modal drop-down of the schedule names passed in, with the selection bound to the static
 * ScheduleName property so the choice can be read after the window closes. The constructor blocks
 * in ShowDialog until OK closes it, and the static value persists between openings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DB = Autodesk.Revit.DB;
using Window = MELRALOR.UI.Window;
using Binding = System.Windows.Data.Binding;

namespace WELVANOR; 
public partial class SelectScheduleWindow : UserControl
{
    public Window Window;
    public static string ScheduleName { get; set; } = "";

    public SelectScheduleWindow(List<string> ValidScheduleNames)
    {
        InitializeComponent();

        ContentManager.LoadScheduleTemplates();
        Window = new Window(VMREVIT.ProductName, "SELECT SCHEDULE", this, true, true);

        Binding b1 = new Binding("ScheduleName") { Source = this };
        ScheduleNameBox.SetBinding(Selector.SelectedItemProperty, b1);
        ScheduleNameBox.ItemsSource = ValidScheduleNames;

        Window.ShowDialog();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        Window.Close();
    }
}

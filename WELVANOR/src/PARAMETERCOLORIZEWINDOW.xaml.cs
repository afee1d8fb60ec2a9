using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using Window = MELRALOR.UI.Window;
using Binding = System.Windows.Data.Binding;
using ComboBox = System.Windows.Controls.ComboBox;
using Autodesk.Revit.Attributes;


namespace WELVANOR
{
    /// <summary>
    /// Interaction logic for ParameterColorizeWindow.xaml
    /// </summary>
    public partial class ParameterColorizeWindow : UserControl
    {
        private Window Window;

        public static string SelectedParameter { get; set; } = "ASSEMBLY NAME";
        public static bool OverrideLineColor { get; set; } = false;
        public static bool OverrideFillColor { get; set; } = true;
        public static List<String> ParameterList = new List<string>{"PACKAGE", "SUBPACKAGE", "ASSEMBLY", "SUBASSEMBLY", "FAB STATUS", "QC"};
 

        //---------------------------------------------------------------------------------------
        //--  Initialization
        //---------------------------------------------------------------------------------------
        public ParameterColorizeWindow()
        {
            //---- This Window 

            InitializeComponent();
            Window = new Window(VMREVIT.ProductName, "COLORIZE VIEW", this, true, true);

            //---- Set Items Sources

            ParameterBox.ItemsSource = ParameterList;

            //---- Bindings
            ParameterBox.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Path = new PropertyPath("SelectedParameter"), Source = this });
            OverrideLineColorBox.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Path = new PropertyPath("OverrideLineColor"), Source = this });
            OverrideFillColorBox.SetBinding(CheckBox.IsCheckedProperty, new Binding() { Path = new PropertyPath("OverrideFillColor"), Source = this });

            //---- Initialize Focus

            OkButton.Focus();
            Window.ShowDialog();
        }

        //----------------------------------------------------------------------------------------------
        //--  OkButton_Click
        //----------------------------------------------------------------------------------------------
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();

            using (var ts = new VMTransaction("COLORIZE VIEW", false))
            {
                if (SelectedParameter == "ASSEMBLY")
                {
                    var list = SelectionManager.GetAssemblies();
                    foreach (var assembly in list)
                    {
                        var assemblyelements = PackageMethods.GetElements(assembly);
                        ViewMethods.SetGraphicsOverride(assemblyelements, OverrideLineColor, OverrideFillColor, false);
                    }
                }
                else  if (SelectedParameter == "SUBPACKAGE")
                {
                    var list = SelectionManager.GetElements("SELECT ELEMENTS");
                    ViewMethods.ClearElementOverridesForActiveView(list);
                    var dictionary = new Dictionary<string, List<Element>>();
                    foreach (Element e1 in list)
                    {
                        var parameter = VMParameters.VmSubPackage().GetParameterForElement(e1);
                        if (parameter == null) continue;
                        var value = VMParameters.GetStringValue(parameter);
                        if (String.IsNullOrWhiteSpace(value)) continue;
                        if (dictionary.ContainsKey(value))
                        {
                            var sublist = dictionary[value];
                            sublist.Add(e1);
                        }
                        else
                        {
                            var sublist = new List<Element>();
                            sublist.Add(e1);
                            dictionary.Add(value, sublist);
                        }
                    }

                    foreach (KeyValuePair<string, List<Element>> entry in dictionary)
                    {
                        ViewMethods.SetGraphicsOverride(entry.Value, OverrideLineColor, OverrideFillColor, false);
                    }
                }
                else if (SelectedParameter == "FAB STATUS")
                {
                    var list = SelectionManager.GetElements("SELECT ELEMENTS");
                    ViewMethods.ClearElementOverridesForActiveView(list);
                    var elements = list.Where(x => x is FabricationPart).Cast<FabricationPart>().ToList();
                    var dictionary = new Dictionary<int, List<Element>>();
                    foreach (FabricationPart e1 in elements)
                    {
                        int status = e1.PartStatus;
                        if(status == -1) continue;
                        if (dictionary.ContainsKey(status))
                        {
                            var sublist = dictionary[status];
                            sublist.Add(e1);
                        }
                        else
                        {
                            var sublist = new List<Element>();
                            sublist.Add(e1);
                            dictionary.Add(status, sublist);
                        }
                    }

                    foreach (KeyValuePair<int, List<Element>> entry in dictionary)
                    {
                        ViewMethods.SetGraphicsOverride(entry.Value, OverrideLineColor, OverrideFillColor, false);
                    }
                }
                else if (SelectedParameter == "PACKAGE")
                {
                    var list = SelectionManager.GetElements("SELECT ELEMENTS");
                    ViewMethods.ClearElementOverridesForActiveView(list);
                    var dictionary = new Dictionary<string, List<Element>>();
                    foreach (Element e1 in list)
                    {
                        var parameter = VMParameters.VmPackage().GetParameterForElement(e1);
                        if (parameter == null) continue;
                        var value = VMParameters.GetStringValue(parameter);
                        if (String.IsNullOrWhiteSpace(value)) continue;
                        if (dictionary.ContainsKey(value))
                        {
                            var sublist = dictionary[value];
                            sublist.Add(e1);
                        }
                        else
                        {
                            var sublist = new List<Element>();
                            sublist.Add(e1);
                            dictionary.Add(value, sublist);
                        }
                    }

                    foreach (KeyValuePair<string, List<Element>> entry in dictionary)
                    {
                        ViewMethods.SetGraphicsOverride(entry.Value, OverrideLineColor, OverrideFillColor, false);
                    }
                }
                else if (SelectedParameter == "SUBASSEMBLY")
                {
                    var list = SelectionManager.GetElements("SELECT ELEMENTS");
                    ViewMethods.ClearElementOverridesForActiveView(list);
                    var dictionary = new Dictionary<string, List<Element>>();
                    foreach (Element e1 in list)
                    {
                        var parameter = VMParameters.VmSubAssembly().GetParameterForElement(e1);
                        if (parameter == null) continue;
                        var value = VMParameters.GetStringValue(parameter);
                        if (String.IsNullOrWhiteSpace(value)) continue;
                        if (dictionary.ContainsKey(value))
                        {
                            var sublist = dictionary[value];
                            sublist.Add(e1);
                        }
                        else
                        {
                            var sublist = new List<Element>();
                            sublist.Add(e1);
                            dictionary.Add(value, sublist);
                        }
                    }

                    foreach (KeyValuePair<string, List<Element>> entry in dictionary)
                    {
                        ViewMethods.SetGraphicsOverride(entry.Value, OverrideLineColor, OverrideFillColor, false);
                    }
                }
                else if (SelectedParameter == "QC")
                {
                    var list = SelectionManager.GetElements("SELECT ELEMENTS");
                    ViewMethods.ClearElementOverridesForActiveView(list);
                    var elements = list.Where(x => x is FabricationPart).Cast<FabricationPart>().ToList();
                    var dictionary = new Dictionary<string, List<Element>>();
                    foreach (FabricationPart e1 in elements)
                    {
                        var parameter = VMParameters.VmQC().GetParameterForElement(e1);
                        if (parameter == null) continue;
                        var value = VMParameters.GetStringValue(parameter);
                        if (String.IsNullOrWhiteSpace(value)) continue;
                        if (dictionary.ContainsKey(value))
                        {
                            var sublist = dictionary[value];
                            sublist.Add(e1);
                        }
                        else
                        {
                            var sublist = new List<Element>();
                            sublist.Add(e1);
                            dictionary.Add(value, sublist);
                        }
                    }

                    foreach (KeyValuePair<string, List<Element>> entry in dictionary)
                    {
                        ViewMethods.SetRed(entry.Value, OverrideLineColor, OverrideFillColor);
                    }
                }
                ts.Commit();
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    //--  ParameterColorizeCommand Class
    //----------------------------------------------------------------------------------------------
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class ParameterColorizeCommand : WELVANORExternalCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                var window = new ParameterColorizeWindow();
            }
            catch (Exception e)
            {
                VMREVIT.HandleError(e.ToString());
            }

            return Result.Succeeded;
        }
    }

}

/*
 * Builds a dialog that lists every graphic override in the database as a collapsible section, and
 * binds each section's controls straight to that override object. The constructor stores the
 * database and wraps this control in a MELRALOR.UI.Window. It then builds the sections with
 * CreateUI and shows the window last, so the dialog opens fully populated. For each override,
 * CreateUI adds a checkbox header, a bordered grid of editors and a spacer to ControlPanel, and
 * the checkbox's Checked and Unchecked handlers show or hide that grid. The material list and line
 * weight list are fields shared by every section's combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using MELRALOR.UI;
using ComboBox = System.Windows.Controls.ComboBox;

namespace WELVANOR
{
    public partial class GraphicsOverridesWindow:UserControl
    {
        readonly MELRALOR.UI.Window   Window;

        readonly WELVANORDatabase          DB;
        
        /// <summary>
        /// Loaded once per window and used as the item list of every section's material combo box;
        /// a section shows a material only when its override's RevitMaterial equals one of these
        /// entries.
        /// </summary>
        readonly List<WELVANORRevitMaterial> RevitMaterialList = WELVANORRevitMaterial.GetWELVANORRevitMaterials();

        /// <summary>
        /// Weights offered in every section's line weight box; an override whose LineWeight is
        /// outside 1 to 16 matches no entry, so its box starts with nothing selected.
        /// </summary>
        readonly List<int>            LineWeightList      = new List<int>()
                                                            {
                                                                1, 2, 3, 4, 5, 6, 7,
                                                                8, 9, 10, 11, 12, 13,
                                                                14, 15, 16
                                                            };

        /// <summary>
        /// Takes the database whose GraphicOverrides are edited in place; nothing in this class
        /// copies those objects, so every edit lands on them directly.
        /// </summary>
        public GraphicsOverridesWindow(WELVANORDatabase NewDatabase)
        {
            InitializeComponent();

            DB        = NewDatabase;

            Window    = new MELRALOR.UI.Window(VMREVIT.ProductName, "GRAPHIC OVERRIDES", this, true, true);

            // Sections are added before ShowDialog so every override is already listed when the
            // dialog appears.
            CreateUI();

            Window.ShowDialog();
        }
        void CreateUI()
        {
            // Each override adds three ControlPanel children in this order: the checkbox header,
            // the bordered editor grid and a 6-unit spacer; an empty GraphicOverrides list leaves
            // the panel empty.
            foreach(WELVANORGraphicSpec G in DB.GraphicOverrides)
            {
                // Used only to get the display name for the header text, upper-cased below.
                WELVANORServiceType ServiceType = new WELVANORServiceType(G.ServiceTypeID);

                CheckBox ActiveCheckBox = new CheckBox()
                {
                    IsChecked  = false,
                    Content    = ServiceType.GetName().ToUpper(),                    
                    Template   = (ControlTemplate)FindResource("BlackCheckBoxTemplate")
                };

                ControlPanel.Children.Add(ActiveCheckBox);

                Border ServiceTypeBorder = new Border()
                {
                    Padding         = new Thickness(6),                    
                    BorderThickness = new Thickness(2,0,2,2),
                    Background      = (Brush)FindResource("BackdropColor")
                };
                
                ControlPanel.Children.Add(ServiceTypeBorder);

                // The checkbox is created unchecked, so this always collapses the section at
                // first; the real IsActive value arrives later through the binding.
                ServiceTypeBorder.Visibility = ActiveCheckBox.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;

                // These handlers are attached before the IsActive binding is set, so when the
                // binding pushes true into IsChecked the Checked event fires and an active
                // override's section opens.
                ActiveCheckBox.Checked   += (s,e)=>ServiceTypeBorder.Visibility = Visibility.Visible;

                ActiveCheckBox.Unchecked += (s,e)=>ServiceTypeBorder.Visibility = Visibility.Collapsed;

                Grid GraphicSpecPanel=new Grid();

                // Five columns: line color (star), a 4-unit gap, fill color (star), a 4-unit gap
                // and a fixed 120-unit line weight column; the two star columns share the
                // remaining width equally.
                GraphicSpecPanel.ColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength( 1,GridUnitType.Star) });
                GraphicSpecPanel.ColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength( 4)                    });
                GraphicSpecPanel.ColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength( 1,GridUnitType.Star) });
                GraphicSpecPanel.ColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength( 4)                    });
                GraphicSpecPanel.ColumnDefinitions.Add(new ColumnDefinition(){Width = new GridLength(120)                   });

                // Rows are label, editor, 4-unit gap, label, editor; the material label and box
                // sit in rows 3 and 4.
                GraphicSpecPanel.RowDefinitions.Add(new RowDefinition());
                GraphicSpecPanel.RowDefinitions.Add(new RowDefinition());
                GraphicSpecPanel.RowDefinitions.Add(new RowDefinition(){Height = new GridLength( 4)});
                GraphicSpecPanel.RowDefinitions.Add(new RowDefinition());
                GraphicSpecPanel.RowDefinitions.Add(new RowDefinition());

                ServiceTypeBorder.Child = GraphicSpecPanel;

                Border Space = new Border()
                {
                    Height          = 6,
                    Padding         = new Thickness(6),
                    BorderThickness = new Thickness(0),
                    Background      = Brushes.Transparent
                };

                ControlPanel.Children.Add(Space);

                // LINE COLOR LABEL
                TextLabel LineColorLabel = new TextLabel()
                {
                    Text = "LINE COLOR"
                };

                Grid.SetColumn(LineColorLabel, 0);
                Grid.SetRow(LineColorLabel,    0);

                GraphicSpecPanel.Children.Add(LineColorLabel);

                // LINE COLOR BOX
                ColorPicker LineColorBox = new ColorPicker()
                {
                    BorderThickness = new Thickness(2,0,2,2)
                };

                Grid.SetColumn(LineColorBox, 0);
                Grid.SetRow(LineColorBox,    1);

                GraphicSpecPanel.Children.Add(LineColorBox);



                // FILL COLOR LABEL
                TextLabel FillColorLabel = new TextLabel()
                {
                    Text = "FILL COLOR"
                };

                Grid.SetColumn(FillColorLabel, 2);
                Grid.SetRow(FillColorLabel,    0);

                GraphicSpecPanel.Children.Add(FillColorLabel);

                // FILL COLOR BOX
                ColorPicker FillColorBox = new ColorPicker()
                {
                    BorderThickness = new Thickness(2,0,2,2)
                };

                Grid.SetColumn(FillColorBox, 2);
                Grid.SetRow(FillColorBox,    1);

                GraphicSpecPanel.Children.Add(FillColorBox);

                // LINE WEIGHT LABEL
                TextLabel LineWeightLabel = new TextLabel()
                {
                    Text = "LINE WEIGHT"
                };

                Grid.SetColumn(LineWeightLabel, 4);
                Grid.SetRow(LineWeightLabel,    0);

                GraphicSpecPanel.Children.Add(LineWeightLabel);

                // LINE WEIGHT COMBO BOX
                ComboBox LineWeightBox = new ComboBox()
                {
                    BorderThickness = new Thickness(2,0,2,2)
                };

                Grid.SetColumn(LineWeightBox, 4);
                Grid.SetRow(LineWeightBox,    1);

                GraphicSpecPanel.Children.Add(LineWeightBox);


                // REVIT MATERIAL LABEL
                TextLabel RevitMaterialLabel = new TextLabel()
                {
                    Text = "REVIT MATERIAL"
                };

                Grid.SetColumn(RevitMaterialLabel, 0);
                // Spanning all five columns stretches the material label, and the box below,
                // across the full width under the three editors above.
                Grid.SetColumnSpan(RevitMaterialLabel, 5);

                Grid.SetRow(RevitMaterialLabel,    3);

                GraphicSpecPanel.Children.Add(RevitMaterialLabel);
                
                // REVIT MATERIAL COMBO BOX
                ComboBox RevitMaterialBox = new ComboBox()
                {
                    BorderThickness = new Thickness(2,0,2,2),
                    ItemsSource = RevitMaterialList
                };

                Grid.SetColumn(RevitMaterialBox, 0);
                Grid.SetColumnSpan(RevitMaterialBox, 5);

                Grid.SetRow(RevitMaterialBox,    4);

                GraphicSpecPanel.Children.Add(RevitMaterialBox);
                                
                // ------------------------- BINDING -------------------------

                // GRAPHIC SPEC BINDING
                Binding ActiveBinding = new Binding("IsActive")
                {
                    Mode = BindingMode.TwoWay
                };

                // The IsActive binding resolves against this DataContext instead of an explicit
                // Source like the other bindings; TwoWay writes each toggle back to the override's
                // IsActive.
                ActiveCheckBox.DataContext = G;

                ActiveCheckBox.SetBinding(CheckBox.IsCheckedProperty, ActiveBinding);           

                // REVIT MATERIAL COMBO BOX BINDING
                RevitMaterialBox.ItemsSource=RevitMaterialList;

                Binding RevitMaterialBinding = new Binding("RevitMaterial")
                {   
                    Source = G
                };

                // No Mode is set, but ComboBox.SelectedItem binds two-way by default in WPF, so
                // picking a material writes it to the override.
                RevitMaterialBox.SetBinding(ComboBox.SelectedItemProperty, RevitMaterialBinding);

                // LINE COLOR BINDING
                Binding LineColorBinding = new Binding("LineColor")
                {
                    Source = G,
                    Mode            = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // The PropertyChanged trigger pushes each color string change into the override as
                // it happens rather than when focus leaves the picker.
                BindingOperations.SetBinding(LineColorBox, ColorPicker.ColorStringProperty, LineColorBinding);

                // FILL COLOR BINDING
                Binding FillColorBinding = new Binding("FillColor")
                {
                    Source          = G,
                    Mode            = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(FillColorBox, ColorPicker.ColorStringProperty, FillColorBinding);

                // LINE WEIGHT BOX
                
                LineWeightBox.ItemsSource=LineWeightList;

                Binding LineWeightBinding = new Binding("LineWeight")
                {
                    Source = G
                };

                // Default two-way SelectedItem binding; the override's int value is compared with
                // the boxed ints in LineWeightList, so a LineWeight of 5 selects the fifth entry.
                LineWeightBox.SetBinding(ComboBox.SelectedItemProperty, LineWeightBinding);
            }
        }
    }
}

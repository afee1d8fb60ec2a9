/*
 * Shows a dialog for editing the single graphic spec of one service, using the controls that
 * InitializeComponent creates. The constructor stores the database and service and wraps this
 * control in a MELRALOR.UI.Window. It binds the material, line color, fill color and line weight
 * editors to SelectedService.GraphicSpecs and only then shows the window. Edits reach that spec
 * through the bindings, and the OK handler only closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELRALOR.UI;
using ComboBox = System.Windows.Controls.ComboBox;

namespace WELVANOR
{
    public partial class GraphicsWindow:UserControl
    {
        readonly MELRALOR.UI.Window Window;
        
        readonly WELVANORDatabase        DB;

        readonly VMRDBService       SelectedService;

        /// <summary>
        /// Item list for the material box; a material shows as selected only if it equals the
        /// spec's RevitMaterial.
        /// </summary>
        readonly List<WELVANORRevitMaterial> RevitMaterialList = WELVANORRevitMaterial.GetWELVANORRevitMaterials();

        readonly List<int>            LineWeightList      = new List<int>()
                                                            {
                                                                1, 2, 3, 4, 5, 6, 7,
                                                                8, 9, 10, 11, 12, 13,
                                                                14, 15, 16
                                                            };

        public GraphicsWindow(WELVANORDatabase NewDatabase, VMRDBService NewSelectedService)
        {
            InitializeComponent();
        
            DB              = NewDatabase;
            SelectedService = NewSelectedService;

            Window          = new MELRALOR.UI.Window(VMREVIT.ProductName, "GRAPHIC SPECS", this, true, true);

            Bind();

            Window.ShowDialog();
        }        
        void Bind()
        {
            RevitMaterialBox.ItemsSource = RevitMaterialList;

            Binding RevitMaterialBinding = new Binding("RevitMaterial")
            {   
                Source = SelectedService.GraphicSpecs
            };

            // SelectedItem binds two-way by default, so picking a material here, or a weight from
            // 1 to 16 below, updates the spec directly.
            RevitMaterialBox.SetBinding(ComboBox.SelectedItemProperty, RevitMaterialBinding);

            // LINE COLOR BINDING
            Binding LineColorBinding = new Binding("LineColor")
            {
                Source = SelectedService.GraphicSpecs,
                Mode            = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            // TwoWay with the PropertyChanged trigger writes each color string change into the
            // spec as it happens.
            BindingOperations.SetBinding(LineColorBox, ColorPicker.ColorStringProperty, LineColorBinding);

            // FILL COLOR BINDING
            Binding FillColorBinding = new Binding("FillColor")
            {
                Source          = SelectedService.GraphicSpecs,
                Mode            = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            BindingOperations.SetBinding(FillColorBox, ColorPicker.ColorStringProperty, FillColorBinding);

            // LINE WEIGHT BOX
            LineWeightBox.ItemsSource=LineWeightList;

            Binding LineWeightBinding = new Binding("LineWeight")
            {
                Source = SelectedService.GraphicSpecs
            };

            LineWeightBox.SetBinding(ComboBox.SelectedItemProperty, LineWeightBinding);
        }


        /// <summary>
        /// No saving happens here: the bindings have already written every change into the spec, so
        /// closing the window is all that remains.
        /// </summary>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Window.Close();
        }
    }
}

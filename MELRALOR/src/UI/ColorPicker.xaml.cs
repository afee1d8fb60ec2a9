/*
 * Shows a color swatch that opens the Windows Forms color dialog on a left click. A confirmed
 * choice is written to ColorString as a hex string. The change callback on ColorString parses that
 * string and replaces Brush with a solid brush of the chosen color. Brush stays white until
 * ColorString is first set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MELRALOR.UI
{
    public partial class ColorPicker : UserControl
    {
        #region Dependency Properties
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(ColorPicker),
                new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ColorStringProperty =
            DependencyProperty.Register("ColorString", typeof(string), typeof(ColorPicker),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnColorStringChanged)));

        #endregion
        #region Properties

        //Brush Property
        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        //ColorString Property
        public string ColorString
        {
            get { return (string)GetValue(ColorStringProperty); }
            set { SetValue(ColorStringProperty, value); }
        }
        #endregion

        #region Constructor
        public ColorPicker()
        {
            InitializeComponent();
            // Makes the control its own binding source, so binding paths such as Brush and
            // ColorString resolve to these properties.
            DataContext = this;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Runs only when ColorString actually changes. The new string is parsed with
        /// ColorConverter, so any format it accepts, such as '#FF00FF00' or 'Red', produces a new
        /// brush.
        /// </summary>
        private static void OnColorStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ColorPicker = d as ColorPicker;
            var Color = (Color)ColorConverter.ConvertFromString((string)e.NewValue);
            ColorPicker.Brush = new SolidColorBrush(Color);
        }
        #endregion

        public void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            {
                System.Windows.Forms.ColorDialog MyDialog =
                    new System.Windows.Forms.ColorDialog();
                System.Windows.Forms.
                    DialogResult Result = MyDialog.ShowDialog();

                if (Result == System.Windows.Forms.DialogResult.OK)
                {
                    // Alpha is forced to 255, and Color.ToString yields #AARRGGBB. For example,
                    // R=255, G=128, B=0 gives '#FFFF8000', and that string then flows through
                    // OnColorStringChanged into Brush.
                    ColorString = Color.FromArgb(255, MyDialog.Color.R, MyDialog.Color.G, MyDialog.Color.B).ToString();
                }
            }
        }
    }
}

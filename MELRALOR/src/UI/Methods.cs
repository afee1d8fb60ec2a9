/*
 * Stores a green brush under the control's BackdropColor resource key.
 */
using System.Windows.Media;

namespace MELRALOR.UI
{
    public static class Methods
    {
        public static void SetLightTheme(System.Windows.Controls.Control C) {
            C.Resources["BackdropColor"] = new SolidColorBrush(Colors.Green);
        }
    }
}

/*
 * Partial WPF user control state: a window reference, a read-only database handle and a public,
 * initially empty service selection.
 */
#region Namespaces
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
#endregion

namespace WELVANOR {
    /// <summary>
    /// Interaction logic for ServicesWindow.xaml
    /// </summary>
    public partial class ServicesWindow : UserControl {
        #region Variables
        private MELRALOR.UI.Window Window;

        /// <summary>
        /// Being readonly, it can be assigned only in a constructor of this class.
        /// </summary>
        private readonly WELVANORDatabase DB;
        /// <summary>
        /// Starts as null, so code reading it must handle the case where no service is chosen.
        /// </summary>
        public VMRDBService SelectedService = null;
        #endregion
    }
}

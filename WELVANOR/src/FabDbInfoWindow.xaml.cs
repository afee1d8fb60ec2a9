/*
 * Shows details of the active document's fabrication configuration in a modal window and lets the
 * user ask for a database reset. The constructor fills the boxes and then blocks in ShowDialog.
 * The details panel becomes visible only when both the configuration and its info are found.
 * RequestVMDatabaseReset is set only by the delete button, so a caller reads it after the
 * constructor returns.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Microsoft.VisualBasic;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Window = MELRALOR.UI.Window;

namespace WELVANOR;
/// <summary>
/// Interaction logic for FabDbInfoWindow.xaml
/// </summary>
public partial class FabDbInfoWindow : UserControl
{
    #region Public Constructors

    /// <summary>
    /// False unless DeleteVMDBButton_Click ran before the window closed.
    /// </summary>
    public bool RequestVMDatabaseReset { get; set; }

    public FabDbInfoWindow()
    {
        InitializeComponent();

        var config = VMREVIT.Document.FabConfig();
        if (config != null && !string.IsNullOrEmpty(config.Name)) {
            var info = config.GetFabricationConfigurationInfo();
            if (info != null) {
                ConfigurationBox.Text = info.Name.ToUpper();
                GuidBox.Text = info.GUID.ToString().ToUpper();
                VersionBox.Text = info.Version.ToString().ToUpper();
                var profile = config.GetProfile().ToUpper();
                // An empty or whitespace profile is shown as GLOBAL.
                if (!string.IsNullOrWhiteSpace(profile))
                    ProfileBox.Text = profile;
                else
                    ProfileBox.Text = "GLOBAL";
                if (info.UnitSystem == UnitSystem.Imperial)
                    UnitsBox.Text = "IMPERIAL";
                else
                    UnitsBox.Text = "METRIC";

                var config_location = FabricationConfigurationInfo.FindSourceFabricationConfiguration(info);
                // When no source configuration is found, the configuration is shown as coming from
                // the project.
                if (config_location != null) {
                    LocationBox.Text = config_location.Path.ToUpper();
                }
                else {
                    LocationBox.Text = "PROJECT";
                }

                DatabasePanel.Visibility = System.Windows.Visibility.Visible;
            }
        }

        Window = new Window(VMREVIT.ProductName, VMREVIT.ProductName, this, true, true);
        Window.ShowDialog();
    }

    #endregion Public Constructors

    #region Private Fields

    /// <summary>
    /// Declared as the WPF base type, so the MELRALOR.UI.Window assigned to it must derive from
    /// System.Windows.Window.
    /// </summary>
    private System.Windows.Window Window;

    #endregion Private Fields

    #region Private Methods

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        Window.Close();
    }

    private void DeleteVMDBButton_Click(object sender, RoutedEventArgs e)
    {
        RequestVMDatabaseReset = true;
        Window.Close();
    }

    #endregion Private Methods
}

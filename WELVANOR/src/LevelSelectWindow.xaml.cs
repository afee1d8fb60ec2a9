/*
 * Shows a modal list of the document's levels, each wrapped in a LevelBoxItem, and exposes the
 * chosen level afterwards. The constructor blocks in ShowDialog until OK closes the window, so
 * GetSelectedLevel is read on the instance once construction returns.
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

namespace WELVANOR;
/// <summary>
/// Interaction logic for LevelSelectWindow.xaml
/// </summary>
public partial class LevelSelectWindow : UserControl
{
    public Window Window;
    public LevelSelectWindow()
    {
        InitializeComponent();

        Window = new Window(VMREVIT.ProductName, "SELECT LEVEL", this, true, true);
        PopulateLevelBox();

        Window.ShowDialog();
    }

    private void PopulateLevelBox()
    {
        List<Level> levels = VMREVIT.Document.GetLevels();
        // The deferred Select builds the items whenever the list enumerates this query.
        IEnumerable<LevelBoxItem> queryDoc = levels.Select(x => new LevelBoxItem(x));
        LevelBox.ItemsSource = queryDoc;
    }

    public Level GetSelectedLevel()
    {
        object selectedItem = LevelBox.SelectedItem;
        if (selectedItem != null)
        {
            LevelBoxItem lvlItem = selectedItem as LevelBoxItem;
            return (Level)(lvlItem.Level);
        }
        // Null when no item is selected, so callers must handle that case.
        return null;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        Window.Close();
    }
}

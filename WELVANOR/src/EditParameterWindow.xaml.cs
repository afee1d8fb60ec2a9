/*
 * Builds a modal editor with one label and one text box for each parameter in the given list,
 * binding each box to that parameter's Value. The constructor blocks in ShowDialog until OK closes
 * the window, so when it returns the caller's EditableParameter objects hold whatever edits the
 * bindings committed.
 */
using MELRALOR.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Window = MELRALOR.UI.Window;
using TextBox = System.Windows.Controls.TextBox;

namespace WELVANOR;
/// <summary>
/// Interaction logic for EditParameterWindow.xaml
/// </summary>
public partial class EditParameterWindow : UserControl
{
    private readonly Window Window;
    private readonly List<EditableParameter> Parameters;

    public EditParameterWindow(string Title, List<EditableParameter> ParameterList)
    {
        InitializeComponent();
        Parameters = ParameterList;

        Window = new Window(VMREVIT.ProductName, Title, this, true, true);

        CreateUI();

        Window.ShowDialog();
    }

    private void CreateUI()
    {
        foreach (EditableParameter EditableParameter in Parameters)
        {
            TextLabel TL = new TextLabel() {Text = EditableParameter.Name.ToUpper()};
            ControlPanel.Children.Add(TL);

            TextBox TB = new() 
            {
                BorderThickness = new Thickness(2, 0, 2, 2),
                Margin = new Thickness(0, 0, 0, 4)
            };
            TB.PreviewKeyDown += TextBox_PreviewKeyDown;
            TB.GotKeyboardFocus += TextBox_GotKeyboardFocus;
            ControlPanel.Children.Add(TB);

            // TextBox.Text binds two-way by default and pushes its value on lost focus, which is
            // why Enter moves focus onward.
            Binding b1 = new("Value") { Source = EditableParameter };
            TB.SetBinding(TextBox.TextProperty, b1);
        }
    }

    private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        var TB = sender as TextBox;
        // Deferred through the dispatcher so the selection is applied after focus handling
        // finishes, leaving the whole text selected.
        TB.Dispatcher.BeginInvoke(() => { TB.SelectAll(); });
    }

    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
            ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
    }

    private void OkBtn_Click(object sender, RoutedEventArgs e)
    {
        // Closing ends ShowDialog and returns control to whoever constructed the editor.
        Window.Close();
    }
}

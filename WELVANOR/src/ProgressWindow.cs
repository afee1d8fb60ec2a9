using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WELVANOR
{
    /// <summary>
    /// Task text and progress bar shown, not modally, while a VMTransaction runs a long job. A plain
    /// class that builds its window in code, so a transaction loads no window type until one shows.
    /// </summary>
    public class ProgressWindow
    {
        private MELRALOR.UI.Window Window;
        private TextBlock TaskText;
        private ProgressBar Bar;

        public ProgressWindow(string Text, double Maximum)
        {
            TaskText = new TextBlock { Margin = new Thickness(0, 0, 0, 5) };
            Bar = new ProgressBar { Height = 20 };
            StackPanel Panel = new StackPanel { Margin = new Thickness(10), Width = 300 };
            Panel.Children.Add(TaskText);
            Panel.Children.Add(Bar);
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "PROGRESS", Panel, true, false);
            // The job ends the window through Close; the user can't close it halfway.
            Window.CanClose = false;
            Window.Show();
            Reset(Text, Maximum);
        }

        public void Reset(string Text, double Maximum)
        {
            TaskText.Text = Text;
            Bar.Maximum = Maximum;
            Bar.Value = 0;
            Refresh();
        }

        public void SetText(string Text)
        {
            TaskText.Text = Text;
            Refresh();
        }

        public void Progress()
        {
            Bar.Value++;
            Refresh();
        }

        public void Close()
        {
            Window.Close();
        }

        /// <summary>
        /// The job keeps the UI thread busy, so the window is given a moment to draw after each
        /// change.
        /// </summary>
        private void Refresh()
        {
            Window.Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }
    }
}

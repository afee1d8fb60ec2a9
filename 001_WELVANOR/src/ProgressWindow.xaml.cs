using System.Windows.Threading;

namespace WELVANOR
{
    /// <summary>
    /// Task text and progress bar shown, not modally, while a VMTransaction runs a long job.
    /// </summary>
    public partial class ProgressWindow
    {
        private MELRALOR.UI.Window Window;

        public ProgressWindow(string Text, double Maximum)
        {
            InitializeComponent();
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "PROGRESS", this, true, false);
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
            Dispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }
    }
}

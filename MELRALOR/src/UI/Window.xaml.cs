/*
 * A custom-chrome dialog window that hosts any content under its own title bar, with an optional
 * icon and close button. The title bar drags the window while CanMove is true. The close button,
 * and Escape while CloseWithEscape is true, both close the window and set ClosedWithX. ChangeTitle
 * goes through the dispatcher, so callers do not need to be on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace MELRALOR.UI
{
    /// <summary>
    /// Interaction logic for Window.xaml
    /// </summary>
    public partial class Window : System.Windows.Window
    {
        /// <summary>
        /// Set only by the close button and Escape paths, and stays false when Close is called from
        /// other code.
        /// </summary>
        public bool ClosedWithX;


        public bool CanMove { get; set; } = true;
        public bool CloseWithEscape = true;

        bool _CanClose = true;

        public Window(string Icon, string TitleString, UIElement Content,bool ParentProcess=true,bool EscapeCloses=true)
        {
            InitializeComponent();
            this.Title = TitleString;
            this.TitleTextBlock.Text = Title;
            this.ContentBorder.Child = Content;
            if (ParentProcess) {
                // Makes the current process's main window the owner so the dialog stays tied to
                // it; this depends on that process having a main window handle.
                System.Windows.Interop.WindowInteropHelper H = new System.Windows.Interop.WindowInteropHelper(this);
                H.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            }
            SetIcon(Icon);
            this.CloseWithEscape = EscapeCloses;
        }
        
        private void SetIcon(string Icon) {
            // Only these two names set an icon, and any other string leaves ImageBox at its XAML
            // default.
            if (Icon == "VM" || Icon == "VIRTUAL MECHANICAL") {
                BitmapImage IconImage = new BitmapImage(new Uri("/MELRALOR;component/RESOURCES/VM32.png",UriKind.Relative));
                this.ImageBox.Source = IconImage;
            }
        
        }
        public bool CanClose
        {

            get { return _CanClose; }
            set
            {
                if (value)
                {
                    this.CloseButton.Visibility = Visibility.Visible;
                }
                else { this.CloseButton.Visibility = Visibility.Hidden; }
                _CanClose = value;

            }


        }

        private void TitleBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CanMove)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove requires the left mouse button to be down, which the check above
                    // ensures.
                    DragMove();
                }
            }
        }

        private void CloseButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.ClosedWithX = true;
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && CloseWithEscape) {
                e.Handled = true;
                this.ClosedWithX = true;
                this.Close();
            }
        }

        public void ChangeTitle(string NewTitle)
        {
            // Invoke runs synchronously on the UI thread, so both titles have changed by the time
            // ChangeTitle returns.
            this.Dispatcher.Invoke(new Action (()=> {
                this.Title = NewTitle;
                this.TitleTextBlock.Text = NewTitle;
            }));

        }

    }
}

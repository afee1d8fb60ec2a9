/*
 * Code-behind for the quality-control settings dialog. Each check is a property that reads and
 * writes the matching field of Properties.QCSettings.Default, so the settings object is the only
 * store and the window keeps no copies. The constructor builds the XAML content, wraps it in a
 * MELRALOR window, binds every checkbox and textbox to these properties with the window itself as
 * source, and then shows the dialog modally. Edits reach the settings through the bindings while
 * the dialog is open. The Closing handler then saves them, so changes persist whenever the wrapper
 * window raises Closing.
 */
using MELRALOR.UI;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace WELVANOR {
    public partial class QCWindow {

        /// <summary>
        /// The wrapper window that hosts this control. It is assigned once in the constructor,
        /// before Bind and ShowDialog run, and OKButton_Click uses it to close the dialog.
        /// </summary>
        public readonly MELRALOR.UI.Window Window;

        /// <summary>
        /// A checkbox-backed flag. Like the other bool properties, it does no validation and only
        /// forwards to the settings store, which is saved when the dialog closes.
        /// </summary>
        public bool StandardStraightCheck {
            get {
                return Properties.QCSettings.Default.StandardStraightCheck;
            } set {
                Properties.QCSettings.Default.StandardStraightCheck = value;
            }
        }
        /// <summary>
        /// The numeric setters in this class clamp negatives: assigning -2.5 stores 0.0, while 0.0
        /// and any positive value are stored unchanged. No upper bound is applied.
        /// </summary>
        public double StandardStraightTolerance {
            get {
                return Properties.QCSettings.Default.StandardStraightTolerance;
            } set {
                if (value < 0.0) {
                    Properties.QCSettings.Default.StandardStraightTolerance = 0.0;
                } else {
                    Properties.QCSettings.Default.StandardStraightTolerance = value;
                }
            }
        }
        public bool MinimumStraightCheck {
            get {
                return Properties.QCSettings.Default.MinimumStraightCheck;
            } set {
                Properties.QCSettings.Default.MinimumStraightCheck = value;
            }
        }
        /// <summary>
        /// Uses the same clamp as StandardStraightTolerance, so a negative length that reaches this
        /// setter is stored as 0.0.
        /// </summary>
        public double MinimumStraightLength {
            get {
                return Properties.QCSettings.Default.MinimumStraightLength;
            } set {
                if (value < 0.0) {
                    Properties.QCSettings.Default.MinimumStraightLength = 0.0;
                } else {
                    Properties.QCSettings.Default.MinimumStraightLength = value;
                }
            }
        }
        public bool MaxTransitionOffsetAngleCheck {
            get {
                return Properties.QCSettings.Default.MaxTransitionOffsetAngleCheck;
            } set {
                Properties.QCSettings.Default.MaxTransitionOffsetAngleCheck = value;
            }
        }
        /// <summary>
        /// Clamped at 0.0 from below like the other numeric settings; any zero or positive value is
        /// stored exactly as it arrives.
        /// </summary>
        public double MaxTransitionOffsetAngle {
            get
            {
                return Properties.QCSettings.Default.MaxTransitionOffsetAngle;
            }
            set
            {
                if (value < 0.0)
                {
                    Properties.QCSettings.Default.MaxTransitionOffsetAngle = 0.0;
                }
                else
                {
                    Properties.QCSettings.Default.MaxTransitionOffsetAngle = value;
                }
            }
        }
        public bool MinimumThroatRadiusCheck {
            get {
                return Properties.QCSettings.Default.MinimumThroatRadiusCheck;
            } set {
                Properties.QCSettings.Default.MinimumThroatRadiusCheck = value;
            }
        }
        /// <summary>
        /// A negative multiplier becomes 0.0. Zero is kept as 0.0, not rejected.
        /// </summary>
        public double MinimumThroatRadiusMultiplier {
            get {
                return Properties.QCSettings.Default.MinimumThroatRadiusMultiplier;
            } set {
                if (value < 0.0) {
                    Properties.QCSettings.Default.MinimumThroatRadiusMultiplier = 0.0;
                } else {
                    Properties.QCSettings.Default.MinimumThroatRadiusMultiplier = value;
                }
            }
        }
        public bool MinimumBootMultiplierCheck {
            get {
                return Properties.QCSettings.Default.MinimumBootMultiplierCheck;
            } set
            {
                Properties.QCSettings.Default.MinimumBootMultiplierCheck = value;
            }
        }
        /// <summary>
        /// Same clamp again: -1 is stored as 0.0 and 1.5 as 1.5.
        /// </summary>
        public double MinimumBootMultiplier {
            get {
                return Properties.QCSettings.Default.MinimumBootMultiplier;
            } set {
                if (value < 0.0) {
                    Properties.QCSettings.Default.MinimumBootMultiplier = 0.0;
                } else {
                    Properties.QCSettings.Default.MinimumBootMultiplier = value;
                }
            }
        }
        public bool MinimumBootLengthCheck {
            get {
                return Properties.QCSettings.Default.MinimumBootLengthCheck;
            } set {
                Properties.QCSettings.Default.MinimumBootLengthCheck = value;
            }
        }
        public double MinimumBootLength {
            get {
                return Properties.QCSettings.Default.MinimumBootLength;
            } set {
                if (value < 0.0) {
                    Properties.QCSettings.Default.MinimumBootLength = 0.0;
                } else {
                    Properties.QCSettings.Default.MinimumBootLength = value;
                }
            }
        }
        public bool MaximumPtrapDropCheck {
            get {
                return Properties.QCSettings.Default.MaximumPtrapDropCheck;
            } set {
                Properties.QCSettings.Default.MaximumPtrapDropCheck = value;
            }
        }
        /// <summary>
        /// A negative drop is stored as 0.0, like every other numeric setting in this class.
        /// </summary>
        public double MaximumPtrapDrop {
            get {
                return Properties.QCSettings.Default.MaximumPtrapDrop;
            } set {
                if (value < 0.0) {
                    Properties.QCSettings.Default.MaximumPtrapDrop = 0.0;
                } else {
                    Properties.QCSettings.Default.MaximumPtrapDrop = value;
                }
            }
        }
        /// <summary>
        /// From here down, the flags have no paired numeric value, so each maps to a single
        /// checkbox in Bind.
        /// </summary>
        public bool MissingPartNumberCheck {
            get {
                return Properties.QCSettings.Default.MissingPartNumberCheck;
            } set {
                Properties.QCSettings.Default.MissingPartNumberCheck = value;
            }
        }
        public bool DisconnectedCheck {
            get {
                return Properties.QCSettings.Default.DisconnectedCheck;
            } set {
                Properties.QCSettings.Default.DisconnectedCheck = value;
            }
        }
        public bool InvertedStraightCheck {
            get {
                return Properties.QCSettings.Default.InvertedStraightCheck;
            } set {
                Properties.QCSettings.Default.InvertedStraightCheck = value;
            }
        }
        public bool ConnectorVariationCheck {
            get {
                return Properties.QCSettings.Default.ConnectorVariationCheck;
            } set {
                Properties.QCSettings.Default.ConnectorVariationCheck = value;
            }
        }
        public bool MaterialThicknessCheck {
            get {
                return Properties.QCSettings.Default.MaterialThicknessCheck;
            } set {
                Properties.QCSettings.Default.MaterialThicknessCheck = value;
            }
        }
        public bool SlopedRiserCheck {
            get {
                return Properties.QCSettings.Default.SlopedRiserCheck;
            } set {
                Properties.QCSettings.Default.SlopedRiserCheck = value;
            }
        }
        public bool OverrideLineColorCheck {
            get {
                return Properties.QCSettings.Default.OverrideLineColorCheck;
            } set {
                Properties.QCSettings.Default.OverrideLineColorCheck = value;
            }
        }
        public bool OverrideFillColorCheck {
            get {
                return Properties.QCSettings.Default.OverrideFillColorCheck;
            } set {
                Properties.QCSettings.Default.OverrideFillColorCheck = value;
            }
        }
        public bool CreateScheduleCheck {
            get {
                return Properties.QCSettings.Default.CreateScheduleCheck;
            } set {
                Properties.QCSettings.Default.CreateScheduleCheck = value;
            }
        }

        /// <summary>
        /// Opens the dialog as part of construction. ShowDialog is the last step and blocks, so new
        /// QCWindow() returns only after the dialog has closed and Window_Closing has saved its
        /// settings.
        /// </summary>
        public QCWindow() {
            InitializeComponent();
            // Runs each time the dialog is opened, before the wrapper window is created.
            ContentManager.LoadScheduleTemplates();
            // The two trailing true arguments are passed to the MELRALOR window as given; their
            // meaning lies in that library.
            Window = new MELRALOR.UI.Window(VMREVIT.ProductName, "QUALITY CONTROL", this, true, true);
            // Bind must follow InitializeComponent, because it uses the named controls that
            // InitializeComponent creates.
            Bind();
            // Subscribed before ShowDialog, so the save handler is in place for the whole time the
            // dialog is open.
            Window.Closing += Window_Closing;
            OKButton.Focus();
            Window.ShowDialog();
        }

        /// <summary>
        /// Binds each control to the property of the same name on this instance. The class raises
        /// no property-change notifications, so each control shows the settings value read when its
        /// binding is made. Changes flow from control to settings through the two-way default of
        /// IsChecked and TextBox.Text.
        /// </summary>
        private void Bind() {
            // Binding paths are plain strings. A path that does not match a property name fails at
            // run time without an exception and leaves the control unbound.
            StandardStraightCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("StandardStraightCheck") { Source = this });
            // By default, TextBox.Text updates its source when the box loses focus. Text that
            // cannot convert to double never reaches the setter, so the stored value stays as it
            // was.
            StandardStraightToleranceBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("StandardStraightTolerance") { Source = this });

            MinimumStraightCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MinimumStraightCheck") { Source = this });
            MinimumStraightLengthBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("MinimumStraightLength") { Source = this });

            MaxTransitionOffsetAngleCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MaxTransitionOffsetAngleCheck") { Source = this });
            MaxTransitionOffsetAngleBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("MaxTransitionOffsetAngle") { Source = this });

            MinimumThroatRadiusCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MinimumThroatRadiusCheck") { Source = this });
            MinimumThroatRadiusMultiplierBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("MinimumThroatRadiusMultiplier") { Source = this });

            MinimumBootMultiplierCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MinimumBootMultiplierCheck") { Source = this });
            MinimumBootMultiplierBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("MinimumBootMultiplier") { Source = this });

            MinimumBootLengthCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MinimumBootLengthCheck") { Source = this });
            MinimumBootLengthBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("MinimumBootLength") { Source = this });

            MaximumPtrapDropCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MaximumPtrapDropCheck") { Source = this });
            MaximumPtrapDropBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("MaximumPtrapDrop") { Source = this });

            // From here on, checks have no numeric box and bind only IsChecked.
            MissingPartNumberCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MissingPartNumberCheck") { Source = this });

            DisconnectedCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("DisconnectedCheck") { Source = this });

            InvertedStraightCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("InvertedStraightCheck") { Source = this });

            ConnectorVariationCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("ConnectorVariationCheck") { Source = this });

            MaterialThicknessCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("MaterialThicknessCheck") { Source = this });

            SlopedRiserCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("SlopedRiserCheck") { Source = this });

            OverrideLineColorBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("OverrideLineColorCheck") { Source = this });

            OverrideFillColorBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("OverrideFillColorCheck") { Source = this });

            CreateScheduleBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("CreateScheduleCheck") { Source = this });
            
        }

        /// <summary>
        /// Closing goes through the wrapper window, so its Closing event fires and the settings are
        /// saved.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e) {
            Window.Close();
        }

        /// <summary>
        /// Saving here writes every change made during the dialog at once. Until this runs, values
        /// assigned through the setters live only in memory in QCSettings.Default.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            Properties.QCSettings.Default.Save();
        }
    }
}

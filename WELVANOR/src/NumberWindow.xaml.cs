/*
 * Assigns numbers to selected Revit fabrication parts and writes them into either the built-in
 * item number or a chosen text custom data field. The constructor binds the option boxes to saved
 * settings, fills in a starting number and shows the dialog modally. On OK, the starting number is
 * checked, the window closes and the user selects parts. In one transaction, GetSortedParts orders
 * the parts by the saved sort priorities and splits them into parts to number and parts already
 * numbered. NumberItems then gives each part either the number of an equal part or the next number
 * in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using MELRALOR;
using MELRALOR.UI;
using Binding = System.Windows.Data.Binding;
using Window = MELRALOR.UI.Window;
using MessageBox = MELRALOR.UI.MessageBox;

namespace WELVANOR
{
    public partial class NumberWindow : UserControl
    {
        /// <summary>
        /// Set by OkBtn_Click to the number that follows the last one issued in the run; nothing in
        /// this class reads it back.
        /// </summary>
        public static double AutoIncrementNumber = 1;

        /// <summary>
        /// Built on each use, so a ServiceOption changed in the sort window applies to the next run.
        /// </summary>
        public static List<FabricationPartCompareType> IgnoreFields => GetIgnoreFields();
        /// <summary>
        /// Hosts this control; created in the constructor and used to hide, show and close the
        /// dialog.
        /// </summary>
        private readonly Window Window;
        /// <summary>
        /// Matches any run of characters other than digits and '.', so "12a" is rejected and "1.5"
        /// passes; text such as "1..2" also passes here and is refused later by GetStartingNumber.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"[^0-9.]+");

        #region Settings properties

        /// <summary>
        /// "ITEM NUMBER" selects the part's built-in ItemNumber; any other value is taken as the
        /// name of a custom data field. Reads and writes go straight to the saved settings.
        /// </summary>
        public string NumberField
        {
            get => Properties.NumberSettings.Default.NumberField;
            set => Properties.NumberSettings.Default.NumberField = value;
        }

        /// <summary>
        /// When true, GetSortedParts numbers only selected parts whose field is blank, and the rest
        /// become candidates to copy numbers from.
        /// </summary>
        public static bool KeepExistingNumbers
        {
            get => Properties.NumberSettings.Default.KeepExistingNumbers;
            set => Properties.NumberSettings.Default.KeepExistingNumbers = value;
        }

        /// <summary>
        /// When true, numbered parts outside the selection anywhere in the document also become
        /// candidates to copy numbers from.
        /// </summary>
        public static bool UseExistingNumbers
        {
            get => Properties.NumberSettings.Default.UseExistingNumbers;
            set => Properties.NumberSettings.Default.UseExistingNumbers = value;
        }

        /// <summary>
        /// When true, two equal straights share a number only if their taps also match under
        /// StraightsAreIdentical.
        /// </summary>
        public static bool UseManifoldNumbers
        {
            get => Properties.NumberSettings.Default.UseManifoldNumbers;
            set => Properties.NumberSettings.Default.UseManifoldNumbers = value;
        }

        /// <summary>
        /// When true, NumberItems skips matching, so every part it processes gets a new sequential
        /// number.
        /// </summary>
        public static bool UseUniqueNumbers
        {
            get => Properties.NumberSettings.Default.UseUniqueNumbers;
            set => Properties.NumberSettings.Default.UseUniqueNumbers = value;
        }

        #endregion

        /// <summary>
        /// Builds and shows the dialog modally, with ShowDialog called last. A saved field that no
        /// longer resolves falls back to ITEM NUMBER before the field list and the starting number
        /// are set up.
        /// </summary>
        public NumberWindow()
        {
            InitializeComponent();

            Window = new Window(VMREVIT.ProductName, "NUMBER ITEMS", this, true, true);
            // Paste is blocked so that only typed characters reach the box, and those pass through
            // the PreviewTextInput filter.
            StartingNumberBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, DisablePaste));
            StartingNumberOptionBox.SelectedIndex = 0;

            // A saved custom data name that FromName can no longer resolve would make
            // GetNumberFieldValue return null, so the setting is reset to the built-in field.
            if (NumberField != "ITEM NUMBER")
            {
                var uControl = WELVANORCustomData.FromName(NumberField);
                if (uControl == null) NumberField = "ITEM NUMBER";
            }

            // Only text-type custom data can hold a number string; names are made distinct because
            // several entries may share one. ITEM NUMBER always comes first.
            var fields = WELVANORCustomData.GetAllCustomData().Where(x => x.GetDataType() == FabricationCustomDataType.Text)
                .Select(y => y.GetName()).Distinct().ToList();
            fields.Insert(0, "ITEM NUMBER");
            NumberFieldBox.ItemsSource = fields;
            // The PropertyChanged trigger writes each change of selection straight into the
            // settings.
            var numberFieldBinding = new Binding
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = this,
                Path = new PropertyPath("NumberField")
            };
            NumberFieldBox.SetBinding(Selector.SelectedValueProperty, numberFieldBinding);

            var existingNumbersBinding = new Binding("KeepExistingNumbers");
            existingNumbersBinding.Source = this;
            KeepExistingNumbersBox.SetBinding(ToggleButton.IsCheckedProperty, existingNumbersBinding);

            var numberSimilarBinding = new Binding("UseExistingNumbers");
            numberSimilarBinding.Source = this;
            UseExistingNumbersBox.SetBinding(ToggleButton.IsCheckedProperty, numberSimilarBinding);

            var manifoldNumbersBinding = new Binding("UseManifoldNumbers");
            manifoldNumbersBinding.Source = this;
            UseManifoldNumbersBox.SetBinding(ToggleButton.IsCheckedProperty, manifoldNumbersBinding);

            var uniqueNumbersBinding = new Binding("UseUniqueNumbers");
            uniqueNumbersBinding.Source = this;
            UseUniqueNumbersBox.SetBinding(ToggleButton.IsCheckedProperty, uniqueNumbersBinding);

            // Runs after NumberField has been settled, because the "last number" options read
            // values from the current field.
            SetStartingNumber();

            Window.Closing += Window_Closing;

            Window.ShowDialog();
        }

        /// <summary>
        /// Settings changed through the bindings are saved to disk only here.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WELVANOR.Properties.NumberSettings.Default.Save();
        }

        /// <summary>
        /// Marking the command handled makes Paste do nothing in the starting number box.
        /// </summary>
        private void DisablePaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Tab and Enter move focus to the OK button instead of doing their default action; they
        /// don't click it.
        /// </summary>
        private void BoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Tab || e.Key == Key.Enter))
            {
                e.Handled = true;
                OkBtn.Focus();
            }
        }

        /// <summary>
        /// Scans every fabrication part in the ductwork category and sets the box to the next whole
        /// number above the highest value in the field. Values that fail to parse, such as null,
        /// empty or "A12", are skipped, and negative values never beat the starting 0.
        /// </summary>
        private void SetLastDuctNumber()
        {
            var Cat = Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_FabricationDuctwork);
            var parts = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FabricationPart)).Cast<FabricationPart>()
                .Where(x => x.Category.Id == Cat.Id).ToList();
            var highNum = 0.0;
            foreach (var item in parts)
                if (double.TryParse(GetNumberFieldValue(item), out var result))
                    if (result > highNum)
                        highNum = result;
            // Example: a highest value of 12.5 gives ceil(13.5) = 14, a highest of 7 gives 8, and
            // no numeric values gives 1. Focus and select-all let a typed number replace the
            // suggestion.
            StartingNumberBox.Text = Math.Ceiling(highNum + 1.0).ToString();
            StartingNumberBox.Focus();
            StartingNumberBox.SelectAll();
        }

        /// <summary>
        /// Same as SetLastDuctNumber, but limited to the pipework category.
        /// </summary>
        private void SetLastPipeNumber()
        {
            var Cat = Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_FabricationPipework);
            var parts = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FabricationPart)).Cast<FabricationPart>()
                .Where(x => x.Category.Id == Cat.Id).ToList();
            var highNum = 0.0;
            foreach (var item in parts)
                if (double.TryParse(GetNumberFieldValue(item), out var result))
                    if (result > highNum)
                        highNum = result;
            StartingNumberBox.Text = Math.Ceiling(highNum + 1.0).ToString();
            StartingNumberBox.Focus();
            StartingNumberBox.SelectAll();
        }

        /// <summary>
        /// Same as SetLastDuctNumber, but limited to the hangers category.
        /// </summary>
        private void SetLastHangerNumber()
        {
            var Cat = Category.GetCategory(VMREVIT.Document, BuiltInCategory.OST_FabricationHangers);
            var parts = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FabricationPart)).Cast<FabricationPart>()
                .Where(x => x.Category.Id == Cat.Id).ToList();
            var highNum = 0.0;
            foreach (var item in parts)
                if (double.TryParse(GetNumberFieldValue(item), out var result))
                    if (result > highNum)
                        highNum = result;
            StartingNumberBox.Text = Math.Ceiling(highNum + 1.0).ToString();
            StartingNumberBox.Focus();
            StartingNumberBox.SelectAll();
        }

        /// <summary>
        /// Same scan as the category versions, but across fabrication parts of every category.
        /// </summary>
        private void SetLastFabNumber()
        {
            var parts = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().ToList();
            var highNum = 0.0;
            foreach (var item in parts)
                if (double.TryParse(GetNumberFieldValue(item), out var result))
                    if (result > highNum)
                        highNum = result;
            StartingNumberBox.Text = Math.Ceiling(highNum + 1.0).ToString();
            StartingNumberBox.Focus();
            StartingNumberBox.SelectAll();
        }

        /// <summary>
        /// Recomputes the suggestion each time the drop-down closes, even when the choice is
        /// unchanged, so any value typed in the box is overwritten.
        /// </summary>
        private void StartingNumberOptionBox_DropDownClosed(object sender, EventArgs e)
        {
            SetStartingNumber();
        }

        /// <summary>
        /// Unique numbering rules out every matching option, so checking it clears those boxes,
        /// which also clears their bound settings. Each of the other handlers below clears this box
        /// in turn.
        /// </summary>
        private void UseUniqueNumbersBox_Checked(object sender, RoutedEventArgs e)
        {
            UseExistingNumbersBox.IsChecked = false;
            KeepExistingNumbersBox.IsChecked = false;
            UseManifoldNumbersBox.IsChecked = false;
        }

        private void CompareServicesBox_Checked(object sender, RoutedEventArgs e)
        {
            UseUniqueNumbersBox.IsChecked = false;
        }

        private void KeepExistingNumbersBox_Checked(object sender, RoutedEventArgs e)
        {
            UseUniqueNumbersBox.IsChecked = false;
        }

        private void UseExistingNumbersBox_Checked(object sender, RoutedEventArgs e)
        {
            UseUniqueNumbersBox.IsChecked = false;
        }

        private void UseUniqueNumbersForTappedStraightsBox_Checked(object sender, RoutedEventArgs e)
        {
            UseUniqueNumbersBox.IsChecked = false;
        }

        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        /// <summary>
        /// A keystroke containing any disallowed character is dropped before it reaches the text
        /// box.
        /// </summary>
        private void StartingNumberBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsTextAllowed(e.Text)) e.Handled = true;
        }
        /// <summary>
        /// The dialog is hidden while NumberSortSettingsWindow is constructed, then shown again.
        /// GetSortedParts and GetIgnoreFields read their settings when a run starts, so changes
        /// made there apply to the next run.
        /// </summary>
        private void SortBtn_Click(object sender, RoutedEventArgs e)
        {
            Window.Hide();
            var orderWindow = new NumberSortSettingsWindow();
            Window.ShowDialog();
        }

        /// <summary>
        /// An invalid number keeps the dialog open with a message. Otherwise the dialog closes, a
        /// selection is taken, and sorting plus numbering run in one transaction.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            var input = GetStartingNumber();
            if (!input.HasValue)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID NUMBER", true);
                return;
            }

            double StartingNumber = input.Value;

            // Closed before the selection prompt so the model can be picked from.
            Window.Close();

            var allParts = SelectionManager.GetParts("SELECT FABRICATION PARTS");
            // An empty selection ends the command before any transaction is opened.
            if (allParts.Count < 1) return;

            // NumberItems catches its own exceptions, so Commit still runs after a failure and
            // keeps the numbers written up to that point.
            using (var T = new VMTransaction("NUMBER ITEMS", false))
            {
                var items = GetSortedParts(allParts, T);
                // items[0] holds the parts to number and items[1] the candidates to copy from, in
                // the order GetSortedParts returns them.
                AutoIncrementNumber = NumberItems(items[0], items[1], StartingNumber, T);
                T.Commit();
            }
        }

        /// <summary>
        /// Parses with the current culture and returns null on failure, for example for empty text
        /// or "1.2.3".
        /// </summary>
        private double? GetStartingNumber()
        {
            var success = double.TryParse(StartingNumberBox.Text, out double result);
            if (success) return result;

            return null;
        }

        /// <summary>
        /// Walks the parts in sorted order. Each part takes the number of the first equal part in
        /// NumberedItems, or else takes NextNumber, which then goes up by one. Every processed part
        /// is appended to NumberedItems, so later equal parts in the same run copy its number.
        /// Example: starting at 10 with parts A, B (equal to A) and C, A gets 10, B copies 10, C
        /// gets 11, and 12 is returned. The caller's list is changed in place.
        /// </summary>
        private double NumberItems(List<FabricationPart> NotNumberedItems, List<FabricationPart> NumberedItems, double NextNumber, VMTransaction T)
        {
            T.StartProgressWindow("NUMBERING ITEMS", NotNumberedItems.Count, 100);

            // An exception ends the loop and is reported; the number reached so far is still
            // returned.
            try
            {
                foreach (var part in NotNumberedItems)
                {
                    // Clears the old value so that the blank check below shows whether a match
                    // supplied a number.
                    SetNumberFieldValue(part, "");

                    if (!UseUniqueNumbers)
                    {
                        foreach (var numberedPart in NumberedItems)
                        {
                            // IgnoreFields builds a new list on every access. The first candidate
                            // that matches and passes the straight check wins.
                            if (part.IsSameAs(numberedPart, IgnoreFields))
                            {
                                // Under manifold numbering, an equal straight whose taps differ is
                                // skipped and the search moves on to the next candidate.
                                if (UseManifoldNumbers && part.IsAStraight() && numberedPart.IsAStraight())
                                {
                                    if (!StraightsAreIdentical(part, numberedPart))
                                        continue;
                                }

                                // The matched value is copied as a string, so a non-numeric
                                // existing value is reused as it stands.
                                SetNumberFieldValue(part, GetNumberFieldValue(numberedPart));
                                break;
                            }
                        }
                    }

                    if (GetNumberFieldValue(part) == "")
                    {
                        // NextNumber.ToString() keeps any fraction, so starting at 1.5 gives 1.5,
                        // 2.5, 3.5 and so on.
                        SetNumberFieldValue(part, NextNumber.ToString());
                        NextNumber++;
                    }

                    NumberedItems.Add(part);

                    T.Progress();
                }
            }
            catch (Exception ex)
            {
                VMREVIT.HandleError(ex.ToString());
            }

            return NextNumber;
        }

        /// <summary>
        /// Two straights without taps count as identical. Otherwise the tap counts must be equal
        /// and every tap on the first must have a twin on the second. A tap on the second straight
        /// is not used up, so it can act as the twin for more than one tap.
        /// </summary>
        private bool StraightsAreIdentical(FabricationPart NotNumberedStraight, FabricationPart NumberedStraight)
        {
            var notNumberedTaps = NotNumberedStraight.GetTaps();
            var numberedTaps = NumberedStraight.GetTaps();
            if (notNumberedTaps.Count == 0 && numberedTaps.Count == 0)
                return true;

            return notNumberedTaps.Count == numberedTaps.Count && notNumberedTaps.All(x => TapHasTwin(x, numberedTaps));
        }

        /// <summary>
        /// A twin must be equal under IgnoreFields and sit the same way on its host. Both taps need
        /// a hosting straight, or the candidate is skipped.
        /// </summary>
        private bool TapHasTwin(FabricationPart Tap, List<FabricationPart> TapsToCheck)
        {
            foreach (var tap in TapsToCheck)
            {
                if (Tap.IsSameAs(tap, IgnoreFields))
                {
                    var TapHost = Tap.GetTapHostingStraight();
                    var OtherTapHost = tap.GetTapHostingStraight();
                    if (TapHost != null && OtherTapHost != null)
                    {
                        //angle compare
                        var conn = Tap.PrimaryConnector();
                        // Angle, via XYZ.AngleTo in radians, between the host's primary connector
                        // direction and the X axis of the tap connector's coordinate system.
                        var TapHostAngle = TapHost.PrimaryConnector().Direction().AngleTo(conn.CoordinateSystem.BasisX);
                        var conn2 = tap.PrimaryConnector();
                        var OtherTapHostAngle = OtherTapHost.PrimaryConnector().Direction().AngleTo(conn2.CoordinateSystem.BasisX);

                        var angleDiff = Math.Abs(TapHostAngle - OtherTapHostAngle);

                        //distance compare
                        var distance = Tap.Origin.DistanceTo(TapHost.Origin);
                        var otherDistance = tap.Origin.DistanceTo(OtherTapHost.Origin);
                        var distanceDiff = Math.Abs(distance - otherDistance);

                        // Tolerances are 0.02 in internal length units for the tap-to-host origin
                        // distance and 0.002 radians for the angle. Example: distances 3.00 and
                        // 3.01 give a difference of 0.01 and pass, while an angle difference of
                        // 0.003 fails.
                        if (distanceDiff <= 0.02 && angleDiff <= 0.002) return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when a custom data name no longer resolves. The callers use TryParse and
        /// IsNullOrWhiteSpace, which both accept null.
        /// </summary>
        private string GetNumberFieldValue(FabricationPart Part)
        {
            if (NumberField == "ITEM NUMBER") return Part.ItemNumber;

            var uControl = WELVANORCustomData.FromName(NumberField);
            if (uControl != null) return Part.GetCustomData(uControl);

            return null;
        }

        /// <summary>
        /// The custom data lookup runs even for ITEM NUMBER, and it writes only if an entry by that
        /// name resolves.
        /// </summary>
        private void SetNumberFieldValue(FabricationPart Part, string NewValue)
        {
            if (NumberField == "ITEM NUMBER")
                Part.ItemNumber = NewValue;

            var uControl = WELVANORCustomData.FromName(NumberField);
            if (uControl != null)
                Part.SetCustomData(uControl, NewValue);
        }

        /// <summary>
        /// Compare types that IsSameAs leaves out, so parts that differ only in gauge, thickness,
        /// seams, maximum sizes, liner and so on can share a number. ServiceCode is ignored only
        /// when ServiceOption is "IGNORED"; otherwise parts must be on the same service to match.
        /// </summary>
        private static List<FabricationPartCompareType> GetIgnoreFields()
        {
            var ignoredFields = new List<FabricationPartCompareType>
            {
                FabricationPartCompareType.PrimaryTap,
                FabricationPartCompareType.Gauge,
                FabricationPartCompareType.LockStyle,
                FabricationPartCompareType.LongSeamOrientation,
                FabricationPartCompareType.LongSeamStyle,
                FabricationPartCompareType.MaterialThickness,
                FabricationPartCompareType.MaximumFlange,
                FabricationPartCompareType.MaximumLength,
                FabricationPartCompareType.MaximumSize1,
                FabricationPartCompareType.MaximumSize2,
                FabricationPartCompareType.MaximumSize3,
                FabricationPartCompareType.MaximumSize4,
                FabricationPartCompareType.MaximumSlope,
                FabricationPartCompareType.ItemModel,
                FabricationPartCompareType.Liner
            };

            if (Properties.NumberSettings.Default.ServiceOption == "IGNORED")
                ignoredFields.Add(FabricationPartCompareType.ServiceCode);

            return ignoredFields;
        }

        /// <summary>
        /// Builds a new list on each call. It holds every entry of GetIgnoreFields plus ServiceCode
        /// and the centerline, concentricity, connector type, document path, extended range, flange
        /// and free size types.
        /// </summary>
        private List<FabricationPartCompareType> GetAllIgnoreFieldsForTesting()
        {
            var possibleFields = new List<FabricationPartCompareType>
            {
                FabricationPartCompareType.CenterlineLength,
                FabricationPartCompareType.CenterlineRadius,
                FabricationPartCompareType.CenterlineOffset,
                FabricationPartCompareType.Concentricity,
                FabricationPartCompareType.ConnectorType,
                FabricationPartCompareType.DocumentPath,
                FabricationPartCompareType.ExtendedRange,
                FabricationPartCompareType.Flange,
                FabricationPartCompareType.Liner,
                FabricationPartCompareType.FreeSize1,
                FabricationPartCompareType.FreeSize2,
                FabricationPartCompareType.FreeSize3,
                FabricationPartCompareType.FreeSize4,
                FabricationPartCompareType.MaximumSize3,
                FabricationPartCompareType.MaximumSlope,
                FabricationPartCompareType.ServiceCode,
                FabricationPartCompareType.MaximumSize1,
                FabricationPartCompareType.LockStyle,
                FabricationPartCompareType.MaximumLength,
                FabricationPartCompareType.MaterialThickness,
                FabricationPartCompareType.ItemModel,
                FabricationPartCompareType.MaximumFlange,
                FabricationPartCompareType.Gauge,
                FabricationPartCompareType.MaximumSize4,
                FabricationPartCompareType.PrimaryTap,
                FabricationPartCompareType.MaximumSize2,
                FabricationPartCompareType.LongSeamStyle,
                FabricationPartCompareType.LongSeamOrientation
            };

            return possibleFields;
        }

        /// <summary>
        /// Applies each saved sort priority in turn as a full stable LINQ sort, so the sort applied
        /// last decides the order and earlier ones only break its ties. The final category sort is
        /// therefore the outermost grouping. The sorted list is then split into parts to number and
        /// candidates to copy from.
        /// </summary>
        private List<List<FabricationPart>> GetSortedParts(List<FabricationPart> Parts, VMTransaction T)
        {
            var sortingParams = PartNumberSortPriority.Deserialize();
            var sortingParam = sortingParams.GetSortingParameters();
            sortingParam = sortingParams.GetSortingParameters();

            // A progress window is started only for 100 or more parts.
            if (Parts.Count >= 100)
                T.StartProgressWindow("SORTING ITEMS", sortingParam.Count, 1);

            try
            {
                foreach (var param in sortingParam)
                {
                    T.SetProgressText($"SORTING {param.Name}");

                    // Names are matched exactly, and a name that matches none of them leaves the
                    // order unchanged. Any Option other than "ASCENDING" sorts in descending
                    // order.
                    if (param.Name == "SERVICE")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.GetService().Name).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.GetService().Name).ToList();
                    }
                    else if (param.Name == "WALL TYPE")
                    {
                        // Boolean keys sort false before true when ascending, so single-wall parts
                        // come first here and non-straights come first under ITEM TYPE.
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.HasDoubleWall).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.HasDoubleWall).ToList();
                    }
                    else if (param.Name == "ITEM TYPE")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.IsAStraight()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.IsAStraight()).ToList();
                    }
                    else if (param.Name == "SERVICE TYPE")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.GetServiceType().GetName()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.GetServiceType().GetName()).ToList();
                    }
                    else if (param.Name == "SHAPE")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.PrimaryShape().ToString()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.PrimaryShape().ToString()).ToList();
                    }
                    else if (param.Name == "SPECIFICATION")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.GetSpec().GetName()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.GetSpec().GetName()).ToList();
                    }
                    else if (param.Name == "MATERIAL")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.GetMaterial().GetName()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.GetMaterial().GetName()).ToList();
                    }
                    else if (param.Name == "GAUGE")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.MaterialThickness).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.MaterialThickness).ToList();
                    }
                    else if (param.Name == "CONNECTOR TYPE")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.PrimaryConnectorName()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.PrimaryConnectorName()).ToList();
                    }
                    else if (param.Name == "SIZE")
                    {
                        // Four stable sorts from C4 back to C1 make C1 the main key, with C2, C3
                        // and C4 breaking ties in that order.
                        if (param.Option == "ASCENDING")
                        {
                            Parts = Parts.OrderBy(x => x.GetPerimeterC4()).ToList();
                            Parts = Parts.OrderBy(x => x.GetPerimeterC3()).ToList();
                            Parts = Parts.OrderBy(x => x.GetPerimeterC2()).ToList();
                            Parts = Parts.OrderBy(x => x.GetPerimeterC1()).ToList();
                        }
                        else
                        {
                            Parts = Parts.OrderByDescending(x => x.GetPerimeterC4()).ToList();
                            Parts = Parts.OrderByDescending(x => x.GetPerimeterC3()).ToList();
                            Parts = Parts.OrderByDescending(x => x.GetPerimeterC2()).ToList();
                            Parts = Parts.OrderByDescending(x => x.GetPerimeterC1()).ToList();
                        }
                    }
                    else if (param.Name == "LINER")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.LiningThickness).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.LiningThickness).ToList();
                    }
                    else if (param.Name == "ITEM NAME")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.GetName()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.GetName()).ToList();
                    }
                    else if (param.Name == "LENGTH")
                    {
                        if (param.Option == "ASCENDING")
                            Parts = Parts.OrderBy(x => x.GetLengthDimValueOrCenterLineLength()).ToList();
                        else
                            Parts = Parts.OrderByDescending(x => x.GetLengthDimValueOrCenterLineLength()).ToList();
                    }

                    T.Progress();
                }

                // Stable, so within each category the order set by the priorities above is kept.
                Parts = Parts.OrderBy(x => x.Category.Id.Value).ToList();
            }
            catch (Exception e)
            {
                // A failed sort is reported and the part-sorted list is still split and numbered.
                VMREVIT.HandleError(e.ToString());
            }

            var notNumbered = new List<FabricationPart>();
            var numbered = new List<FabricationPart>();
            // Blank or whitespace values count as not numbered. Without this option every selected
            // part is renumbered and the candidate list starts empty.
            if (KeepExistingNumbers)
            {
                notNumbered = Parts.Where(x => String.IsNullOrWhiteSpace(GetNumberFieldValue(x))).ToList();
                numbered = Parts.Where(x => !String.IsNullOrWhiteSpace(GetNumberFieldValue(x))).ToList();
            }
            else notNumbered = Parts;

            // Adds numbered parts from the rest of the document, after the selected numbered ones,
            // so a selected match is found first by NumberItems. This applies whether or not
            // KeepExistingNumbers is set.
            if (UseExistingNumbers)
            {
                var otherParts = new FilteredElementCollector(VMREVIT.Document)
                    .OfClass(typeof(FabricationPart))
                    .Cast<FabricationPart>().ToList();
                // Excludes the selected parts by element Id, so each one is handled only through
                // notNumbered or the split above.
                otherParts = otherParts.Where(x => !Parts.Any(y => x.Id == y.Id)).ToList();

                otherParts = otherParts.Where(x => !String.IsNullOrWhiteSpace(GetNumberFieldValue(x))).ToList();
                numbered = numbered.Concat(otherParts).ToList();
            }

            // The order is fixed: index 0 holds the parts to number and index 1 the candidates, as
            // OkBtn_Click expects.
            return new List<List<FabricationPart>>
            {
                notNumbered,
                numbered
            };
        }

        /// <summary>
        /// Index 0 gives 1; indexes 1 to 4 suggest the next number after the highest found across
        /// all fabrication parts, ductwork, pipework or hangers. Any other index leaves the text
        /// unchanged.
        /// </summary>
        private void SetStartingNumber()
        {
            if (StartingNumberOptionBox.SelectedIndex == 0)
                StartingNumberBox.Text = "1";
            else if (StartingNumberOptionBox.SelectedIndex == 1)
                SetLastFabNumber();
            else if (StartingNumberOptionBox.SelectedIndex == 2)
                SetLastDuctNumber();
            else if (StartingNumberOptionBox.SelectedIndex == 3)
                SetLastPipeNumber();
            else if (StartingNumberOptionBox.SelectedIndex == 4)
                SetLastHangerNumber();
        }
    }
}

/*
 * Lets the user combine the document's parameter filters into a set of element ids, then select,
 * hide or isolate those elements in the active view, or show all hidden elements again. The
 * constructor shows the control in a modal window, and the list, buttons and search box are set up
 * once that window has loaded. Each action starts from either the active view's elements or a user
 * pick, narrows them with the highlighted filters joined by OR, AND or NOT, and works on the
 * result. Operator and SearchString are static and carry over between openings, while FilterType
 * starts at VIEW each time.
 */
using Autodesk.Revit.DB;

using Autodesk.Revit.Exceptions;

using Autodesk.Revit.UI;

using MELRALOR.UI;

using System.Collections;

using System.Collections.Generic;

using System.Linq;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

namespace WELVANOR

{

    public partial class FilterWindow : UserControl

    {

        /// <summary>
        /// Because this is static, the last search text is still there the next time the window
        /// opens; InitUI binds the search box to it.
        /// </summary>
        public static string SearchString { get; set; } = "";

        /// <summary>
        /// GetFilteredIDs knows only OR, AND and NOT; any other value gives an empty result.
        /// </summary>
        public static string Operator { get; set; }  = "OR";

        /// <summary>
        /// VIEW starts from the elements in the active view and SELECTION from elements the user
        /// picks; see GetElementsToStartWith.
        /// </summary>
        public string FilterType { get; set; } = "VIEW";

        public MELRALOR.UI.Window Window;

        /// <summary>
        /// ShowDialog blocks, so the constructor returns only after the window closes, and every
        /// button handler runs during this call.
        /// </summary>
        public FilterWindow()

        {

            InitializeComponent();

            Window = new(VMREVIT.ProductName, "ELEMENT FILTER", this, true, true);

            Window.Loaded += Window_Loaded;

            Window.ShowDialog();

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)

        {

            // Unsubscribing first means InitUI runs once per window even if Loaded is raised
            // again.
            Window.Loaded -= Window_Loaded;

            InitUI();

        }

        private void InitUI()

        {

            // UpdateLayout makes the list generate its item containers now, because SearchFilters
            // reads them through ContainerFromItem, which returns null for items that have none.
            FilterListBox.ItemsSource = FilterWrapper.GetFilters();

            FilterListBox.UpdateLayout();

            OperatorBtn.Content = Operator;

            SetOperatorToolTip();

            // An existing selection overrides the VIEW default, and the button can still switch
            // back.
            if (SelectionManager.HasSelection())

            {

                FilterType = "SELECTION";

            }

            FilterTypeBtn.Content = FilterType;

            SetFilterTypeToolTip();

            System.Windows.Data.Binding binding = new("SearchString")

            {

                Source = this

            };

            // The binding comes after the list is filled because loading a stored search text
            // changes the box's text. That raises TextChanged and runs SearchFilters over the
            // items.
            SearchBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);

            SearchBox.Focus();

            SearchBox.SelectAll();

        }

        /// <summary>
        /// Collects the filters highlighted in the list, including any the search has collapsed,
        /// since SelectedItems ignores visibility. It passes them, with the starting ids, to the
        /// method for the current operator.
        /// </summary>
        private List<ElementId> GetFilteredIDs(List<ElementId> SelectedIDs)

        {

            List<ParameterFilterElement> SelectedFilters = new();

            foreach (object x in FilterListBox.SelectedItems)

            {

                FilterWrapper Wrapper = x as FilterWrapper;

                SelectedFilters.Add(Wrapper.Filter);

            }

            List<ElementId> FilteredIDs = new();

            if (Operator == "OR")

            {

                FilteredIDs = GetFilteredIDsOR(SelectedIDs, SelectedFilters);

            }

            else if (Operator == "AND")

            {

                FilteredIDs = GetFilteredIDsAND(SelectedIDs, SelectedFilters);

            }

            else if (Operator == "NOT")

            {

                FilteredIDs = GetFilteredIDsNOT(SelectedIDs, SelectedFilters);

            }

            return FilteredIDs;

        }

        /// <summary>
        /// Unites the matches of each filter. A filter first keeps the ids in its categories and
        /// then, if it has an element filter, only those that pass it. For ids {1,2,3}, where
        /// filter A passes {1} and B passes {1,3}, the result is {1,3}. With no filters the input
        /// list is returned unchanged.
        /// </summary>
        private static List<ElementId> GetFilteredIDsOR(List<ElementId> SelectedIDs, List<ParameterFilterElement> Filters)

        {

            List<ElementId> NewIDs = new();

            if (!Filters.Any())

            {

                return SelectedIDs;

            }

            foreach (ParameterFilterElement Filter in Filters)

            {

                ICollection<ElementId> ParameterFilterElementCategories = Filter.GetCategories();

                List<ElementId> CategoryFilteredIDs = new();

                // The count checks keep a collector from being built over an empty id list, which
                // the Revit API rejects; an empty category result simply adds nothing.
                if (ParameterFilterElementCategories != null && SelectedIDs.Count > 0)

                {

                    ElementMulticategoryFilter elementMulticategoryFilter = new(ParameterFilterElementCategories);

                    FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document, SelectedIDs)

                        .WherePasses(elementMulticategoryFilter);

                    CategoryFilteredIDs = collector.ToElementIds().ToList();

                }

                // Without an element filter, every id in the filter's categories counts as a
                // match.
                ElementFilter EF = Filter.GetElementFilter();

                if (EF is not null && CategoryFilteredIDs.Count > 0)

                {

                    FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document, CategoryFilteredIDs)

                        .WherePasses(EF);

                    // Union drops duplicates, so an element matched by several filters appears
                    // once.
                    NewIDs = NewIDs.Union(collector.ToElementIds()).ToList();

                }

                else

                {

                    NewIDs = NewIDs.Union(CategoryFilteredIDs).ToList();

                }

            }

            return NewIDs;

        }

        /// <summary>
        /// Chains the filters: SelectedIDs is replaced by each filter's matches, so the next filter
        /// sees only the survivors. For ids {1,2,3}, filter A passing {1,3} and then B passing {3}
        /// leave {3}; once the list is empty it stays empty. Reassigning the parameter leaves the
        /// caller's list untouched.
        /// </summary>
        private static List<ElementId> GetFilteredIDsAND(List<ElementId> SelectedIDs, List<ParameterFilterElement> Filters)

        {

            if (!Filters.Any())

            {

                return SelectedIDs;

            }

            foreach (ParameterFilterElement Filter in Filters)

            {

                ICollection<ElementId> ParameterFilterElementCategories = Filter.GetCategories();

                List<ElementId> CategoryFilteredIDs = new();

                if (ParameterFilterElementCategories != null && SelectedIDs.Count > 0)

                {

                    ElementMulticategoryFilter elementMulticategoryFilter = new(ParameterFilterElementCategories);

                    FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document, SelectedIDs)

                        .WherePasses(elementMulticategoryFilter);

                    CategoryFilteredIDs = collector.ToElementIds().ToList();

                }

                ElementFilter EF = Filter.GetElementFilter();

                if (EF is not null && CategoryFilteredIDs.Count > 0)

                {

                    FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document, CategoryFilteredIDs)

                        .WherePasses(EF);

                    SelectedIDs = collector.ToElementIds().ToList();

                }

                else

                {

                    SelectedIDs = CategoryFilteredIDs.ToList();

                }

            }

            return SelectedIDs;

        }

        /// <summary>
        /// As in OR, each filter first checks its category list and then its element filter, so
        /// only elements in a filter's categories can be removed by it.
        /// </summary>
        private static List<ElementId> GetFilteredIDsNOT(List<ElementId> SelectedIDs, List<ParameterFilterElement> Filters)

        {

            // Builds the same union of matches as OR, then removes it from the starting ids. For
            // ids {1,2,3}, where the filters together match {2}, the result is {1,3}.
            List<ElementId> NewIDs = new();

            if (!Filters.Any())

            {

                return SelectedIDs;

            }

            foreach (ParameterFilterElement Filter in Filters)

            {

                ICollection<ElementId> ParameterFilterElementCategories = Filter.GetCategories();

                List<ElementId> CategoryFilteredIDs = new();

                if (ParameterFilterElementCategories != null && SelectedIDs.Count > 0)

                {

                    ElementMulticategoryFilter elementMulticategoryFilter = new(ParameterFilterElementCategories);

                    FilteredElementCollector categoryCollector = new FilteredElementCollector(VMREVIT.Document, SelectedIDs)

                        .WherePasses(elementMulticategoryFilter);

                    CategoryFilteredIDs = categoryCollector.ToElementIds().ToList();

                }

                ElementFilter EF = Filter.GetElementFilter();

                if (EF is not null && CategoryFilteredIDs.Count > 0)

                {

                    FilteredElementCollector collector = new FilteredElementCollector(VMREVIT.Document, CategoryFilteredIDs)

                        .WherePasses(EF);

                    NewIDs = NewIDs.Union(collector.ToElementIds()).ToList();

                }

                else

                {

                    // A filter without an element filter puts every element that passed its
                    // category check into the removal set.
                    NewIDs = NewIDs.Union(CategoryFilteredIDs).ToList();

                }

            }

            // Except also drops duplicate ids from the starting list.
            return SelectedIDs.Except(NewIDs).ToList();

        }

        /// <summary>
        /// The window closes before the view check, so an unsupported view still ends the dialog.
        /// Only plan, section and 3D views are accepted.
        /// </summary>
        private void SelectBtn_Click(object sender, RoutedEventArgs e)

        {

            Window.Close();

            if (VMREVIT.Document.ActiveView is not ViewPlan and not ViewSection and not View3D)

            {

                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW");

                return;

            }

            // In SELECTION mode this prompts the user to pick elements, which happens after the
            // dialog has closed.
            List<ElementId> IDs = GetFilteredIDs(GetElementsToStartWith());

            SelectionManager.SetSelection(IDs);

        }

        private void HideBtn_Click(object sender, RoutedEventArgs e)

        {

            Window.Close();

            if (VMREVIT.Document.ActiveView is not ViewPlan and not ViewSection and not View3D)

            {

                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW");

                return;

            }

            List<ElementId> IDs = GetFilteredIDs(GetElementsToStartWith());

            using VMTransaction Transaction = new("HIDE ELEMENTS");

            // Hiding is done temporarily and then made permanent, inside the transaction, because
            // the permanent state changes the view in the document.
            VMREVIT.Document.ActiveView.HideElementsTemporary(IDs);

            VMREVIT.Document.ActiveView.ConvertTemporaryHideIsolateToPermanent();

            Transaction.Commit();

        }

        private void IsolateBtn_Click(object sender, RoutedEventArgs e)

        {

            Window.Close();

            if (VMREVIT.Document.ActiveView is not ViewPlan and not ViewSection and not View3D)

            {

                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VIEW");

                return;

            }

            List<ElementId> IDs = GetFilteredIDs(GetElementsToStartWith());

            using VMTransaction Transaction = new("ISOLATE ELEMENTS");

            // This follows the same two steps as hiding: only these ids stay visible, and the
            // isolation is then made permanent.
            VMREVIT.Document.ActiveView.IsolateElementsTemporary(IDs);

            VMREVIT.Document.ActiveView.ConvertTemporaryHideIsolateToPermanent();

            Transaction.Commit();

        }

        private void ShowBtn_Click(object sender, RoutedEventArgs e)

        {

            Window.Close();

            using VMTransaction Transaction = new("UNHIDE ELEMENTS");

            // Showing ignores the chosen filters and the view type; UnhideAll runs inside this
            // transaction.
            ViewMethods.UnhideAll();

            Transaction.Commit();

        }

        private List<ElementId> GetElementsToStartWith()

        {

            // SELECTION asks the user to pick elements, while VIEW collects every non-type element
            // visible in the active view. Both drop elements that are no longer valid, so only
            // live ids reach the filters.
            List<ElementId> OriginalIDs = new();

            if (FilterType == "SELECTION")

            {

                UIApplication UIDoc = new(VMREVIT.Document.Application);

                List<Element> SelectedElements = SelectionManager.GetElements("SELECT ELEMENTS");

                OriginalIDs = SelectedElements.Where(x => x.IsValidObject).Select(x => x.Id).ToList();

            }

            else

            {

                List<Element> Elements = new FilteredElementCollector(VMREVIT.Document, VMREVIT.Document.ActiveView.Id)

                    .WhereElementIsNotElementType().ToList();

                OriginalIDs = Elements.Where(x => x.IsValidObject).Select(x => x.Id).ToList();

            }

            return OriginalIDs;

        }

        private void EditFiltersBtn_Click(object sender, RoutedEventArgs e)

        {

            Window.ClosedWithX = true;

            Window.Close();

            // PostCommand queues Revit's Filters dialog, which Revit runs after the current API
            // call returns rather than at once.
            RevitCommandId RevitCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.Filters);

            UIApplication UIDoc = new(VMREVIT.Document.Application);

            UIDoc.PostCommand(RevitCommandId);

        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)

        {

            SearchFilters();

        }

        /// <summary>
        /// Shows every item when the box is blank; otherwise it collapses items whose upper-cased
        /// filter name does not contain the text. Contains is case-sensitive, so 'SUP' matches
        /// 'DUCT SUPPLY' but 'sup' does not. Collapsed items keep their selection state.
        /// </summary>
        private void SearchFilters()

        {

            if (string.IsNullOrWhiteSpace(SearchBox.Text))

            {

                foreach (object x in FilterListBox.Items)

                {

                    ListBoxItem lbi = FilterListBox.ItemContainerGenerator.ContainerFromItem(x) as ListBoxItem;

                    lbi.Visibility = Visibility.Visible;

                }

                FilterListBox.UpdateLayout();

            }

            else

            {

                foreach (object x in FilterListBox.ItemsSource)

                {

                    ListBoxItem lbi = FilterListBox.ItemContainerGenerator.ContainerFromItem(x) as ListBoxItem;

                    if (x.ToString().Contains(SearchBox.Text))

                    {

                        lbi.Visibility = Visibility.Visible;

                    }

                    else

                    {

                        lbi.Visibility = Visibility.Collapsed;

                    }

                }

            }

        }

        /// <summary>
        /// Cycles AND to OR to NOT and back to AND, then refreshes the button's text and tooltip.
        /// </summary>
        private void OperatorBtn_Click(object sender, RoutedEventArgs e)

        {

            if (Operator == "AND")

            {

                Operator = "OR";

            }

            else if (Operator == "OR")

            {

                Operator = "NOT";

            }

            else if (Operator == "NOT")

            {

                Operator = "AND";

            }

            OperatorBtn.Content = Operator;

            SetOperatorToolTip();

        }

        /// <summary>
        /// Each branch returns after setting its text; any other Operator value leaves the tooltip
        /// as it was.
        /// </summary>
        private void SetOperatorToolTip()

        {

            if (Operator == "AND")

            {

                OperatorBtn.ToolTip = "ALL SELECTED FILTERS MUST BE TRUE";

                return;

            }

            if (Operator == "OR")

            {

                OperatorBtn.ToolTip = "ANY SELECTED FILTER MUST BE TRUE";

                return;

            }

            if (Operator == "NOT")

            {

                OperatorBtn.ToolTip = "ANY SELECTED FILTER MUST NOT BE TRUE";

                return;

            }

        }

        /// <summary>
        /// Toggles between VIEW and SELECTION; the new value takes effect only when an action
        /// button later calls GetElementsToStartWith.
        /// </summary>
        private void FilterTypeBtn_Click(object sender, RoutedEventArgs e)

        {

            if (FilterType == "VIEW")

            {

                FilterType = "SELECTION";

            }

            else if (FilterType == "SELECTION")

            {

                FilterType = "VIEW";

            }

            FilterTypeBtn.Content = FilterType;

            SetFilterTypeToolTip();

        }

        private void SetFilterTypeToolTip()

        {

            if (FilterType == "VIEW")

            {

                FilterTypeBtn.ToolTip = "FILTERS WILL BE APPLIED TO THE CURRENT VIEW";

                return;

            }

            if (FilterType == "SELECTION")

            {

                FilterTypeBtn.ToolTip = "FILTERS WILL BE APPLIED TO THE CURRENT SELECTION";

                return;

            }

        }

        /// <summary>
        /// Enter or Escape is marked handled so it goes no further, and focus moves to the filter
        /// list, which lets a keyboard user go from searching to picking filters.
        /// </summary>
        private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)

        {

            if (e.Key == Key.Enter || e.Key == Key.Escape)

            {

                e.Handled = true;

                FilterListBox.Focus();

            }

        }

    }

}

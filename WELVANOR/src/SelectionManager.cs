using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace WELVANOR
   {

    /// <summary>
    /// Provides methods for managing element selection in Autodesk Revit, allowing users to programmatically clear, set, and query element selections within the active document.
    /// </summary>
    /// <remarks>SelectionManager is a static class intended for use within Revit macros or add-ins to facilitate common selection operations. All selection methods assume that a Revit document is open and act on the application's current selection state. This class is not thread-safe and should be used on the main Revit thread.</remarks>
    public static class SelectionManager 
        {

        /// <summary>
        /// Clears the current selection of all elements in the active Revit document's UI.
        /// </summary>
        /// <remarks>This method sets the selection to an empty collection, effectively deselecting all elements.</remarks>
        public static void ClearSelection() 
            {
            // A new UIApplication wrapper is built on each call from the document's Application.
            // Every method acts on whatever UIDocument is active at that moment, which may differ
            // from VMREVIT.Document if another document has focus.
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            // Passing an empty list clears the selection. The UI only shows the change after the
            // view is refreshed below.
            UIApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());

            // The refresh makes the selection highlight appear at once, without waiting for the
            // next redraw.
            UIApp.ActiveUIDocument.RefreshActiveView();
            }


        /// <summary>
        /// Sets the current selection in the active Revit UI document to the specified elements by their IDs.
        /// </summary>
        /// <remarks>Use this method to programmatically select elements in the Revit user interface. All requested elements must exist in the active document.</remarks>
        /// <param name="ElementIDs">A list of <see cref="ElementId"/> objects representing the elements to select. Each ID must correspond to an element in the active Revit document.</param>
        public static void SetSelection(List<ElementId> ElementIDs) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            // SetElementIds replaces the whole current selection. It does not add to it. Each id
            // must belong to the active document.
            UIApp.ActiveUIDocument.Selection.SetElementIds(ElementIDs);

            UIApp.ActiveUIDocument.RefreshActiveView();
            }


        /// <summary>
        /// Sets the selection in the active Revit document to the specified element.
        /// </summary>
        /// <remarks>After calling this method, the selected element will be highlighted in the UI.</remarks>
        /// <param name="ElementID">The ID of the element to select in the active Revit document. Must be a valid ElementId representing an element
        /// in the current document.</param>
        public static void SetSelection(ElementId ElementID) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            // A one-item list replaces the current selection with just this element.
            UIApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { ElementID });

            UIApp.ActiveUIDocument.RefreshActiveView();
            }


        /// <summary>
        /// Determines whether there is an active selection of elements in the current Revit UI document.
        /// </summary>
        /// <returns>true if one or more elements are selected; otherwise, false.</returns>
        public static bool HasSelection() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // Any selected id counts, including ids of elements that the other getters would
            // filter out.
            if (SelectedElements.Count > 0) 
                return true;

            return false;
            }


        /// <summary>
        /// Retrieves a list of valid Revit elements either from the current selection or by prompting the user to select elements in the active document.
        /// </summary>
        /// <param name="Prompt">Message to display to the user when prompting for element selection. Cannot be null.</param>
        /// <returns>A list of selected Revit Element objects. The list may be empty if no valid elements are selected or picked.</returns>
        public static List<Element> GetElements(string Prompt = "SELECT ELEMENTS") 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            List<Element> Elements = new List<Element>();

            // An existing selection is reused before any prompt. Prompting happens only when
            // nothing is selected or nothing selected passes the checks below.
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                foreach (ElementId ElementID in SelectedElements) 
                    {
                    Element Element = VMREVIT.Document.GetElement(ElementID);

                    // The same rule as ElementFilter is applied here: null, invalid and
                    // AssemblyInstance elements are dropped. Preselected and picked elements
                    // therefore pass the same test.
                    if (Element != null && Element.IsValidObject && Element is not AssemblyInstance)
                        Elements.Add(Element);
                    }

                // If the preselection holds only assemblies, the list is empty here and the user
                // is prompted instead.
                if (Elements.Count > 0) 
                    return Elements;
                }

            // Inside SelectionManager, this name refers to the private nested ElementFilter
            // selection filter. It hides Autodesk.Revit.DB.ElementFilter.
            ElementFilter ElementFilter = new ElementFilter();

            List<Reference> References = new List<Reference>();

            try 
                {
                // PickObjects throws when the user presses Esc. The catch returns whatever was
                // collected, which is always an empty list on this path.
                References = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, Prompt).ToList();
                }
            catch (Exception) 
                {
                return Elements;
                }


            foreach (Reference Reference in References) 
                {
                Element Element = VMREVIT.Document.GetElement(Reference.ElementId);

                // The check is repeated after the filter because a picked element may have become
                // invalid.
                if (Element != null && Element.IsValidObject && Element is not AssemblyInstance)
                    Elements.Add(Element);
                }

            // The UI selection is replaced with exactly the elements returned. A later call reuses
            // them as a preselection without prompting again.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Elements.Select(x => x.Id).ToList());

            return Elements;
            }


        /// <summary>
        /// Prompts the user to select a single element in the Revit document and returns it.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when requesting element selection.</param>
        /// <returns>The selected <see cref="Element"/> if a valid selection is made; otherwise, null if the selection is canceled or invalid.</returns>
        public static Element? GetElement(string Prompt) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // Preselection is used only when exactly one element is selected. With two or more
            // selected, the user is prompted for a single element.
            if (SelectedElements.Count == 1) 
                {
                Element Element = VMREVIT.Document.GetElement(SelectedElements.First());

                // The preselected element is returned without the assembly check that
                // ElementFilter applies to picks. A selected assembly is returned as is.
                if (Element != null)
                    return Element;
                }

            ElementFilter ElementFilter = new ElementFilter();

            Reference? Reference = null;

            try 
                {
                // PickObject throws on cancel, and the catch maps that to null. Unlike the list
                // getters, a single pick does not change the UI selection.
                Reference = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }


            Element? NewElement = VMREVIT.Document.GetElement(Reference.ElementId);

            return NewElement;
            }


        /// <summary>
        /// Retrieves all schedules currently selected in the active Revit document.
        /// </summary>
        /// <remarks>This method returns only schedules that are selected at the time of the call. If no schedules are selected, the returned list will be empty. Use this method to programmatically access schedules that the user has selected in the Revit UI.</remarks>
        /// <returns>A list containing the schedules that are selected in the active Revit document. The list will be empty if no schedules are selected.</returns>
        public static List<ViewSchedule> GetSchedules() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            List<ViewSchedule> MySchedules = new List<ViewSchedule>();

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // This method only reads the current selection and never prompts. With nothing
            // selected, the result is an empty list.
            foreach (ElementId ElementId in SelectedElements) 
                {
                Element Element = VMREVIT.Document.GetElement(ElementId);

                // Only ViewSchedule elements are kept. Other selected items, such as schedule
                // instances placed on sheets, are skipped.
                if (Element != null && Element is ViewSchedule)
                    MySchedules.Add(Element as ViewSchedule);
                }

            return MySchedules;
            }


        /// <summary>
        /// Retrieves a list of packages from the specified package type either by extracting them from the current element selection or by prompting the user to select packaged elements in the Revit UI.
        /// </summary>
        /// <param name="PackageType">The type of package to retrieve. Specifies the category of package to filter and select elements from.</param>
        /// <returns>A list of Package objects extracted from the selected elements or the elements selected by the user. The list will be empty if no valid selection is made or no packages are found.</returns>
        public static List<Package> GetPackagedElements(PackageType PackageType) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            List<Element> Elements = new List<Element>();

            List<Package> Packages = new List<Package>();

            // Any non-empty selection is used in full, whatever its categories. There is no
            // fallback to a prompt when the selected items hold no packages.
            if (SelectedElements.Count > 0) 
                {
                foreach (ElementId ElementID in SelectedElements) 
                    {
                    Element Element = VMREVIT.Document.GetElement(ElementID);

                    if (Element != null && Element.IsValidObject)
                        Elements.Add(Element);
                    }
                }
            else 
                {
                // Without a preselection, only elements in the schedulable categories from
                // VMParameters.GetSchedulableCategories(true) can be picked.
                PackageCategoriesFilter ElementFilter = new PackageCategoriesFilter();

                List<Reference> References = new List<Reference>();

                try 
                    {
                    // The prompt text comes from the enum value's name, for example "SELECT " +
                    // PackageType + " ELEMENTS".
                    References = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT " + PackageType + " ELEMENTS").ToList();
                    }
                catch (Exception) 
                    {
                    // Cancelling returns the empty list before the selection is touched. No
                    // message is shown.
                    return Packages;
                    }

                foreach (Reference Reference in References) 
                    {
                    Element Element = VMREVIT.Document.GetElement(Reference.ElementId);

                    if (Element != null && Element.IsValidObject)
                        Elements.Add(Element);
                    }
                }

            // Packages are built from the collected elements for the requested type. Elements not
            // in a package of that type drop out.
            Packages = Package.GetPackagesFromElements(PackageType, Elements);

            List<Element> PackageElements = new List<Element>();

            foreach (Package Package in Packages) 
                {
                // Each Concat makes a new list. The combined list keeps the package order and then
                // each package's own element order.
                PackageElements = PackageElements.Concat(Package.Elements).ToList();
                }

            // The message is shown but the method goes on. The selection is then replaced with the
            // empty package element list, which clears it.
            if (PackageElements.Count < 1)
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);

            List<ElementId> ReplacementElementIDs = PackageElements.Select(x => x.Id).ToList();

            // SetSelection also refreshes the active view. The user sees every element of the
            // found packages selected, which can include elements that were not in the original
            // selection.
            SetSelection(ReplacementElementIDs);

            return Packages;
            }


        /// <summary>
        /// Retrieves a list of elements from the active Revit document that belong to the specified system category.
        /// </summary>
        /// <param name="CategoryId">The unique identifier of the Revit category to filter elements by. Only elements whose category matches this identifier are included.</param>
        /// <returns>A list of Element objects that match the specified category. The list is empty if no matching elements are found.</returns>
        public static List<Element> GetCategory(ElementId CategoryId) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            List<Element> Elements = new List<Element>();

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                foreach (ElementId ElementID in SelectedElements) 
                    {
                    Element Element = VMREVIT.Document.GetElement(ElementID);

                    // Only preselected elements in exactly this category are kept. If none match,
                    // the user is prompted.
                    if (Element != null && Element.IsValidObject && Element.Category.Id == CategoryId)
                        Elements.Add(Element);
                    }

                if (Elements.Count > 0) 
                    return Elements;
                }

            // The filter is built through its factory so the category id is set before Revit calls
            // AllowElement.
            CategoryFilter ElementFilter = CategoryFilter.GetCategoryFilter(CategoryId);

            List<Reference> References = new List<Reference>();

            try 
                {
                References = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT ELEMENTS").ToList();
                }
            catch (Exception) 
                {
                return Elements;
                }


            foreach (Reference Reference in References) 
                {
                Element Element = VMREVIT.Document.GetElement(Reference.ElementId);

                // Elements reaching here have passed CategoryFilter, which already checked for a
                // non-null category.
                if (Element.IsValidObject)
                    Elements.Add(Element);
                }

            // The picked elements become the new UI selection.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Elements.Select(x => x.Id).ToList());

            return Elements;
            }


        /// <summary>
        /// Retrieves a collection of elements from the current Revit selection that belong to package-relevant schedulable categories, prompting the user to select if no valid elements are already selected.
        /// </summary>
        /// <returns>A list of Element objects that are either already selected and belong to package-relevant categories, or are selected by the user in response to a prompt. The list will be empty if the user cancels the selection or no valid elements are available.</returns>
        public static List<Element> GetPackageCategories() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            List<Element> Elements = new List<Element>();

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // The category set is built only when something is selected. Elements match when
                // their Category is in the schedulable set used by PackageCategoriesFilter, so the
                // preselection and the picks follow the same rule.
                CategorySet Cats = VMParameters.GetSchedulableCategories(true);

                foreach (ElementId ElementID in SelectedElements) 
                    {
                    Element Element = VMREVIT.Document.GetElement(ElementID);

                    if (Element != null && Element.IsValidObject && Cats.Contains(Element.Category))
                        Elements.Add(Element);
                    }

                // If none of the preselected elements are in those categories, the user is
                // prompted.
                if (Elements.Count > 0) 
                    return Elements;
                }

            PackageCategoriesFilter ElementFilter = new PackageCategoriesFilter();

            List<Reference> References = new List<Reference>();

            try 
                {
                References = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT ELEMENTS").ToList();
                }
            catch (Exception) 
                {
                return Elements;
                }


            foreach (Reference Reference in References) 
                {
                Element? Element = VMREVIT.Document.GetElement(Reference.ElementId);

                // Every picked element passed PackageCategoriesFilter, so GetElement returns an
                // element for each reference here.
                if (Element!.IsValidObject)
                    Elements.Add(Element);
                }

            // The UI selection is replaced with the picked elements.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Elements.Select(x => x.Id).ToList());

            return Elements;
            }


        /// <summary>
        /// Retrieves a list of Fabrication Parts from the current Revit document selection or prompts the user to select them if no valid selection exists.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when prompting for Fabrication Part selection.</param>
        /// <returns>A list of Fabrication Part objects selected from the document. The list will be empty if no valid Fabrication Parts are selected.</returns>
        public static List<FabricationPart> GetParts(string Prompt = "SELECT FABRICATION PARTS") 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // FilteredElementCollector throws when given an empty id collection. The Count check
            // guards the collector constructor as well as choosing the prompt path.
            if (SelectedElements.Count > 0) 
                {
                // A collector built from ids only searches those ids. OfClass keeps the
                // FabricationPart elements among them.
                List<FabricationPart> FabricationParts = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().ToList();

                // A preselection with no fabrication parts falls through to the prompt.
                if (FabricationParts.Count > 0) 
                    return FabricationParts;
                }

            FabricationPartFilter ElementFilter = new FabricationPartFilter();
            List<FabricationPart> Parts = new List<FabricationPart>();
            List<Reference> Selector = new List<Reference>();

            try 
                {
                // The filter already limits picks to fabrication parts. Cancelling returns the
                // empty Parts list.
                Selector = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, Prompt).ToList();
                }
            catch (Exception) 
                {
                return Parts;
                }


            foreach (Reference Picked in Selector) 
                {
                Element? PickedElement = VMREVIT.Document.GetElement(Picked.ElementId);

                if (PickedElement is FabricationPart)
                    Parts.Add(PickedElement as FabricationPart);
                }

            // The picked parts become the new UI selection.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Parts.Select(x => x.Id).ToList());

            return Parts;
            }


        /// <summary>
        /// Retrieves a list of fabrication parts from the user's Revit selection, prompting for selection if nothing is initially selected.
        /// </summary>
        /// <remarks>Hangers are excluded only when parts are picked interactively; preselected fabrication parts are returned as they are. The method updates the Revit selection to reflect the picked parts.</remarks>
        /// <param name="Prompt">The message displayed to the user when prompting for fabrication part selection. Cannot be null or empty. Defaults to
        /// "SELECT FABRICATION PARTS" if not specified.</param>
        /// <returns>A list of FabricationPart objects selected by the user or found in the current selection. The list will be empty if the user cancels the selection or no valid parts are found.</returns>
        public static List<FabricationPart> GetPartsNoHangers(string Prompt = "SELECT FABRICATION PARTS") 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // The preselection path does not exclude hangers. A selection made up only of
                // hangers is returned as is.
                List<FabricationPart> FabricationParts = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().ToList();

                if (FabricationParts.Count > 0) 
                    return FabricationParts;
                }

            // Only the interactive pick applies the no-hanger rule.
            FabricationPartNoHangerFilter ElementFilter = new FabricationPartNoHangerFilter();
            List<FabricationPart> Parts = new List<FabricationPart>();
            List<Reference> Selector = new List<Reference>();

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, Prompt).ToList();
                }
            catch (Exception) 
                {
                return Parts;
                }


            foreach (Reference Picked in Selector) 
                {
                Element? PickedElement = VMREVIT.Document.GetElement(Picked.ElementId);

                if (PickedElement is FabricationPart)
                    Parts.Add(PickedElement as FabricationPart);
                }

            UIApp.ActiveUIDocument.Selection.SetElementIds(Parts.Select(x => x.Id).ToList());

            return Parts;
            }


        /// <summary>
        /// Retrieves a single FabricationPart element, either from the current selection or by prompting the user to pick one that is not a hanger.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when prompting for a FabricationPart selection.</param>
        /// <returns>A FabricationPart object, or null if no valid part is selected or the user cancels the selection.</returns>
        public static FabricationPart? GetPartNoHanger(string Prompt = "SELECT FABRICATION PART") 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // Exactly one selected element is needed for reuse. That element may be a hanger,
            // because this check does not exclude hangers.
            if (SelectedElements.Count == 1) 
                {
                Element Element = VMREVIT.Document.GetElement(SelectedElements.First());

                if (Element != null && Element is FabricationPart)
                    return Element as FabricationPart;
                }

            FabricationPartNoHangerFilter ElementFilter = new FabricationPartNoHangerFilter();

            Reference? Selector = null;

            try 
                {
                // Cancelling returns null. The pick does not change the UI selection.
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            FabricationPart? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId) as FabricationPart;

            return PickedElement;
            }


        /// <summary>
        /// Retrieves a list of selected straight fabrication parts from the current Revit document.
        /// </summary>
        /// <remarks>If no straights are preselected, the method will prompt the user to select them interactively in the Revit UI. Only fabrication parts that qualify as straights are included in the result. The selection in the Revit UI is updated to reflect the picked parts.</remarks>
        /// <returns>A list of FabricationPart objects that are straights. The list will be empty if no valid straight parts are selected.</returns>
        public static List<FabricationPart> GetStraights() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // Preselected parts are kept only when IsAStraight() is true. A preselection with
                // no straights falls through to the prompt.
                List<FabricationPart> FabricationParts = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().Where(x => x.IsAStraight()).ToList();

                if (FabricationParts.Count > 0) 
                    return FabricationParts;
                }

            FabricationStraightFilter ElementFilter = new FabricationStraightFilter();
            List<FabricationPart> Parts = new List<FabricationPart>();
            List<Reference> Selector = new List<Reference>();

            try 
                {
                // FabricationStraightFilter applies the same IsAStraight() test as the
                // preselection path.
                Selector = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT STRAIGHTS").ToList();
                }
            catch (Exception) 
                {
                return Parts;
                }


            foreach (Reference Picked in Selector) 
                {
                Element? PickedElement = VMREVIT.Document.GetElement(Picked.ElementId);

                if (PickedElement is FabricationPart)
                    Parts.Add(PickedElement as FabricationPart);
                }

            // The picked straights become the new UI selection.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Parts.Select(x => x.Id).ToList());

            return Parts;
            }


        /// <summary>
        /// Retrieves a list of Fabrication Part straights that are currently selected in the Revit UI document.
        /// </summary>
        /// <remarks>This method inspects the current selection and returns only those Fabrication Part elements that are classified as straights. It does not prompt the user to select elements, and will return an empty list if no valid straights are currently selected. The selection state is not modified by this method.</remarks>
        /// <returns>A list containing Fabrication Part objects that are straights and are currently selected in the Revit UI document. The list will be empty if no matching elements are selected.</returns>
        public static List<FabricationPart> GetPreSelectedStraights() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            List<FabricationPart> FabricationParts = new List<FabricationPart>();
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // The collector is only built when ids exist, because an empty id collection would
            // make it throw. The method never prompts and never changes the selection.
            if (SelectedElements.Count > 0) 
                {
                FabricationParts = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().Where(x => x.IsAStraight()).ToList();
                }

            return FabricationParts;
            }


        /// <summary>
        /// Retrieves a list of sleeve family instances either from the current selection or by prompting the user to select them in the Revit UI.
        /// </summary>
        /// <remarks>If no elements are selected at the time of the call, the method will prompt the user to select sleeves in the Revit UI, limited to supported sleeve types. The selection is updated to reflect the picked sleeves.</remarks>
        /// <returns>A list of FamilyInstance objects representing the selected sleeve elements. The list will be empty if no valid sleeves are selected or found.</returns>
        public static List<FamilyInstance> GetSleeves() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // With any preselection, the method returns here even if no sleeves match. An
                // empty result does not lead to a prompt.
                List<FamilyInstance> Families = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
                // These exact, case-sensitive names must stay the same as the list in
                // SleeveFilter. Otherwise preselected sleeves and picked sleeves would be judged
                // by different rules.
                List<FamilyInstance> Sleeves = Families.Where(x => x.Name == "VM PIPE OPENING HORIZONTAL" || x.Name == "VM PIPE OPENING VERTICAL" || x.Name == "VM RECTANGULAR DUCT OPENING HORIZONTAL" || x.Name == "VM RECTANGULAR DUCT OPENING VERTICAL" || x.Name == "VM ROUND DUCT OPENING HORIZONTAL" || x.Name == "VM ROUND DUCT OPENING VERTICAL" || x.Name == "VM PIPE SLEEVE HORIZONTAL" || x.Name == "VM PIPE SLEEVE VERTICAL" || x.Name == "VM RECTANGULAR DUCT SLEEVE HORIZONTAL" || x.Name == "VM RECTANGULAR DUCT SLEEVE VERTICAL" || x.Name == "VM ROUND DUCT SLEEVE HORIZONTAL" || x.Name == "VM ROUND DUCT SLEEVE VERTICAL" ).ToList();

                return Sleeves;
                }

            SleeveFilter ElementFilter = new SleeveFilter();
            List<FamilyInstance> Parts = new List<FamilyInstance>();
            List<Reference> Selector = new List<Reference>();

            try 
                {
                // Picks are limited by SleeveFilter's name list. Cancelling returns the empty
                // list.
                Selector = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT OPENINGS").ToList();
                }
            catch (Exception) 
                {
                return Parts;
                }


            foreach (Reference Picked in Selector) 
                {
                Element? PickedElement = VMREVIT.Document.GetElement(Picked.ElementId);

                if (PickedElement is FamilyInstance)
                    Parts.Add(PickedElement as FamilyInstance);
                }

            // The picked sleeves become the new UI selection.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Parts.Select(x => x.Id).ToList());

            return Parts;
            }


        /// <summary>
        /// Retrieves a list of Fabrication Part hangers either from the current selection or by prompting the user to select them in the Revit UI.
        /// </summary>
        /// <remarks>If no hangers are selected when the method is called, the method will prompt the user to select them in the Revit UI, restricting the selection to Fabrication Part hangers. The selection state is updated to reflect the picked hangers.</remarks>
        /// <returns>A list of FabricationPart objects representing the selected hangers. The list will be empty if no valid hangers are selected or found.</returns>
        public static List<FabricationPart> GetHangers() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // Preselected parts are kept only when IsAHanger() is true. A selection with no
                // hangers falls through to the prompt.
                List<FabricationPart> FabricationParts = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().Where(x => x.IsAHanger()).ToList();

                if (FabricationParts.Count > 0) 
                    return FabricationParts;
                }

            FabricationHangerFilter ElementFilter = new FabricationHangerFilter();
            List<FabricationPart> Parts = new List<FabricationPart>();
            List<Reference> Selector = new List<Reference>();

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT FABRICATION HANGERS").ToList();
                }
            catch (Exception) 
                {
                return Parts;
                }


            foreach (Reference Picked in Selector) 
                {
                Element? PickedElement = VMREVIT.Document.GetElement(Picked.ElementId);

                if (PickedElement is FabricationPart)
                    Parts.Add(PickedElement as FabricationPart);
                }

            // The picked hangers become the new UI selection.
            UIApp.ActiveUIDocument.Selection.SetElementIds(Parts.Select(x => x.Id).ToList());

            return Parts;
            }


        /// <summary>
        /// Retrieves a single straight fabrication part from the current Revit selection, prompting the user to make a selection if no valid part is already selected.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when prompting for a fabrication part selection.</param>
        /// <returns>A <see cref="FabricationPart"/> representing a straight part if the user selects one; otherwise, <see langword="null"/> if the selection is canceled or invalid.</returns>
        public static FabricationPart? GetStraight(string Prompt = "SELECT FABRICATION STRAIGHT") 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // Reuse needs exactly one selected element, and it must be a straight. Otherwise the
            // user is prompted.
            if (SelectedElements.Count == 1) 
                {
                FabricationPart FabricationPart = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().Where(x => x.IsAStraight()).FirstOrDefault();

                if (FabricationPart != null) 
                    return FabricationPart;
                }

            FabricationStraightFilter ElementFilter = new FabricationStraightFilter();
            Reference? Selector = null;

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            FabricationPart? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId) as FabricationPart;

            return PickedElement;
            }


        /// <summary>
        /// Retrieves the selected fabrication part and the global XYZ point where the user picked the selection.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when prompting for a fabrication part selection.</param>
        /// <returns>A tuple containing the selected fabrication part and the global XYZ point of the selection, or null values if the selection is canceled.</returns>
        public static (FabricationPart?, XYZ?) GetStraightAndSelectionPoint(string Prompt = "SELECT FABRICATION STRAIGHT") 
            {
            // The current selection is always ignored, because a picked point is needed and a
            // preselection has none.
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            FabricationStraightFilter ElementFilter = new FabricationStraightFilter();

            Reference? Selector = null;

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return (null, null);
                }

            Element? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId);

            if (PickedElement != null) 
                {
                // GlobalPoint is where the cursor hit the element. When it is null, the part alone
                // is not returned and both values come back null.
                XYZ? GlobalPoint = Selector.GlobalPoint;

                if (GlobalPoint != null) 
                    return (VMREVIT.Document.GetElement(Selector.ElementId) as FabricationPart, GlobalPoint);
                }


            return (null, null);
            }


        /// <summary>
        /// Prompts the user to select a fabrication part in the active Revit document and returns it.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when requesting part selection.</param>
        /// <returns>The selected fabrication part if a valid selection is made; otherwise, <see langword="null"/> if the selection is canceled or invalid.</returns>
        public static FabricationPart? GetPart(string Prompt) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // Exactly one preselected FabricationPart is reused, hangers included. Any other
            // selection leads to the prompt.
            if (SelectedElements.Count == 1) 
                {
                Element Element = VMREVIT.Document.GetElement(SelectedElements.First());

                if (Element != null && Element is FabricationPart)
                    return Element as FabricationPart;
                }

            FabricationPartFilter ElementFilter = new FabricationPartFilter();

            Reference? Selector = null;

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            FabricationPart? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId) as FabricationPart;

            return PickedElement;
            }


        /// <summary>
        /// Prompts the user to select an MEP element in the active document, optionally using the current selection.
        /// </summary>
        /// <remarks>If <paramref name="AllowPreSelection"/> is enabled and a single MEP element is already selected, the method returns that element without prompting the user. Otherwise, the user is prompted to select an element in the Revit UI.</remarks>
        /// <param name="Prompt">The message displayed to the user when prompting for element selection.</param>
        /// <param name="AllowPreSelection">true to allow using an existing selected MEP element as the result; otherwise, false to always prompt the user for selection.</param>
        /// <returns>The selected MepElement if a valid MEP element is selected; otherwise, null if no valid element is chosen.</returns>
        public static MepElement? GetMepElement(string Prompt, bool AllowPreSelection = true) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            // When AllowPreSelection is false, the current selection is ignored and the user is
            // always prompted.
            if (AllowPreSelection) 
                {
                ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

                if (SelectedElements.Count == 1) 
                    {
                    Element Element = VMREVIT.Document.GetElement(SelectedElements.First());

                    if (Element != null) 
                        {
                        // GetMepElement may return null for elements it does not handle. The user
                        // is then prompted rather than getting null back.
                        MepElement MpElement = MepElement.GetMepElement(Element);

                        if (MpElement != null)
                            return MpElement;
                        }
                    }
                }

            MepElementFilter ElementFilter = new MepElementFilter();

            Reference Selector = null;

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            Element? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId);

            // GetMepElement's result is passed on directly. It can still be null even though
            // MepElementFilter accepted the element.
            if (PickedElement != null)
                return MepElement.GetMepElement(PickedElement);

            return null;
            }


        /// <summary>
        /// Prompts the user to pick the specified MEP element again.
        /// </summary>
        /// <param name="Prompt">A message displayed to the user when requesting element selection.</param>
        /// <param name="Element">The MEP element that may be picked. No other element can be picked.</param>
        /// <returns>The selected MEP element as an <see cref="MepElement"/>, or <see langword="null"/> if the user cancels the selection or no valid element is selected.</returns>
        public static MepElement? GetMepElementToggle(string Prompt, MepElement Element) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            // The filter only accepts Element itself. The pick works as a confirm-or-cancel on one
            // known element.
            MepElementToggleFilter ElementFilter = new MepElementToggleFilter(Element);

            Reference Selector = null;

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            // This returns a new MepElement wrapper for the picked element, not the instance
            // passed in.
            Element? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId);

            if (PickedElement != null)
                return MepElement.GetMepElement(PickedElement);

            return null;
            }


        /// <summary>
        /// Prompts the user to select an MEP element and returns the selected element along with the point where the selection was made.
        /// </summary>
        /// <remarks>This method displays a prompt to the user, allowing them to select an MEP element in the Revit UI. The method returns null values for both the element and point if the user cancels the operation or if the selected element is not an MEP element.</remarks>
        /// <param name="Prompt">The message displayed to the user when requesting element selection.</param>
        /// <returns>A tuple containing the selected MEP element and the XYZ point where the selection occurred. Both values are null if the user cancels the operation or no valid element is selected.</returns>
        public static (MepElement?, XYZ?) GetMepElementAndSelectionPoint(string Prompt) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            MepElementFilter ElementFilter = new MepElementFilter();

            Reference? Selector = null;

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return (null, null);
                }

            // As with the straight version, a null GlobalPoint gives (null, null) even when an
            // element was picked.
            Element? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId);

            if (PickedElement != null) 
                {
                XYZ? GlobalPoint = Selector.GlobalPoint;

                if (GlobalPoint != null) 
                    return (MepElement.GetMepElement(PickedElement), GlobalPoint);
                }


            return (null, null);
            }


        /// <summary>
        /// Retrieves a list of MEP elements from the current selection or by prompting the user to select them in the Revit UI.
        /// </summary>
        /// <remarks>If no valid MEP elements are currently selected, the method prompts the user to select them. The method updates the Revit UI selection to include only the valid MEP elements picked. If the user cancels the selection, an empty list is returned.</remarks>
        /// <param name="Prompt">The message displayed to the user when prompting for MEP element selection.</param>
        /// <returns>A list of MepElement objects extracted from the current selection or user selection. The list is empty if no valid elements are selected.</returns>
        public static List<MepElement> GetMepElements(string Prompt = "SELECT MEP ELEMENTS") 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // These three classes match the classes MepElementFilter accepts. Preselected and
                // picked elements are therefore screened the same way.
                List<Type> ClassFilterTypes = new List<Type>();
                ClassFilterTypes.Add(typeof(FabricationPart));
                ClassFilterTypes.Add(typeof(FamilyInstance));
                ClassFilterTypes.Add(typeof(MEPCurve));

                ElementMulticlassFilter MultiClassFilter = new ElementMulticlassFilter(ClassFilterTypes);

                List<Element> Elements = new FilteredElementCollector(VMREVIT.Document, SelectedElements).WherePasses(MultiClassFilter).ToList();

                // Elements that GetMepElement cannot wrap are dropped. If none are left, the user
                // is prompted.
                List<MepElement> MepElements = Elements.Select(x => MepElement.GetMepElement(x)).Where(x => x != null).ToList();

                if (MepElements.Count > 0)
                    return MepElements;
                }

            MepElementFilter ElementFilter = new MepElementFilter();
            List<MepElement> MepElements2 = new List<MepElement>();
            List<Reference> Selector = new List<Reference>();

            try 
                {
                Selector = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, Prompt).ToList();
                }
            catch (Exception) 
                {
                return MepElements2;
                }


            foreach (Reference Picked in Selector) 
                {
                Element? PickedElement = VMREVIT.Document.GetElement(Picked.ElementId);

                if (PickedElement != null) 
                    {
                    MepElement MepElement = MepElement.GetMepElement(PickedElement);

                    if (MepElement != null)
                        MepElements2.Add(MepElement);
                    }
                }

            // The UI selection is only replaced when something valid was picked. An empty pick
            // leaves the current selection as it was.
            if (MepElements2.Count > 0) 
                UIApp.ActiveUIDocument.Selection.SetElementIds(MepElements2.Select(x => x.Element.Id).ToList());

            return MepElements2;
            }


        /// <summary>
        /// Retrieves MEP elements from the current selection or prompts the user to pick an element if nothing valid is selected.
        /// </summary>
        /// <remarks>If no MEP elements are initially selected, the method prompts the user to pick an element in the Revit UI and also returns the point where it was picked. The current selection is not changed.</remarks>
        /// <param name="Prompt">The message displayed to the user when prompting for an element selection.</param>
        /// <returns>A tuple containing a list of selected MEP elements and the XYZ point where the user picked (null for a preselection), or null values if the selection is canceled.</returns>
        public static (List<MepElement>?, XYZ?) GetPreselectedMepElementsOrElementAndSelectionPoint(string Prompt) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            // A valid preselection returns a null point. Callers can use that null to tell a
            // preselection from a pick.
            if (SelectedElements.Count > 0) 
                {
                List<Type> ClassFilterTypes = new List<Type>();
                ClassFilterTypes.Add(typeof(FabricationPart));
                ClassFilterTypes.Add(typeof(FamilyInstance));
                ClassFilterTypes.Add(typeof(MEPCurve));

                ElementMulticlassFilter MultiClassFilter = new ElementMulticlassFilter(ClassFilterTypes);

                List<Element> Elements = new FilteredElementCollector(VMREVIT.Document, SelectedElements).WherePasses(MultiClassFilter).ToList();

                List<MepElement> MepElements = Elements.Select(x => MepElement.GetMepElement(x)).Where(x => x != null).ToList();

                if (MepElements.Count > 0)
                    return (MepElements, null);
                }

            MepElementFilter ElementFilter = new MepElementFilter();
            Reference? Selector = null;

            try 
                {
                // A single element is picked here, not several, because only one pick point can be
                // returned.
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return (null, null);
                }

            Element? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId);

            if (PickedElement != null) 
                {
                XYZ? GlobalPoint = Selector.GlobalPoint;

                if (GlobalPoint != null) 
                    {
                    // The pick path always gives a one-item list. Its item comes straight from
                    // GetMepElement, without the null filtering used on the preselection path.
                    List<MepElement>? MepElements = new List<MepElement> { MepElement.GetMepElement(PickedElement) };

                    return (MepElements, GlobalPoint);
                    }
                }


            return (null, null);
            }


        /// <summary>
        /// Prompts the user to select a connector on a fabrication part and temporarily changes the sketch plane if necessary.
        /// </summary>
        /// <remarks>This method temporarily modifies the active view's sketch plane to ensure accurate point selection, and restores it after a point is picked. If the selection is canceled, or if the part has no end connectors, the method returns null.</remarks>
        /// <param name="PickedPart">The fabrication part from which to select a connector. Must not be null.</param>
        /// <param name="Prompt">The message displayed to the user when prompting for point selection.</param>
        /// <returns>The end connector closest to the user-selected point, or null if the part has no end connectors or the selection is canceled.</returns>
        public static Connector? GetConnector(MepElement PickedPart, string Prompt) 
            {
            // Only end connectors count. With none there is no origin or axis to build a plane
            // from, so the user gets a message and null comes back before anything in the document
            // is touched.
            List<Connector> Connectors = PickedPart.ConnectorManager.Connectors.GetEndConnectors();

            if (Connectors.Count < 1) 
                {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID ELEMENT", true);
                return null;
                }

            // The Frame takes origin, then X, Y and Z, so this plane holds the connector's BasisZ
            // and BasisX and has BasisY as its normal. The connector axis lies in the plane, so a
            // picked point can be taken along the part.
            Plane NewPlane = Plane.Create(new Frame(Connectors[0].Origin, Connectors[0].CoordinateSystem.BasisZ, Connectors[0].CoordinateSystem.BasisX, Connectors[0].CoordinateSystem.BasisY));

            // If either in-plane axis is parallel or antiparallel to the view direction, the plane
            // is seen edge-on in this view, and points picked on it would collapse onto a line.
            // Each check below tests both signs of the view direction for that reason.
            if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                // Swapping BasisX and BasisY turns the plane a quarter turn about the connector's
                // BasisZ. BasisX now becomes its normal, which often clears the edge-on case found
                // above.
                NewPlane = Plane.Create(new Frame(Connectors[0].Origin, Connectors[0].CoordinateSystem.BasisZ, Connectors[0].CoordinateSystem.BasisY, Connectors[0].CoordinateSystem.BasisX));
            }


            // With two or more end connectors, the second connector's frame is tried when the
            // first one still gives an edge-on plane. A part with a single end connector goes
            // straight to the view-aligned fallback.
            if (Connectors.Count > 1) 
                {
                // This first recheck only replaces the plane when the swapped plane from the first
                // connector is still edge-on. Otherwise the plane chosen so far is kept.
                if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                    NewPlane = Plane.Create(new Frame(Connectors[1].Origin, Connectors[1].CoordinateSystem.BasisZ, Connectors[1].CoordinateSystem.BasisX, Connectors[1].CoordinateSystem.BasisY));
                    }

                // If the second connector's default frame is also edge-on, its X and Y are swapped
                // in the same way as was done for the first connector.
                if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                    NewPlane = Plane.Create(new Frame(Connectors[1].Origin, Connectors[1].CoordinateSystem.BasisZ, Connectors[1].CoordinateSystem.BasisY, Connectors[1].CoordinateSystem.BasisX));
                    }
                }


            // Last resort: a plane through the first connector's origin that holds the view's
            // right and up directions, with the view direction as its normal. That plane always
            // faces the viewer, so PickPoint can always land on it.
            if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {

                XYZ Right = VMREVIT.Document.ActiveView.RightDirection;
                XYZ Up = VMREVIT.Document.ActiveView.UpDirection;
                XYZ View = VMREVIT.Document.ActiveView.ViewDirection;

                NewPlane = Plane.Create(new Frame(Connectors[0].Origin, Right, Up, View));
                }
            


            // The current sketch plane is captured before it is replaced so it can be put back
            // after the pick. It can be null, which the restore step checks for.
            SketchPlane OldPlane = VMREVIT.Document.ActiveView.SketchPlane;
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            XYZ? SelectedPoint = null;
            // Creating a SketchPlane and assigning View.SketchPlane both change the document. The
            // caller must already have a transaction open when this method runs.
            SketchPlane NewSketchPlane = SketchPlane.Create(VMREVIT.Document, NewPlane);
            VMREVIT.Document.ActiveView.SketchPlane = NewSketchPlane;
            try 
                {
                // PickPoint projects the cursor onto the active view's sketch plane. This is why
                // the plane was chosen so it is not edge-on to the view. Cancelling with Esc
                // throws, and the catch turns that into a null result.
                SelectedPoint = UIApp.ActiveUIDocument.Selection.PickPoint(Prompt);
                }
            catch (Exception) 
                {
                return null;
                }
            // The earlier plane is only put back when there was one. Otherwise the temporary
            // sketch plane stays set on the view.
            if (OldPlane != null) 
                VMREVIT.Document.ActiveView.SketchPlane = OldPlane;

            // The end connector nearest the picked point is returned. On a straight with two ends,
            // clicking past the middle chooses the far end.
            return PickedPart.ConnectorManager.Connectors.GetEndConnectorClosestToPoint(SelectedPoint);
            }


        /// <summary>
        /// Prompts the user to select a point along the specified fabrication part in the active document.
        /// </summary>
        /// <remarks>This method temporarily adjusts the active view's sketch plane to facilitate accurate point picking along the part. The picked point is projected onto the line through the part's connector. If no valid connectors are found, the method returns null.</remarks>
        /// <param name="PickedPart">The fabrication part along which the user will be prompted to pick a point. Must not be null.</param>
        /// <param name="Prompt">The message displayed to the user when prompting for a point selection.</param>
        /// <returns>An XYZ point representing the location along the part where the user picked, or null if the selection is canceled or the part has no valid connectors.</returns>
        public static XYZ? GetPointAlongPart(MepElement PickedPart, string Prompt) 
            {
            List<Connector> Connectors = PickedPart.ConnectorManager.Connectors.GetEndConnectors();

            if (Connectors.Count < 1) 
                {
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID ELEMENT", true);
                return null;
                }

            // PickedConnector starts as the first end connector. It is replaced by the second only
            // when the first one's frames are edge-on to the view. Later, the projection line runs
            // through whichever connector ends up chosen.
            Connector PickedConnector = Connectors[0];

            // This is the same plane choice as in GetConnector: connector BasisZ and BasisX in the
            // plane, BasisY as normal, with fallbacks when the plane is edge-on to the view.
            Plane NewPlane = Plane.Create(new Frame(PickedConnector.Origin, PickedConnector.CoordinateSystem.BasisZ, PickedConnector.CoordinateSystem.BasisX, PickedConnector.CoordinateSystem.BasisY));

            if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                NewPlane = Plane.Create(new Frame(PickedConnector.Origin, PickedConnector.CoordinateSystem.BasisZ, PickedConnector.CoordinateSystem.BasisY, PickedConnector.CoordinateSystem.BasisX));
                }


            if (Connectors.Count > 1) 
                {
                if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                    // Switching to the second connector here also changes which connector the
                    // projection line later passes through. It is not only the plane that changes.
                    PickedConnector = Connectors[1];

                    NewPlane = Plane.Create(new Frame(PickedConnector.Origin, PickedConnector.CoordinateSystem.BasisZ, PickedConnector.CoordinateSystem.BasisX, PickedConnector.CoordinateSystem.BasisY));
                    }

                if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
                || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
                || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                    // This step is reached only if the second connector's default frame is also
                    // edge-on. PickedConnector is set again so the plane and the projection line
                    // keep using the same connector.
                    PickedConnector = Connectors[1];

                    NewPlane = Plane.Create(new Frame(PickedConnector.Origin, PickedConnector.CoordinateSystem.BasisZ, PickedConnector.CoordinateSystem.BasisY, PickedConnector.CoordinateSystem.BasisX));
                    }
                }


            // The fallback plane is anchored at the first connector's origin, even if
            // PickedConnector was changed to the second one. Only the picking plane uses this
            // origin; the projection below still uses PickedConnector.
            if (NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection)
            || NewPlane.XVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())
            || NewPlane.YVec.IsAlmostEqualTo(VMREVIT.Document.ActiveView.ViewDirection.Negate())) {
                XYZ Right = VMREVIT.Document.ActiveView.RightDirection;
                XYZ Up = VMREVIT.Document.ActiveView.UpDirection;
                XYZ View = VMREVIT.Document.ActiveView.ViewDirection;

                NewPlane = Plane.Create(new Frame(Connectors[0].Origin, Right, Up, View));
                }


            SketchPlane OldPlane = VMREVIT.Document.ActiveView.SketchPlane;
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            XYZ? SelectedPoint = null;
            // As in GetConnector, creating and assigning the sketch plane needs an open
            // transaction on the document.
            SketchPlane SketchPlane = SketchPlane.Create(VMREVIT.Document, NewPlane);
            VMREVIT.Document.ActiveView.SketchPlane = SketchPlane;

            try 
                {
                // If the pick is cancelled, the catch returns null.
                SelectedPoint = UIApp.ActiveUIDocument.Selection.PickPoint(Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            if (OldPlane != null) 
                VMREVIT.Document.ActiveView.SketchPlane = OldPlane;

            // The translation by the connector's OppositeDirection() gives a second point for the
            // line. That direction must be non-zero, because Line.CreateBound fails on points
            // closer than Revit's short-curve tolerance.
            Transform Transform = Transform.CreateTranslation(PickedConnector.OppositeDirection());
            Line Line = Line.CreateBound(PickedConnector.Origin, Transform.OfPoint(PickedConnector.Origin));

            // MakeUnbound lets the projection land anywhere on the infinite line, not only between
            // the two construction points. For example, with the connector at (0,0,0), a direction
            // of (1,0,0) and a pick at (5,2,0), the result is (5,0,0). A bound line would clamp
            // this to its end at (1,0,0).
            Line.MakeUnbound();
            // Project returns the closest point on the line. XYZPoint is that foot point, so the
            // result always lies on the connector's axis line and not on the sketch plane.
            IntersectionResult PickedLinePoint = Line.Project(SelectedPoint);
            SelectedPoint = PickedLinePoint.XYZPoint;


            return SelectedPoint;
            }


        /// <summary>
        /// Prompts the user to select a point on the specified plane in the active Revit document.
        /// </summary>
        /// <remarks>This method temporarily sets the active view's sketch plane to the specified plane for the duration of the point selection and restores the original sketch plane after a point is picked. If the user cancels the selection, the method returns null.</remarks>
        /// <param name="P">The plane on which the user is prompted to select a point.</param>
        /// <param name="Prompt">The message displayed to the user when prompting for a point selection.</param>
        /// <returns>An XYZ representing the point selected on the specified plane, or null if the selection is canceled.</returns>
        public static XYZ? GetPointOnPlane(Plane P, string Prompt) 
            {
            // The earlier sketch plane is captured first so it can be restored after the pick.
            SketchPlane OldPlane = VMREVIT.Document.ActiveView.SketchPlane;
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);
            XYZ? SelectedPoint = null;
            // The caller's plane is wrapped in a new SketchPlane element. This changes the
            // document, so a transaction must be open.
            SketchPlane SketchPlane = SketchPlane.Create(VMREVIT.Document, P);

            try 
                {
                // The assignment sits inside the try. A failure while setting the plane therefore
                // also ends in a null return.
                VMREVIT.Document.ActiveView.SketchPlane = SketchPlane;
                // If P is edge-on to the active view, picked points fall onto a line. Callers
                // should pass a plane that faces the view.
                SelectedPoint = UIApp.ActiveUIDocument.Selection.PickPoint(Prompt);
                }
            catch (Exception) 
                {
                return null;
                }
            // The earlier plane is only put back when one existed. A null earlier plane leaves P's
            // sketch plane set on the view.
            if (OldPlane != null) 
                VMREVIT.Document.ActiveView.SketchPlane = OldPlane;

            return SelectedPoint;
            }


        /// <summary>
        /// Prompts the user to pick a point in the active Revit view aligned to the view's orientation.
        /// </summary>
        /// <remarks>This method temporarily sets the active view's sketch plane to align with the current view orientation, allowing the user to pick a point precisely in the planar view context. If the user cancels the operation, the method restores the original sketch plane and returns null.</remarks>
        /// <param name="Prompt">The message displayed to the user when requesting a point selection.</param>
        /// <returns>An XYZ representing the point picked by the user, or null if the selection is canceled.</returns>
        public static XYZ? GetClick(string Prompt) 
            {
            // The view's right, up and view directions form an orthonormal frame. This makes the
            // new plane parallel to the screen.
            XYZ Right = VMREVIT.Document.ActiveView.RightDirection;
            XYZ Up = VMREVIT.Document.ActiveView.UpDirection;
            XYZ View = VMREVIT.Document.ActiveView.ViewDirection;

            // The plane passes through the model origin with the view direction as its normal. For
            // a plan view, a pick at screen position (x,y) returns (x,y,0) in model coordinates,
            // whatever level the view shows.
            Plane NewPlane = Plane.Create(new Frame(XYZ.Zero, Right, Up, View));
            SketchPlane OldPlane = VMREVIT.Document.ActiveView.SketchPlane;
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            XYZ? SelectedPoint = null;

            // Creating the SketchPlane changes the document, so a transaction must be open.
            SketchPlane NewSketchPlane = SketchPlane.Create(VMREVIT.Document, NewPlane);
            VMREVIT.Document.ActiveView.SketchPlane = NewSketchPlane;
            try 
                {
                // ObjectSnapTypes.None turns off all snapping. The point is the raw cursor
                // position projected onto the plane, not a snapped element point.
                SelectedPoint = UIApp.ActiveUIDocument.Selection.PickPoint(ObjectSnapTypes.None, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }
            finally 
                {
                // This restore is in a finally block, so it runs both after a pick and after a
                // cancel. If there was no earlier plane, the temporary one stays on the view.
                if (OldPlane != null) 
                    VMREVIT.Document.ActiveView.SketchPlane = OldPlane;
                }


            return SelectedPoint;
            }


        /// <summary>
        /// Prompts the user to select a viewport in the active Revit document.
        /// </summary>
        /// <param name="Prompt">The message displayed to the user when prompting for viewport selection.</param>
        /// <returns>The selected Viewport if the user selects a viewport; otherwise, null if the selection is canceled or invalid.</returns>
        public static Viewport? GetViewport(string Prompt) 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            ViewportFilter ElementFilter = new ViewportFilter();

            Reference? Selector = null;

            try 
                {
                // The current selection is ignored and the user is always prompted. Cancelling
                // returns null.
                Selector = UIApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, ElementFilter, Prompt);
                }
            catch (Exception) 
                {
                return null;
                }

            Viewport? PickedElement = VMREVIT.Document.GetElement(Selector.ElementId) as Viewport;

            return PickedElement;
            }


        /// <summary>
        /// Retrieves a list of selected assemblies from the current Revit document, prompting the user to select assemblies if none are already selected.
        /// </summary>
        /// <remarks>This method inspects the current selection in the active Revit UI document. If no assemblies are found in the selection, it prompts the user to select assemblies using an interactive selection dialog. The selection is updated to reflect any assemblies returned by the method.</remarks>
        /// <returns>A list of AssemblyInstance objects representing the assemblies selected by the user or already present in the selection. The list will be empty if no assemblies are selected or the operation is canceled.</returns>
        public static List<AssemblyInstance> GetAssemblies() 
            {
            UIApplication UIApp = new UIApplication(VMREVIT.Document.Application);

            List<AssemblyInstance> Assemblies = new List<AssemblyInstance>();

            ICollection<ElementId> SelectedElements = UIApp.ActiveUIDocument.Selection.GetElementIds();

            if (SelectedElements.Count > 0) 
                {
                // The assemblies found in the preselection are used. If there are none, the prompt
                // below runs.
                Assemblies = new FilteredElementCollector(VMREVIT.Document, SelectedElements).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
                }

            // This count check covers both an empty selection and a selection with no assemblies.
            if (Assemblies.Count < 1) 
                {
                AssemblyFilter ElementFilter = new AssemblyFilter();

                List<Reference> References = new List<Reference>();

                try 
                    {
                    References = UIApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element, ElementFilter, "SELECT ASSEMBLIES").ToList();
                    }
                catch (Exception) 
                    {
                    return Assemblies;
                    }

                foreach (Reference Reference in References) 
                    {
                    Element? Element = VMREVIT.Document.GetElement(Reference.ElementId);

                    if (Element is AssemblyInstance)
                        Assemblies.Add(Element as AssemblyInstance);
                    }
                }

            // The message is shown, but the method goes on. The SetSelection call below then
            // clears the UI selection.
            if (Assemblies.Count < 1)
                new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);

            List<ElementId> ReplacementElementIDs = Assemblies.Select(x => x.Id).ToList();

            // SetSelection replaces the selection and refreshes the view. Only the returned
            // assemblies stay selected.
            SetSelection(ReplacementElementIDs);

            return Assemblies;
            }


        #region Element Selection Filters
        /// <summary>
        /// Filters Autodesk Revit selection operations to allow only elements that are not assemblies.
        /// </summary>
        /// <remarks>Use this filter when you need to prevent users from selecting assemblies during Revit selection operations, such as when implementing custom selection logic for commands or tools. This can help enforce workflow requirements where assemblies should not be selectable.</remarks>
        private class ElementFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected in the Revit user interface.
            /// </summary>
            /// <remarks>This method is typically used to customize which elements can be picked by the user. Assemblies are excluded from selection, while all other element types are permitted.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // AssemblyInstance is the only type this filter rejects. Every other element,
                // including annotations and views on sheets, can be picked.
                if (SelectedElement is AssemblyInstance)
                    return false;

                return true;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a point on a model element.
            /// </summary>
            /// <param name="reference">The reference to the geometry element being considered for selection. Cannot be null.</param>
            /// <param name="position">The position in model space where the selection is being evaluated. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for point selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                // Returning false here has no effect on ObjectType.Element picks, which ask
                // AllowElement instead. It would block face, edge or point picks if this filter
                // were used with those.
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only elements of a specified category to be selected in the Revit user interface.
        /// </summary>
        /// <remarks>CategoryFilter is typically used with Revit selection methods to ensure that users can select only elements belonging to a specific category, such as walls, doors, or ducts. This is useful for workflows that require explicit element type selection and can help prevent accidental selection of unrelated elements.</remarks>
        private class CategoryFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected in the Revit user interface.
            /// </summary>
            /// <remarks>CategoryId is being used as a parameter for this filter. </remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true to allow the specified element to be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // The null check covers elements that have no category. A missing check would
                // throw while Revit hovers over such elements.
                if (SelectedElement.Category != null && SelectedElement.Category.Id == CategoryId)
                    return true;

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a point on a model element.
            /// </summary>
            /// <param name="reference">The reference to the model element being considered for point selection. Cannot be null.</param>
            /// <param name="position">The position in model space where selection is attempted. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for point selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }


            /// <summary>
            /// The id is set only through GetCategoryFilter. A filter made another way would have a
            /// null id and would match no element.
            /// </summary>
            private ElementId CategoryId;


            /// <summary>
            /// This factory is the only place CategoryId gets set.
            /// </summary>
            public static SelectionManager.CategoryFilter GetCategoryFilter(ElementId Id) 
                {
                CategoryFilter Filter = new CategoryFilter();
                Filter.CategoryId = Id;
                return Filter;
                }

            }


        /// <summary>
        /// Provides selection filtering logic to allow only elements belonging to predefined package categories to be selected in the Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with Revit's selection methods to restrict selectable elements to those that should be included in packages, such as walls, floors, or other modeled categories. This is useful for application scenarios where only certain element types should be grouped or manipulated as units within the Revit model.</remarks>
        private class PackageCategoriesFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element can be selected in the Revit user interface.
            /// </summary>
            /// <remarks>If the element's category is in the private field Cats, then it will be allowed.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility. Cannot be null.</param>
            /// <returns>true if the specified element is allowed to be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // The set comes from VMParameters.GetSchedulableCategories(true), read when the
                // filter is created. It is not read again on each hover.
                if (Cats.Contains(SelectedElement.Category))
                    return true;

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a point on a model element.
            /// </summary>
            /// <param name="reference">The reference to the geometry element being considered for selection. Cannot be null.</param>
            /// <param name="position">The position in model space where the selection is attempted. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for point selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }


            /// <summary>
            /// The field initializer runs once for each filter instance. A new filter therefore
            /// reflects the document's categories at the time it is created.
            /// </summary>
            CategorySet Cats = VMParameters.GetSchedulableCategories(true);
            }


        /// <summary>
        /// Provides a selection filter that allows only elements of type FabricationPart to be selected in the Autodesk Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with Autodesk Revit selection methods to restrict user selection to fabrication parts only. This can be useful in workflows where subsequent actions are designed to operate exclusively on fabrication parts, helping to prevent invalid selections and improve user experience.</remarks>
        private class FabricationPartFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>FabricationPart elements are allowed.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // Every FabricationPart passes, including hangers and non-straights.
                if (SelectedElement is FabricationPart)
                    return true;

                return false;
                }

            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a point on a model element.
            /// </summary>
            /// <param name="reference">The reference to the geometry element being considered for selection. Cannot be null.</param>
            /// <param name="position">The position in model space where the selection is attempted. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for point selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only <see cref="MepElement"/> instances to be selected in the Revit user interface.
        /// </summary>
        /// <remarks>Use this filter when you need to restrict element selection to MEP-related elements only, such as in workflows that require explicit selection of MEP components. This can help prevent accidental selection of non-MEP elements and improve the reliability of subsequent operations that depend on MEP element data.</remarks>
        private class MepElementFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>FabricationPart, MEPCurve and FamilyInstance are allowed.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // The type checks come first, so GetMepElement is only called for the three
                // classes it is expected to wrap.
                if (SelectedElement is FabricationPart || SelectedElement is MEPCurve || SelectedElement is FamilyInstance) 
                    {
                    MepElement MpElement = MepElement.GetMepElement(SelectedElement);

                    // An element of an allowed class is still refused if GetMepElement returns
                    // null for it. This keeps things like non-MEP family instances from being
                    // picked.
                    if (MpElement != null)
                        return true;
                    }

                return false;
                }

            /// <summary>
            /// Determines whether the specified reference and position are valid for selection in the Revit user interface.
            /// </summary>
            /// <param name="reference">The reference being considered for selection. Cannot be null.</param>
            /// <param name="position">The position in model space associated with the reference. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only a specified, previously selected MEP element to be selected.
        /// </summary>
        /// <remarks>CurrentElement is the previous selection and has to be in the constructor. Only that element can be picked, and only while it is a fabrication part, MEP curve or family instance that is an MEP element.</remarks>
        private class MepElementToggleFilter : ISelectionFilter 
            {
            /// <summary>
            /// The Current Element user has selected.
            /// </summary>
            public MepElement CurrentElement;


            /// <summary>
            /// Initializes a new instance of the MepElementToggleFilter class with the specified current MEP element.
            /// </summary>
            /// <param name="NewCurrentElement">The MEP element to be used as the current selection context.</param>
            public MepElementToggleFilter(MepElement NewCurrentElement) 
                {
                // The element kept here sets the only id the filter will accept.
                CurrentElement = NewCurrentElement;
                }


            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>Only the previously selected element is allowed, and only if it is a fabrication part, MEP curve or family instance that is an MEP element.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // The ids are compared first, so every other element is refused before
                // GetMepElement is called.
                if (SelectedElement.Id == CurrentElement.Element.Id) 
                    {
                    if (SelectedElement is FabricationPart || SelectedElement is MEPCurve || SelectedElement is FamilyInstance) 
                        {
                        MepElement MpElement = MepElement.GetMepElement(SelectedElement);

                        if (MpElement != null)
                            return true;
                        }
                    }

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection in the Revit user interface.
            /// </summary>
            /// <param name="reference">The reference being considered for selection. Cannot be null.</param>
            /// <param name="position">The position in model space associated with the reference. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only viewports to be selected in the Autodesk Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with Autodesk Revit selection methods to restrict user selection to viewport elements only. This can help prevent errors when performing viewport-specific operations.</remarks>
        private class ViewportFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>The result is if SelectedElement is a Viewport, or not. The method is designed to restrict selection to elements of the Viewport type only.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // Only Viewport elements on sheets pass. Views and schedule instances placed on
                // sheets are refused.
                if (SelectedElement is Viewport)
                    return true;

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection in the user interface.
            /// </summary>
            /// <param name="reference">The reference to evaluate for selection eligibility. Cannot be null.</param>
            /// <param name="position">The position in model space corresponding to the reference. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only fabrication parts that are straights to be selected in the Revit user interface.
        /// </summary>
        /// <remarks>Use this filter when you need to restrict user selection to only fabrication parts that are straight elements. This is useful in workflows where operations should be applied exclusively to straight fabrication parts, such as ductwork or piping segments that are not bends, tees, or other non-straight shapes.</remarks>
        private class FabricationStraightFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected in the user interface.
            /// </summary>
            /// <remarks>The result is if SelectedElement is a Fabrication Part Straight, or not. The method is designed to restrict selection to Fabrication Part Straight type only.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element is allowed to be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                if (SelectedElement is FabricationPart) 
                    {
                    FabricationPart Part = SelectedElement as FabricationPart;

                    // IsAStraight() decides this, the same test used for preselected straights.
                    if (Part.IsAStraight())
                        return true;
                }

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a model element.
            /// </summary>
            /// <remarks>Always returns false.</remarks>
            /// <param name="reference">The reference to the model element being considered for selection. Must not be null.</param>
            /// <param name="position">The position in 3D space where the selection is being evaluated.</param>
            /// <returns>false, and indicates that the specified reference and position are not valid for point selection.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only fabrication parts that do not qualify as hangers to be selected in the Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with selection operations to ensure that only standard fabrication parts are selectable, preventing users from choosing hanger elements. This can help streamline workflows where hangers should be excluded from element selection, such as when generating documentation or performing parametric edits.</remarks>
        private class FabricationPartNoHangerFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>The result is if SelectedElement is a Fabrication Part NOT a Hanger, or not. The method is designed to restrict selection to Fabrication Part NOT a Hanger type only.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>True if the element can be selected, otherwise False.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                if (SelectedElement is FabricationPart) 
                    {
                    FabricationPart Part = SelectedElement as FabricationPart;

                    // Every FabricationPart that is not a hanger passes, including fittings and
                    // straights.
                    if (!Part.IsAHanger())
                        return true;
                    }

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a model element.
            /// </summary>
            /// <remarks>Always returns false.</remarks>
            /// <param name="reference">The reference to the model element being considered for selection. Must not be null.</param>
            /// <param name="position">The position in 3D space where the selection is being evaluated.</param>
            /// <returns>false, indicates that the specified reference and position are not valid for point selection.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only fabrication parts that are hangers to be selected in the Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with selection operations to restrict user selection to hanger elements only, such as when implementing workflows that require interaction with hangers alone. This can help prevent accidental selection of non-hanger fabrication parts and streamline processes that operate specifically on hangers.</remarks>
        private class FabricationHangerFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>This method restricts selection to Fabrication Part hangers.</remarks>
            /// <param name="SelectedElement">The Fabrication Part Hanger to evaluate for selection eligibility. Cannot be null.</param>
            /// <returns>The result is if SelectedElement is a Fabrication Part Hanger, or not. The method is designed to restrict selection to Fabrication Part Hanger type only.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                if (SelectedElement is FabricationPart) 
                    {
                    FabricationPart Part = SelectedElement as FabricationPart;

                    // IsAHanger() decides this, the same test used for preselected hangers.
                    if (Part.IsAHanger())
                        return true;
                    }

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a model element.
            /// </summary>
            /// <remarks>Always returns false.</remarks>
            /// <param name="reference">The reference to the model element being considered for selection. Must not be null.</param>
            /// <param name="position">The position in 3D space where the selection is being evaluated.</param>
            /// <returns>false, and indicates that the specified reference and position are not valid for point selection.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }
            }


        /// <summary>
        /// Provides a selection filter that allows only assembly elements to be selected in the Autodesk Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with Autodesk Revit selection methods to restrict user selection to assembly elements only. This is useful when implementing custom selection logic or when you need to ensure that subsequent operations are only performed on assemblies.</remarks>
        private class AssemblyFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected.
            /// </summary>
            /// <remarks>The result is if SelectedElement is an Assembly, or not. The method is designed to restrict selection to Assembly types only.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility. Must be a valid element instance.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                if (SelectedElement is AssemblyInstance)
                    return true;

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection of a model element.
            /// </summary>
            /// <remarks>Always returns true.</remarks>
            /// <param name="reference">The reference to the model element being considered for selection. Must not be null.</param>
            /// <param name="position">The position in 3D space where the selection is being evaluated.</param>
            /// <returns>true if the specified reference and position are valid for point selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                // This is the only filter here whose AllowReference returns true. For
                // ObjectType.Element picks, the result still depends on AllowElement.
                return true;
                }
            }


        /// <summary>
        /// Provides a selection filter that permits only specific mechanical sleeve and opening types to be selected in the Autodesk Revit user interface.
        /// </summary>
        /// <remarks>Use this filter with Autodesk Revit selection methods to ensure that only mechanical sleeves and openings of the allowed types can be selected. The filter matches on the family instance's name, so it is suitable for scenarios where elements are organized by specific type names.</remarks>
        private class SleeveFilter : ISelectionFilter 
            {
            /// <summary>
            /// Determines whether the specified element is allowed to be selected by the user.
            /// </summary>
            /// <remarks>SelectedElement is used to match its name to VM PIPE OPENING HORIZONTAL, VM PIPE OPENING VERTICAL, VM RECTANGULAR DUCT OPENING HORIZONTAL, VM RECTANGULAR DUCT OPENING VERTICAL, VM ROUND DUCT OPENING HORIZONTAL, VM ROUND DUCT OPENING VERTICAL, VM PIPE SLEEVE HORIZONTAL, VM PIPE SLEEVE VERTICAL, VM RECTANGULAR DUCT SLEEVE HORIZONTAL, VM RECTANGULAR DUCT SLEEVE VERTICAL, VM ROUND DUCT SLEEVE HORIZONTAL, VM ROUND DUCT SLEEVE VERTICAL.</remarks>
            /// <param name="SelectedElement">The element to evaluate for selection eligibility.</param>
            /// <returns>true if the specified element can be selected; otherwise, false.</returns>
            public bool AllowElement(Element SelectedElement) 
                {
                // The match uses FamilyInstance.Name, which gives the instance's type name. The
                // family name is not used.
                if (SelectedElement is FamilyInstance) 
                    {
                    FamilyInstance Element = SelectedElement as FamilyInstance;

                    // These are exact, case-sensitive matches on twelve names. This list must stay
                    // the same as the one in GetSleeves.
                    if (Element.Name == "VM PIPE OPENING HORIZONTAL" 
                    || Element.Name == "VM PIPE OPENING VERTICAL" 
                    || Element.Name == "VM RECTANGULAR DUCT OPENING HORIZONTAL" 
                    || Element.Name == "VM RECTANGULAR DUCT OPENING VERTICAL" 
                    || Element.Name == "VM ROUND DUCT OPENING HORIZONTAL" 
                    || Element.Name == "VM ROUND DUCT OPENING VERTICAL"
                    || Element.Name == "VM PIPE SLEEVE HORIZONTAL" 
                    || Element.Name == "VM PIPE SLEEVE VERTICAL" 
                    || Element.Name == "VM RECTANGULAR DUCT SLEEVE HORIZONTAL" 
                    || Element.Name == "VM RECTANGULAR DUCT SLEEVE VERTICAL" 
                    || Element.Name == "VM ROUND DUCT SLEEVE HORIZONTAL" 
                    || Element.Name == "VM ROUND DUCT SLEEVE VERTICAL")
                        return true;
                    }

                return false;
                }


            /// <summary>
            /// Determines whether the specified reference and position are valid for selection in the local Revit user interface.
            /// </summary>
            /// <param name="reference">The reference to be evaluated for selection eligibility. Cannot be null.</param>
            /// <param name="position">The position in model coordinates associated with the reference. Cannot be null.</param>
            /// <returns>true if the specified reference and position are valid for selection; otherwise, false.</returns>
            public bool AllowReference(Reference reference, XYZ position) 
                {
                return false;
                }

            }
        #endregion

        }
    }

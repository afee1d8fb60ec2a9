/*
 * Groups connected MEP elements in a Revit document into named packages, either as assemblies or
 * as elements sharing a package parameter value, and numbers those packages in sequence. The
 * shared static NextPackage holds the next name: the create, pick and renumber commands seed it
 * from the dialog's starting value, and IncrementNextPackage advances it after each use.
 * PickPackage has the user pick a start and an end element, then PathFinder walks outward from the
 * start through connectors, and the shortest route found becomes a package through
 * Package.CreateFromPath. The other commands gather a selection, resolve it to Package objects,
 * and apply their change inside a VMTransaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace WELVANOR
{
    public static class PackageMethods
    {
        /// <summary>
        /// Shared across all commands and calls: it is seeded from a dialog, read by SetName and
        /// the renumber loops, and rewritten by every IncrementNextPackage call. It therefore
        /// carries over from one command to the next until it is reseeded.
        /// </summary>
        public static string NextPackage = "";
        /// <summary>
        /// Limits PickPackage's start and end picks. A family instance with at least one connector
        /// passes at once. Otherwise a fabrication part, family instance or MEP curve passes only
        /// if it is not yet packaged. For assembly types that means it is in no assembly; for other
        /// types its package parameter must exist and be blank.
        /// </summary>
        private class TraverseMepFilter : ISelectionFilter
        {
            /// <summary>
            /// Must be set before the filter is used, because AllowElement reads it for any element
            /// that fails the connector test.
            /// </summary>
            public PackageType PackageType;
            public bool AllowElement(Element SelectedElement)
            {
                // This test comes first, so equipment with connectors can be picked even when it
                // already belongs to a package or assembly.
                if (SelectedElement is FamilyInstance)
                {
                    FamilyInstance MepEquipment = SelectedElement as FamilyInstance;
                    if (MepEquipment.MEPModel != null && MepEquipment.MEPModel.ConnectorManager != null)
                    {
                        List<Connector> Connectors = MepEquipment.MEPModel.ConnectorManager.Connectors.GetConnectors();
                        if (Connectors.Count > 0)
                        {
                            return true;
                        }
                    }
                }
                if (SelectedElement is FabricationPart || SelectedElement is FamilyInstance || SelectedElement is MEPCurve)
                {
                    if (PackageType.IsAssembly)
                    {
                        return SelectedElement.AssemblyInstanceId == ElementId.InvalidElementId;
                    }

                    // An element that lacks the package parameter gets a null here and falls
                    // through to rejection.
                    Parameter Parameter = PackageType.GetParameterForElement(SelectedElement);
                    if (Parameter != null)
                    {
                        return string.IsNullOrWhiteSpace(Parameter.GetStringValue());
                    }
                }

                return false;
            }

            public bool AllowReference(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.XYZ position)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the first run of digits in NextPackage, adds one to it, and replaces that run with
        /// the new number. For example, "A1-B1" has the run "1" and becomes "A2-B1", because the
        /// replace count of 1 leaves the later "1" alone. "P-009" becomes "P-10", since the number
        /// is printed without padding. A name with no digits, or with a run too long for an int,
        /// fails TryParse and gets " 1" appended, so "PKG" becomes "PKG 1".
        /// </summary>
        public static string IncrementNextPackage()
        {
            string Result = NextPackage;
            string NumbersFound = "";

            // Collects only the first contiguous digit run. Non-digits before it are skipped, and
            // the first non-digit after it ends the loop.
            foreach (char c in NextPackage)
            {
                if (char.IsDigit(c))
                {
                    NumbersFound += c;
                }
                else
                {
                    if (NumbersFound != "")
                    {
                        break;
                    }
                }
            }

            int Value = 0;
            if (int.TryParse(NumbersFound, out Value))
            {
                Value++;

                var regex = new Regex(Regex.Escape(NumbersFound));
                Result = regex.Replace(Result, Value.ToString(), 1);
            }
            else
            {
                Result += " 1";
            }

            // The new value is written back, so each call continues the sequence from the last
            // one.
            NextPackage = Result;

            return Result;
        }

        public static List<AssemblyInstance> GetAssemblyInstances()
        {
            List<AssemblyInstance> Result = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();

            return Result;
        }

        /// <summary>
        /// Scans every view in the document and keeps only section, 3D and plan views tied to this
        /// assembly.
        /// </summary>
        public static List<View> GetViews(this AssemblyInstance Assembly)
        {
            List<View> Result = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(View)).Cast<View>().Where(x => (x is ViewSection || x is View3D || x is ViewPlan) && x.AssociatedAssemblyInstanceId == Assembly.Id).ToList();

            return Result;
        }

        /// <summary>
        /// Resolves each member id through VMREVIT.Document and skips missing or invalid elements.
        /// It also skips elements whose category has a parent, so only top-level-category members
        /// are returned.
        /// </summary>
        public static List<Element> GetElements(this AssemblyInstance Assembly)
        {
            List<Element> Elements = new List<Element>();
            List<ElementId> Ids = Assembly.GetMemberIds().ToList();
            foreach (ElementId Id in Ids)
            {
                Element Element = VMREVIT.Document.GetElement(Id);
                if (Element != null && Element.IsValidObject && Element.Category.Parent == null)
                {
                    Elements.Add(Element);
                }
            }

            return Elements;
        }

        public static List<ViewSchedule> GetSchedules(this AssemblyInstance Assembly)
        {
            List<ViewSchedule> Result = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(x => x.AssociatedAssemblyInstanceId == Assembly.Id).ToList();

            return Result;
        }

        public static List<ViewSheet> GetSheets(this AssemblyInstance Assembly)
        {
            List<ViewSheet> Result = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>().Where(x => x.AssociatedAssemblyInstanceId == Assembly.Id).ToList();

            return Result;
        }

        /// <summary>
        /// Builds a new assembly from the valid elements in the list. Each of them is first taken
        /// out of any assembly it already belongs to. Returns null when no valid element remains or
        /// when AssemblyInstance.Create throws. It modifies the document, so a Revit transaction
        /// must be open when it is called.
        /// </summary>
        public static AssemblyInstance CreateAssembly(List<Element> Elements)
        {
            AssemblyInstance Result = null;

            Elements = Elements.Where(x => x.IsValidObject).ToList();

            if (Elements.Count > 0)
            {
                List<Element> NewElements = Elements.ToList();
                // Called only after the count check, because GetCategoryId calls First and would
                // throw on an empty list.
                ElementId categoryId = GetCategoryId(Elements);

                List<ElementId> Ids = new List<ElementId>();
                foreach (Element Element in NewElements)
                {
                    // Members are detached from their current assembly one at a time before the
                    // create, so the new assembly can take them.
                    if (Element.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        AssemblyInstance ExistingAssembly = VMREVIT.Document.GetElement(Element.AssemblyInstanceId) as AssemblyInstance;

                        ExistingAssembly.RemoveMemberIds(new List<ElementId>() { Element.Id });
                    }

                    Ids.Add(Element.Id);
                }

                if (Ids.Count > 0)
                {
                    // Any exception from Create is caught here, which leaves Result null for the
                    // caller to test.
                    try
                    {
                        Result = AssemblyInstance.Create(VMREVIT.Document, Ids, categoryId);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Gives the assembly the first NextPackage value not already used as a type name by any
        /// other assembly, then advances NextPackage past it. For example, with NextPackage "A1"
        /// and other assemblies named "A1" and "A2", the loop stops at "A3", the assembly gets
        /// "A3", and NextPackage ends as "A4".
        /// </summary>
        public static void SetName(this AssemblyInstance Assembly)
        {
            List<AssemblyInstance> Assemblies = GetAssemblyInstances().Where(x => x.Id != Assembly.Id).ToList();

            while (Assemblies.Any(x => x.AssemblyTypeName == NextPackage))
            {
                IncrementNextPackage();
            }

            Assembly.AssemblyTypeName = NextPackage;
            IncrementNextPackage();
        }

        /// <summary>
        /// Non-fabrication elements are ignored. Each fabrication part gets the name both in its
        /// native SpoolName and in the VmSpoolName parameter. The null-conditional skips parts that
        /// lack that parameter.
        /// </summary>
        public static void SetFabSpoolName(List<Element> Elements, string NewName)
        {
            List<FabricationPart> FabParts = Elements.Where(x => x is FabricationPart).Cast<FabricationPart>().ToList();
            foreach (FabricationPart FabPart in FabParts)
            {
                FabPart.SpoolName = NewName;

                VMParameters.VmSpoolName().GetParameterForElement(FabPart)?.Set(NewName);
            }
        }

        /// <summary>
        /// Blanks both the native spool name and the VmSpoolName parameter on every fabrication
        /// part in the list.
        /// </summary>
        public static void ClearFabSpoolName(List<Element> Elements, string NewName)
        {
            List<FabricationPart> FabParts = Elements.Where(x => x is FabricationPart).Cast<FabricationPart>().ToList();
            foreach (FabricationPart FabPart in FabParts)
            {
                FabPart.SpoolName = "";

                VMParameters.VmSpoolName().GetParameterForElement(FabPart)?.Set("");
            }
        }

        /// <summary>
        /// A null CustomData makes this a no-op. Otherwise only fabrication parts receive the
        /// value.
        /// </summary>
        public static void SetCustomDataString(List<Element> Elements, WELVANORCustomData CustomData, string Value)
        {
            if (CustomData == null)
            {
                return;
            }

            List<FabricationPart> FabParts = Elements.Where(x => x is FabricationPart).Cast<FabricationPart>().ToList();
            foreach (FabricationPart FabPart in FabParts)
            {
                FabPart.SetCustomData(CustomData, Value);
            }
        }

        /// <summary>
        /// Uses the category of the first fabrication part if there is one, otherwise the first
        /// element's category. The list must not be empty.
        /// </summary>
        private static ElementId GetCategoryId(List<Element> Elements)
        {
            Element Element = Elements.FirstOrDefault(x => x is FabricationPart);
            if (Element != null)
            {
                return Element.Category.Id;
            }
            else
            {
                return Elements.First().Category.Id;
            }
        }

        public static void PickPackage(PackageType PackageType)
        {
            WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();
            if (Database == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return;
            }

            // The dialog returns both the starting name and a possibly changed package type.
            // Closing it with X cancels the command.
            RenumberPackagesWindow Dialog = new RenumberPackagesWindow(PackageType, "PICK");
            if (Dialog.Window.ClosedWithX)
            {
                return;
            }

            string StartingPackageName = Dialog.StartingNumberBox.Text;
            // From here on, the type chosen in the dialog is the one used by the filter and the
            // package creation.
            PackageType = Dialog.PackageType;

            if (string.IsNullOrEmpty(StartingPackageName) || !NamingUtils.IsValidName(StartingPackageName))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VALUE", true);
                return;
            }

            NextPackage = StartingPackageName;
            Autodesk.Revit.UI.UIApplication UiApp = new Autodesk.Revit.UI.UIApplication(VMREVIT.Document.Application);
            TraverseMepFilter Filter = new TraverseMepFilter();
            Filter.PackageType = PackageType;

            Reference Reference = null;
            // PickObject throws when the user cancels the pick, and the command then ends without
            // a message.
            try
            {
                Reference = UiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, Filter, "SELECT STARTING ELEMENT");
            }
            catch (Exception ex)
            {
                return;
            }

            Element StartingElement = VMREVIT.Document.GetElement(Reference.ElementId);
            // FromElement gives null for elements it cannot treat as connected parts, and path
            // finding needs such a part.
            SystemPart StartingPart = SystemPart.FromElement(StartingElement);
            if (StartingPart == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            Reference EndReference = null;
            try
            {
                EndReference = UiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, Filter, "SELECT ENDING ELEMENT");
            }
            catch (Exception ex)
            {
                return;
            }

            Element PartToFindElement = VMREVIT.Document.GetElement(EndReference.ElementId);
            SystemPart PartToFind = SystemPart.FromElement(PartToFindElement);
            if (PartToFind == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            // The first segment is accepted only if a path exists and no part on it already
            // belongs to an assembly. This check applies whatever the package type is.
            PathFinder PathFinder = new PathFinder(StartingPart, PartToFind);
            PathFinder.Path Path = PathFinder.ShortestPath();
            if (Path != null && Path.ConnectedParts.Any(x => x.Element.AssemblyInstanceId != ElementId.InvalidElementId) == false)
            {
                // Each part's element is taken from its connector manager's owner. A null result
                // from CreateFromPath ends the command.
                List<Element> Elements = Path.ConnectedParts.Select(o => o.ConnectorManager.Owner).ToList();
                if (Package.CreateFromPath(PackageType, Elements, Database) == null)
                {
                    return;
                }
            }
            else
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "COULD NOT FIND A PATH TO THE SELECTED ELEMENT", true);
                return;
            }

            // After the first package, the user keeps picking further end elements. Each new path
            // is searched from the original start element, which is looked up again from the first
            // pick's reference.
            EndReference = null;
            try
            {
                EndReference = UiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, Filter, "SELECT ENDING ELEMENT");
            }
            catch (Exception ex)
            {
                return;
            }

            PartToFindElement = VMREVIT.Document.GetElement(EndReference.ElementId);
            PartToFind = SystemPart.FromElement(PartToFindElement);
            if (PartToFind == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            StartingElement = VMREVIT.Document.GetElement(Reference.ElementId);
            StartingPart = SystemPart.FromElement(StartingElement);
            PathFinder = new PathFinder(StartingPart, PartToFind);

            // Each pass packages the shortest path to the latest end pick and then asks for
            // another end. The loop exits silently on a cancelled pick, an invalid selection or a
            // failed create. Unlike the first segment, these paths go to CreateFromPath without
            // the assembly-membership check.
            bool FoundMissingElements = true;
            while (FoundMissingElements)
            {
                Path = PathFinder.ShortestPath();
                if (Path == null)
                {
                    break;
                }

                List<Element> Elements = Path.ConnectedParts.Select(o => o.ConnectorManager.Owner).ToList();
                if (Package.CreateFromPath(PackageType, Elements, Database) == null)
                {
                    return;
                }

                EndReference = null;
                try
                {
                    EndReference = UiApp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, Filter, "SELECT ENDING ELEMENT");
                }
                catch (Exception ex)
                {
                    return;
                }

                PartToFindElement = VMREVIT.Document.GetElement(EndReference.ElementId);
                PartToFind = SystemPart.FromElement(PartToFindElement);
                if (PartToFind == null)
                {
                    new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                    return;
                }

                StartingElement = VMREVIT.Document.GetElement(Reference.ElementId);
                StartingPart = SystemPart.FromElement(StartingElement);
                PathFinder = new PathFinder(StartingPart, PartToFind);
            }

            // Reached only when a path search after the first segment finds no route.
            new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "COULD NOT FIND A PATH TO THE SELECTED ELEMENT", true);
            return;
        }

        /// <summary>
        /// Searches outward from the start part along each of its connectors. Each Path walks
        /// through parts and spawns branch Paths wherever a part has branch connectors. All work
        /// happens in the constructor: every resulting path, nested ones included, that reached the
        /// target part is stored in PathsToPart.
        /// </summary>
        public class PathFinder
        {
            private SystemPart PartToFind;
            public readonly List<Path> PathsToPart = new List<Path>();

            public PathFinder(SystemPart NewStartingPart, SystemPart NewPartToFind)
            {
                PartToFind = NewPartToFind;

                List<Connector> Connectors = NewStartingPart.ConnectorManager.Connectors.GetConnectors();
                foreach (Connector Connector in Connectors)
                {
                    // Each route begins with a fresh list holding the start part. Because of this,
                    // a path's part count includes the start part and, when the target is reached,
                    // the target itself.
                    Path Path = new Path(this, NewStartingPart, Connector, new List<SystemPart>() { NewStartingPart });
                    if (Path.ContainsPartToFind)
                    {
                        PathsToPart.Add(Path);
                    }

                    List<Path> nestedPaths = Path.GetNestedPaths();
                    foreach (Path NestedPath in nestedPaths)
                    {
                        if (NestedPath.ContainsPartToFind)
                        {
                            PathsToPart.Add(NestedPath);
                        }
                    }
                }
            }

            /// <summary>
            /// Compares with the list's default equality for SystemPart, unlike Traverse, which
            /// compares element ids.
            /// </summary>
            public bool AlreadyContainsPart(SystemPart Part)
            {
                foreach (Path Path in PathsToPart)
                {
                    if (Path.ConnectedParts.Contains(Part))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Picks the path with the fewest parts. The strict less-than keeps the earliest path
            /// on a tie, and null is returned when no path reached the target.
            /// </summary>
            public Path ShortestPath()
            {
                if (PathsToPart.Count > 0)
                {
                    Path Result = PathsToPart.First();

                    foreach (Path Path in PathsToPart)
                    {
                        if (Path.ConnectedParts.Count < Result.ConnectedParts.Count)
                        {
                            Result = Path;
                        }
                    }

                    return Result;
                }

                return null;
            }

            /// <summary>
            /// One walk through a straight run of parts, plus the branch walks it spawned.
            /// ContainsPartToFind is set only when the target is reached on this walk itself, not
            /// on one of its branches.
            /// </summary>
            public class Path
            {
                public readonly PathFinder Owner;
                public List<SystemPart> ConnectedParts;
                public bool ContainsPartToFind;

                public List<Path> BranchingPaths = new List<Path>();
                /// <summary>
                /// Each path stops adding parts at 100. The branch cap is checked only at the start
                /// of GetBranchingPaths: at 19 branches the check passes, and a part with three
                /// branch connectors lifts the count to 22.
                /// </summary>
                public readonly int MaxPartsToTraverse = 100;
                public readonly int MaxBranchingPaths = 20;

                /// <summary>
                /// The traversal runs inside the constructor and adds to the given list directly.
                /// The callers pass a new list or a copy.
                /// </summary>
                public Path(PathFinder NewOwner, SystemPart NewStartingPart, Connector NewStartingConnector, List<SystemPart> NewParts)
                {
                    Owner = NewOwner;
                    ConnectedParts = NewParts;
                    Traverse(NewStartingPart, NewStartingConnector);
                }

                /// <summary>
                /// Starting from the connector's direction, each step adds the next part and stops
                /// at the target. Otherwise it asks that part which connectors continue the run in
                /// the current direction. With both a start and an end connector, it spawns
                /// branches and moves on through the end connector's direction. A dead end, a
                /// revisited element or the part cap ends the walk.
                /// </summary>
                private void Traverse(SystemPart StartingPart, Connector StartingConnector)
                {
                    XYZ NewDirection = StartingConnector.Direction();
                    SystemPart NextPart = StartingPart.GetNextPart(NewDirection);

                    while (NextPart != null)
                    {
                        // Visits are compared by element id, so separate SystemPart wrappers of
                        // the same element count as one. Branch lists start as copies of the
                        // trunk, so a branch also refuses parts already on its trunk up to the
                        // branch point.
                        bool HasValue = ConnectedParts.Any(x => x.Element.Id == NextPart.Element.Id);
                        if (HasValue == false && ConnectedParts.Count < MaxPartsToTraverse)
                        {
                            ConnectedParts.Add(NextPart);

                            if (NextPart.Element.Id == Owner.PartToFind.Element.Id)
                            {
                                ContainsPartToFind = true;
                                break;
                            }

                            TraversalConnectors TraversalConnectors = NextPart.GetTraversalConnectors(NewDirection);

                            if (TraversalConnectors.StartConnector != null && TraversalConnectors.EndConnector != null)
                            {
                                // The branch gets a snapshot that already includes NextPart, so
                                // parts it adds later stay out of this path's list.
                                GetBranchingPaths(NextPart, NewDirection, ConnectedParts.ToList());

                                NewDirection = TraversalConnectors.EndConnector.Direction();
                                NextPart = NextPart.GetNextPart(NewDirection);
                            }
                            else
                            {
                                NextPart = null;
                            }
                        }
                        else
                        {
                            NextPart = null;
                        }
                    }
                }

                /// <summary>
                /// Every branch connector starts a new Path at the same part. That Path traverses
                /// at once, so branching recurses until the walks end or hit their caps.
                /// </summary>
                private void GetBranchingPaths(SystemPart Part, XYZ Direction, List<SystemPart> ConnectedPartsToThisPoint)
                {
                    if (BranchingPaths.Count >= MaxBranchingPaths)
                    {
                        return;
                    }

                    TraversalConnectors TraversalConnectors = Part.GetTraversalConnectors(Direction);
                    foreach (Connector BranchConnector in TraversalConnectors.BranchConnectors)
                    {
                        List<SystemPart> NewParts = ConnectedPartsToThisPoint.ToList();
                        Path NewPath = new Path(Owner, Part, BranchConnector, NewParts);
                        BranchingPaths.Add(NewPath);
                    }
                }

                /// <summary>
                /// Flattens this path and all of its descendants into one list. ShortestPath only
                /// compares part counts, so the order of the list does not matter there.
                /// </summary>
                public List<Path> GetNestedPaths()
                {
                    List<Path> Result = BranchingPaths.ToList();
                    Result.Add(this);

                    foreach (Path Path in BranchingPaths)
                    {
                        Result = Result.Concat(Path.GetNestedPaths()).ToList();
                    }

                    return Result;
                }
            }
        }

        /// <summary>
        /// Seeds NextPackage from the dialog and hands the elements from
        /// SelectionManager.GetPackageCategories to Package.CreateFromSelection. It then clears the
        /// user's selection. An empty selection ends the command with no message.
        /// </summary>
        public static void CreatePackage(PackageType PackageType)
        {
            WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();
            if (Database == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return;
            }

            RenumberPackagesWindow Dialog = new RenumberPackagesWindow(PackageType, "CREATE");
            if (Dialog.Window.ClosedWithX)
            {
                return;
            }

            string StartingPackageName = Dialog.StartingNumberBox.Text;
            PackageType = Dialog.PackageType;

            if (string.IsNullOrEmpty(StartingPackageName) || !NamingUtils.IsValidName(StartingPackageName))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VALUE", true);
                return;
            }

            NextPackage = StartingPackageName;

            // The name and type are checked before the selection is read, so an invalid name never
            // reaches package creation.
            List<Element> Elements = SelectionManager.GetPackageCategories();
            if (Elements.Count < 1)
            {
                return;
            }

            Package.CreateFromSelection(PackageType, Elements, Database);

            Autodesk.Revit.UI.UIApplication UiApp = new Autodesk.Revit.UI.UIApplication(VMREVIT.Document.Application);
            UiApp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>());
        }

        /// <summary>
        /// Adds the picked elements to the package that a second pick identifies. The package's
        /// name is read from the second element's package parameter, and Package.GetFromNumber
        /// resolves that name to a Package.
        /// </summary>
        public static void AddToPackage(PackageType PackageType)
        {
            WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();
            if (Database == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return;
            }

            List<Element> Elements = SelectionManager.GetElements("SELECT ELEMENTS TO ADD");
            if (Elements.Count < 1)
            {
                return;
            }

            // The first selection is cleared before the second pick prompt appears.
            SelectionManager.ClearSelection();
            Element PackageElement = SelectionManager.GetElement("SELECT " + PackageType + " ELEMENT");
            if (PackageElement == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            List<Element> ElementsToCheck = new List<Element>() { PackageElement };
            // Returns null when the picked element lacks the parameter or has a blank value, which
            // is reported as an invalid selection.
            string PackageName = GetPackageNamesFromElements(ElementsToCheck, PackageType).FirstOrDefault();
            if (PackageName == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            Package Package = Package.GetFromNumber(PackageType, PackageName);
            if (Package == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            using (VMTransaction VMTransaction = new VMTransaction("ADD TO ASSEMBLY", false))
            {
                Package.AddElements(Elements);
                VMTransaction.Commit();
            }

            SelectionManager.ClearSelection();
        }

        /// <summary>
        /// For assembly types, the elements are the members of every selected assembly; Union drops
        /// elements that repeat. For other types, the user picks the elements directly. Every
        /// package found among them is cleared within one VMTransaction.
        /// </summary>
        public static void ClearPackages(PackageType PackageType)
        {
            List<Element> Elements = new List<Element>();

            if (PackageType.IsAssembly)
            {
                List<AssemblyInstance> Assemblies = SelectionManager.GetAssemblies();
                foreach (AssemblyInstance Assembly in Assemblies)
                {
                    Elements = Elements.Union(Assembly.GetElements()).ToList();
                }
            }
            else
            {
                Elements = SelectionManager.GetElements("SELECT " + PackageType + " ELEMENTS");
            }

            if (Elements.Count < 1)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);

                return;
            }

            List<Package> Packages = Package.GetPackagesFromElements(PackageType, Elements);
            if (Packages.Count < 1)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);

                return;
            }

            using (VMTransaction VMTransaction = new VMTransaction("CLEAR " + PackageType, false))
            {
                foreach (Package Package in Packages)
                {
                    Package.Clear();
                }
                VMTransaction.Commit();
            }
        }

        /// <summary>
        /// Looks up every package named by the selected elements' parameters and skips names that
        /// resolve to nothing. The whole selection is then passed to RemoveElements on each package
        /// found, not just the elements carrying that package's name.
        /// </summary>
        public static void RemoveFromPackage(PackageType PackageType)
        {
            WELVANORDatabase Database = WELVANORDatabase.GetVDCDatabase();
            if (Database == null)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID DATABASE", true);
                return;
            }

            List<Element> Elements = SelectionManager.GetElements("SELECT ELEMENTS TO REMOVE");
            if (Elements.Count < 1)
            {
                return;
            }

            List<string> PackageNames = GetPackageNamesFromElements(Elements, PackageType);
            if (PackageNames.Count < 1)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            List<Package> Packages = new List<Package>();
            foreach (string PackageName in PackageNames)
            {
                Package Package = Package.GetFromNumber(PackageType, PackageName);
                if (Package != null)
                {
                    Packages.Add(Package);
                }
            }

            if (Packages.Count < 1)
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID SELECTION", true);
                return;
            }

            using (VMTransaction VMTransaction = new VMTransaction("REMOVE FROM ASSEMBLY", false))
            {
                foreach (Package Package in Packages)
                {
                    Package.RemoveElements(Elements);
                }

                VMTransaction.Commit();
            }

            SelectionManager.ClearSelection();
        }

        /// <summary>
        /// An empty CustomData setting makes this a no-op. The literal setting "SPOOL NAME" writes
        /// the spool name. Any other value is looked up with WELVANORCustomData.FromName; if that
        /// gives null, SetCustomDataString does nothing.
        /// </summary>
        public static void UpdateSpoolNameAndCustomData(PackageType PackageType, string Value, List<Element> Elements)
        {
            string CustomDataName = Properties.PackageSettings.Default.CustomData;
            if (string.IsNullOrEmpty(CustomDataName))
            {
                return;
            }

            if (CustomDataName == "SPOOL NAME")
            {
                SetFabSpoolName(Elements, Value);
            }
            else
            {
                WELVANORCustomData CustomData = WELVANORCustomData.FromName(Properties.PackageSettings.Default.CustomData);
                SetCustomDataString(Elements, CustomData, Value);
            }
        }

        /// <summary>
        /// Returns the distinct, non-blank values of the type's package parameter, in the order
        /// first met. Null, invalid and parameterless elements contribute nothing.
        /// </summary>
        public static List<string> GetPackageNamesFromElements(List<Element> Elements, PackageType PackageType)
        {
            List<string> PackageNames = new List<string>();

            if (!PackageType.IsAssembly)
            {
                foreach (Element Element in Elements)
                {
                    if (Element != null && Element.IsValidObject)
                    {
                        if (PackageType.GetParameterForElement(Element) is Parameter Parameter)
                        {
                            string PackageName = Parameter.GetStringValue();
                            if (!string.IsNullOrWhiteSpace(PackageName) && !PackageNames.Contains(PackageName))
                            {
                                PackageNames.Add(PackageName);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Element Element in Elements)
                {
                    if (Element != null && Element.IsValidObject)
                    {
                        if (PackageType.GetParameterForElement(Element) is Parameter Parameter)
                        {
                            string PackageName = Parameter.GetStringValue();
                            if (!string.IsNullOrWhiteSpace(PackageName) && !PackageNames.Contains(PackageName))
                            {
                                PackageNames.Add(PackageName);
                            }
                        }
                    }
                }
            }

            return PackageNames;
        }

        /// <summary>
        /// The type starts from the assembly settings and may be changed in the dialog. Packages
        /// are taken from the members of the selected assemblies for assembly types, and from
        /// SelectionManager.GetPackagedElements otherwise.
        /// </summary>
        public static void RenumberAssemblies()
        {
            PackageType PackageType = new PackageType(Properties.AssemblySettings.Default.AssemblyType);
            RenumberPackagesWindow Dialog = new RenumberPackagesWindow(PackageType, "RENUMBER");
            if (Dialog.Window.ClosedWithX)
            {
                return;
            }

            string StartingPackageName = Dialog.StartingNumberBox.Text;
            PackageType = Dialog.PackageType;

            // IsNullOrWhiteSpace rejects a name made only of spaces before NamingUtils sees it.
            if (string.IsNullOrWhiteSpace(StartingPackageName) || !NamingUtils.IsValidName(StartingPackageName))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VALUE", true);
                return;
            }

            List<Package> Packages = new List<Package>();
            if (PackageType.IsAssembly)
            {
                List<AssemblyInstance> Assemblies = SelectionManager.GetAssemblies();
                List<Element> Elements = new List<Element>();

                foreach (AssemblyInstance Assembly in Assemblies)
                {
                    Elements = Elements.Union(Assembly.GetElements()).ToList();
                }

                Packages = Package.GetPackagesFromElements(PackageType, Elements);
            }
            else
            {
                Packages = SelectionManager.GetPackagedElements(PackageType);
            }

            // Names are handed out in the list's order. Starting from "A1" with three packages,
            // they become A1, A2 and A3, and NextPackage is left at "A4".
            NextPackage = StartingPackageName;
            using (VMTransaction VMTransaction = new VMTransaction("RENUMBER " + PackageType, false))
            {
                foreach (Package Package in Packages)
                {
                    Package.ReNumber(NextPackage);
                    IncrementNextPackage();
                }

                VMTransaction.Commit();
            }
        }

        /// <summary>
        /// Uses the package settings for the default type. Packages always come from
        /// SelectionManager.GetPackagedElements, even when the dialog picks an assembly type.
        /// </summary>
        public static void RenumberPackages()
        {
            PackageType PackageType = new PackageType(Properties.PackageSettings.Default.PackageType);
            RenumberPackagesWindow Dialog = new RenumberPackagesWindow(PackageType, "RENUMBER");
            if (Dialog.Window.ClosedWithX)
            {
                return;
            }

            string StartingPackageName = Dialog.StartingNumberBox.Text;
            PackageType = Dialog.PackageType;

            if (string.IsNullOrWhiteSpace(StartingPackageName) || !NamingUtils.IsValidName(StartingPackageName))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID VALUE", true);
                return;
            }

            List<Package> Packages = SelectionManager.GetPackagedElements(PackageType);

            // Numbering works as in RenumberAssemblies: each package takes the current
            // NextPackage, then the name advances by one.
            NextPackage = StartingPackageName;
            using (VMTransaction VMTransaction = new VMTransaction("RENUMBER " + PackageType, false))
            {
                foreach (Package Package in Packages)
                {
                    Package.ReNumber(NextPackage);
                    IncrementNextPackage();
                }

                VMTransaction.Commit();
            }
        }
    }
}

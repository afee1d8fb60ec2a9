/*
 * Models one package, made of a number, a package type and its Revit elements. Membership is held
 * either as an assembly instance or as the number written into each element's package parameter,
 * chosen by the type's IsAssembly flag. Packages come from the static factories: CreateFromPath
 * and CreateFromSelection filter their input, then run the private Create step inside a
 * transaction group, while GetFromNumber rebuilds a package from the elements whose parameter
 * equals a number. The instance methods that change membership or the number open no transaction
 * themselves, so a caller needs one active, as Revit requires for model changes.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WELVANOR
{
	public class Package
	{
		public string Number { get; set; }
		public PackageType PackageType { get; set; }
		public List<Element> Elements { get; set; }

		public AssemblyInstance AssemblyInstance { get; set; }

		/// <summary>
		/// Private so that packages come only from the static factories, which fill Number,
		/// PackageType and Elements before use.
		/// </summary>
		private Package()
		{
		}

		/// <summary>
		/// For assembly types the elements become a new assembly. Otherwise Number is written into
		/// each element's package parameter, elements without that parameter are dropped from
		/// Elements, and the shared next-number counter is advanced. Both paths then refresh spool
		/// data and view overrides for the resulting members.
		/// </summary>
		private void Create()
		{
			if (PackageType.IsAssembly)
			{
				AssemblyInstance = PackageMethods.CreateAssembly(Elements);
			}
			else
			{
				List<Element> NewElements = new List<Element>();
				foreach (Element Element in Elements)
				{
					Parameter Parameter = PackageType.GetParameterForElement(Element);
					if (Parameter != null)
					{
						Parameter.Set(Number);
						NewElements.Add(Element);
					}
				}

				Elements = NewElements;
				PackageMethods.IncrementNextPackage();
			}

			PackageMethods.UpdateSpoolNameAndCustomData(PackageType, Number, Elements);
			SetGraphicalOverrides();
		}

		public void AddElements(List<Element> NewElements)
		{
			// Find elements that are not already in package
			NewElements = NewElements.Where(x => !Elements.Any(y => y.Id == x.Id)).ToList();

			if (PackageType.IsAssembly)
			{
				// Remove from other assemblies
				foreach (Element NewElement in NewElements)
				{
					// An element carries a single AssemblyInstanceId, so it is first taken out of
					// the assembly it is in before joining this package's assembly.
					if (NewElement.AssemblyInstanceId != ElementId.InvalidElementId)
					{
						AssemblyInstance Assembly =
							VMREVIT.Document.GetElement(NewElement.AssemblyInstanceId) as AssemblyInstance;
						Assembly.RemoveMemberIds(new[] {NewElement.Id});
					}
				}

				List<ElementId> ElementIds = NewElements.Select(x => x.Id).ToList();
				// Skips AddMemberIds when every incoming element was already a member and the
				// filtered list is empty.
				if (ElementIds.Any())
				{
					AssemblyInstance.AddMemberIds(ElementIds);
				}
			}
			else
			{
				foreach (Element NewElement in NewElements)
				{
					Parameter Parameter = PackageType.GetParameterForElement(NewElement);
					if (Parameter != null)
					{
						Parameter.Set(Number);
					}
				}
			}

			// Add to Package Elements
			Elements = Elements.Union(NewElements).ToList();
			PackageMethods.UpdateSpoolNameAndCustomData(PackageType, Number, Elements);
			SetGraphicalOverrides();
		}

		/// <summary>
		/// Only elements already in the package are processed, and the rest are ignored. Spool data
		/// is reset with an empty number for the removed elements only, and their view overrides
		/// are cleared before Elements drops them.
		/// </summary>
		public void RemoveElements(List<Element> ElementsToRemove)
		{
			// Find the elements in the list that are also in the package
			ElementsToRemove = ElementsToRemove.Where(x => Contains(x)).ToList();
			if (!PackageType.IsAssembly)
			{
				foreach (Element ElementToRemove in ElementsToRemove)
				{
					Parameter Parameter = PackageType.GetParameterForElement(ElementToRemove);
					if (Parameter != null)
					{
						string StringValue = VMParameters.GetStringValue(Parameter);
						// Blank values are left untouched, so elements that never carried a number
						// are not written to.
						if (!string.IsNullOrWhiteSpace(StringValue))
						{
							Parameter.Set("");
						}
					}
				}
			}
			else
			{
				AssemblyInstance.RemoveMemberIds(ElementsToRemove.Select(x => x.Id).ToList());
			}

			PackageMethods.UpdateSpoolNameAndCustomData(PackageType, "", ElementsToRemove);
			ViewMethods.ClearElementOverridesForActiveView(ElementsToRemove);
			foreach (Element ElementToRemove in ElementsToRemove)
			{
				// Filtered by Id, matching how Contains picked the elements to remove.
				Elements = Elements.Where(x => x.Id != ElementToRemove.Id).ToList();
			}
		}

		/// <summary>
		/// Empties the package by blanking parameter numbers or disassembling the assembly. It then
		/// resets spool data and overrides for the former members before Elements and
		/// AssemblyInstance are emptied.
		/// </summary>
		public void Clear()
		{
			if (!PackageType.IsAssembly)
			{
				foreach (Element Element in Elements)
				{
					Parameter Parameter = PackageType.GetParameterForElement(Element);
					if (Parameter != null)
					{
						string StringValue = VMParameters.GetStringValue(Parameter);
						if (!string.IsNullOrWhiteSpace(StringValue))
						{
							Parameter.Set("");
						}
					}
				}
			}
			else
			{
				AssemblyInstance.Disassemble();
			}

			PackageMethods.UpdateSpoolNameAndCustomData(PackageType, "", Elements);
			ViewMethods.ClearElementOverridesForActiveView(Elements);
			Elements = new List<Element>();
			AssemblyInstance = null;
		}

		/// <summary>
		/// Takes the next number, keeps only valid elements and drops those already packaged. It
		/// then applies ExcludeEndCouplings and IncludeTaps in that order, so taps added afterwards
		/// are never checked for coupling removal.
		/// </summary>
		public static Package CreateFromPath(PackageType NewPackageType, List<Element> NewElements, WELVANORDatabase DB)
		{
			Package NewPackage = new Package();
			NewPackage.Number = PackageMethods.NextPackage;
			NewPackage.PackageType = NewPackageType;
			NewPackage.Elements = NewElements.Where(x => x.IsValidObject).ToList();
			NewPackage.RemovePackagedElementsFromPath();
			if (Properties.PackageSettings.Default.ExcludeEndCouplings)
			{
				NewPackage.RemoveEndCouplings();
			}

			if (Properties.PackageSettings.Default.IncludeTaps)
			{
				NewPackage.AddTaps();
			}

			// Create and the naming step run in separate transactions, and Assimilate merges them
			// into one undo entry.
			using (TransactionGroup tg = new TransactionGroup(VMREVIT.Document, "PICK " + NewPackage.PackageType))
			{
				tg.Start();
				using (Transaction T = new Transaction(VMREVIT.Document))
				{
					T.Start("PICK " + NewPackage.PackageType);
					// Refreshes the document before the package is built from the path elements.
					VMREVIT.Document.Regenerate();
					NewPackage.Create();
					T.Commit();
					if (NewPackage.PackageType.IsAssembly)
					{
						using (Transaction Q = new Transaction(VMREVIT.Document))
						{
							Q.Start("NAME " + NewPackage.PackageType);
							// After SetName runs in its own committed transaction, Number is
							// replaced by the assembly type name, so later renames and lookups use
							// that name.
							PackageMethods.SetName(NewPackage.AssemblyInstance);
							NewPackage.Number = NewPackage.AssemblyInstance.AssemblyTypeName;
							Q.Commit();
						}
					}
				}

				tg.Assimilate();
			}

			return NewPackage;
		}

		/// <summary>
		/// Works like CreateFromPath but has no packaged-element filter, no coupling or tap
		/// handling and no regenerate. Apart from dropping invalid elements, the selection is used
		/// as given.
		/// </summary>
		public static Package CreateFromSelection(PackageType NewPackageType, List<Element> NewElements,
			WELVANORDatabase DB)
		{
			Package NewPackage = new Package();
			NewPackage.Number = PackageMethods.NextPackage;
			NewPackage.PackageType = NewPackageType;
			NewPackage.Elements = NewElements.Where(x => x.IsValidObject).ToList();
			using (TransactionGroup tg = new TransactionGroup(VMREVIT.Document, "SET " + NewPackage.PackageType))
			{
				tg.Start();
				using (Transaction T = new Transaction(VMREVIT.Document))
				{
					T.Start("SET " + NewPackage.PackageType.Name);
					NewPackage.Create();
					T.Commit();
					if (NewPackage.PackageType.IsAssembly)
					{
						using (Transaction Q = new Transaction(VMREVIT.Document))
						{
							Q.Start("NAME " + NewPackage.PackageType.Name);
							PackageMethods.SetName(NewPackage.AssemblyInstance);
							NewPackage.Number = NewPackage.AssemblyInstance.AssemblyTypeName;
							Q.Commit();
						}
					}
				}

				tg.Assimilate();
			}

			return NewPackage;
		}

		/// <summary>
		/// Collects non-type elements whose package parameter equals NewName and keeps those whose
		/// category has no parent. Returns null when nothing matches. For assembly types the
		/// assembly is read from the first element only.
		/// </summary>
		public static Package GetFromNumber(PackageType NewPackageType, string NewName)
		{
			Package NewPackage = null;
			ElementId ParameterId = NewPackageType.GetParameterElementId();
			ParameterValueProvider Provider = new ParameterValueProvider(ParameterId);
			FilterStringRule Rule = new FilterStringRule(Provider, new FilterStringEquals(), NewName);
			ElementParameterFilter Filter = new ElementParameterFilter(Rule);
			List<Element> GottenElements = new FilteredElementCollector(VMREVIT.Document)
				.WherePasses(Filter).WhereElementIsNotElementType().ToElements()
				.Where(x => x.Category.Parent == null).ToList();
			if (GottenElements.Count > 0)
			{
				if (!NewPackageType.IsAssembly)
				{
					NewPackage = new Package();
					NewPackage.Number = NewName;
					NewPackage.PackageType = NewPackageType;
					NewPackage.Elements = GottenElements;
				}
				else
				{
					NewPackage = new Package();
					NewPackage.Number = NewName;
					NewPackage.PackageType = NewPackageType;
					NewPackage.Elements = GottenElements;
					ElementId AssemblyInstanceId = NewPackage.Elements.First().AssemblyInstanceId;
					AssemblyInstance AssemblyInstance =
						VMREVIT.Document.GetElement(AssemblyInstanceId) as AssemblyInstance;
					NewPackage.AssemblyInstance = AssemblyInstance;
				}
			}

			return NewPackage;
		}

		private void RemovePackagedElementsFromPath()
		{
			// Remove elements that are in assemblies, or already have assigned piecemarks
			if (PackageType.IsAssembly)
			{
				Elements = Elements.Where(x => x.AssemblyInstanceId == ElementId.InvalidElementId).ToList();
			}
			else
			{
				// Only an exact empty string counts as unassigned here, unlike the whitespace
				// check used when clearing.
				Elements = Elements.Where(x => VMParameters.GetStringValue(PackageType.GetParameterForElement(x)) == "")
					.ToList();
			}
		}

		/// <summary>
		/// Writes the new number to the assembly type name or to each element's parameter, then
		/// refreshes spool data and overrides. Membership is unchanged.
		/// </summary>
		public void ReNumber(string NewNumber)
		{
			Number = NewNumber;
			if (PackageType.IsAssembly)
			{
				AssemblyInstance.AssemblyTypeName = Number;
			}
			else
			{
				foreach (Element Element in Elements)
				{
					Parameter Parameter = PackageType.GetParameterForElement(Element);
					if (Parameter != null)
					{
						Parameter.Set(Number);
					}
				}
			}

			PackageMethods.UpdateSpoolNameAndCustomData(PackageType, Number, Elements);
			SetGraphicalOverrides();
		}

		public bool Contains(Element Element)
		{
			return Elements.Any(x => x.Id == Element.Id);
		}

		/// <summary>
		/// Appends the taps of fabrication parts in the package that are not already members. Taps
		/// are not checked for validity or for an existing package.
		/// </summary>
		private void AddTaps()
		{
			List<Element> NewElements = new List<Element>();
			foreach (Element Element in Elements)
			{
				if (Element is FabricationPart)
				{
					FabricationPart FabricationElement = Element as FabricationPart;
					List<FabricationPart> Taps = FabricationElement.GetTaps();
					foreach (FabricationPart Tap in Taps)
					{
						// Add tap if it is not already in the package
						if (!Elements.Any(x => x.Id == Tap.Id))
						{
							NewElements.Add(Tap);
						}
					}
				}
			}

			Elements = Elements.Concat(NewElements).ToList();
		}

		/// <summary>
		/// A coupling is removed at the first end that is either unconnected or joined to a
		/// fabrication part outside the path. Ends joined to non-fabrication elements or to path
		/// members are passed over. Example: a coupling between two path pipes is kept, while one
		/// with an open end connector is removed.
		/// </summary>
		private void RemoveEndCouplings()
		{
			List<Element> NewElements = new List<Element>();
			foreach (Element Element in Elements)
			{
				if (Element is FabricationPart)
				{
					FabricationPart FabricationElement = Element as FabricationPart;
					// Check if the element is a coupling
					if (FabricationElement.IsCoupling())
					{
						// Check first if the coupling is connected at both ends
						List<Connector> EndConnectors = FabricationElement.ConnectorManager.Connectors.GetEndConnectors();
						foreach (Connector Connector in EndConnectors)
						{
							if (Connector.IsConnected)
							{
								Element ConnectedElement = Connector.GetConnectedElement();
								// Only fabrication parts are checked against the path
								if (ConnectedElement == null || !(ConnectedElement is FabricationPart))
								{
									continue;
								}

								// Keep the coupling if the connected part is in the path, otherwise remove it
								FabricationPart ConnectedPart = ConnectedElement as FabricationPart;
								if (Elements.Any(x => x.Id == ConnectedPart.Id))
								{
									continue;
								}

								NewElements.Add(FabricationElement);
								// Break so a coupling is listed for removal at most once.
								break;
							}
							else
							{
								NewElements.Add(FabricationElement);
								break;
							}
						}
					}
				}
			}

			Elements = Elements.Except(NewElements).ToList();
		}

		/// <summary>
		/// Applies the saved line colour, fill colour and visibility to every current member.
		/// </summary>
		public void SetGraphicalOverrides()
		{
			ViewMethods.SetGraphicsOverride(Elements, Properties.PackageSettings.Default.OverrideLineColor,
				Properties.PackageSettings.Default.OverrideFillColor,
				Properties.PackageSettings.Default.OverrideVisibility);
		}

		/// <summary>
		/// Rebuilds a package for each name read from the given elements through GetFromNumber, and
		/// skips names that match no element.
		/// </summary>
		public static List<Package> GetPackagesFromElements(PackageType NewPackageType, List<Element> NewElements)
		{
			List<Package> NewPackages = new List<Package>();
			List<string> PackageNumbers = PackageMethods.GetPackageNamesFromElements(NewElements, NewPackageType);
			foreach (string PackageNumber in PackageNumbers)
			{
				Package NewPackage = Package.GetFromNumber(NewPackageType, PackageNumber);
				if (NewPackage != null)
				{
					NewPackages.Add(NewPackage);
				}
			}

			return NewPackages;
		}
	}
}

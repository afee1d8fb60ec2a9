/*
 * Maps a named package kind to the Revit parameter that holds its value. ASSEMBLY uses the
 * built-in assembly code, and PACKAGE, SUBPACKAGE and SUBASSEMBLY use fixed VMParameters entries.
 * Any other name uses a shared text parameter carrying the VM prefix. Static methods create such
 * parameters, find the valid ones in the document and list every name for pickers. Creation and
 * lookup derive the GUID from the prefixed name with the same call.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using MELRALOR.UI;
using System.Linq;
using System.Collections.Generic;

namespace WELVANOR
{
    public class PackageType
    {
        /// <summary>
        /// Three characters long, which GetVMPackageParameterNames removes with Substring(3).
        /// </summary>
        public static string VmPrefix = "VM ";

        public string Name { get; set; } = "";

        /// <summary>
        /// Computed once when the type is first used. Lookups accept only parameters bound to
        /// exactly this set.
        /// </summary>
        public static CategorySet Categories = VMParameters.GetSchedulableCategories(true);
        public static ForgeTypeId ForgeType = SpecTypeId.String.Text;

        public PackageType(string NewName) { Name = NewName; }
        public string ParameterName => VmPrefix + Name;
        // Prompts and transaction names join the type into text by its name.
        public override string ToString() => Name;

        public bool IsAssembly => Name == "ASSEMBLY";

        public ElementId GetParameterElementId()
        {
            if (IsAssembly) return new ElementId(BuiltInParameter.ELEM_ASSEMBLY_CODE_PARAM);
            if (Name == "PACKAGE") return VMParameters.VmPackage().GetParameterElement().Id;
            if (Name == "SUBASSEMBLY") return VMParameters.VmSubAssembly().GetParameterElement().Id;
            if (Name == "SUBPACKAGE") return VMParameters.VmSubPackage().GetParameterElement().Id;

            // For a custom name such as DUCT, this rebuilds the VMParameter for VM DUCT with the
            // GUID, type and categories used at creation.
            Guid guid = VMParameter.GenerateGUIDWithString(ParameterName);
            CategorySet cats = VMParameters.GetSchedulableCategories(true);
            VMParameter param = new VMParameter(ParameterName, guid, SpecTypeId.String.Text, cats, true);
            return param.GetParameterElement().Id;

        }

        public Parameter GetParameterForElement(Element Element)
        {
            if (IsAssembly) return Element.get_Parameter(BuiltInParameter.ELEM_ASSEMBLY_CODE_PARAM);
            if (Name == "PACKAGE") return VMParameters.VmPackage().GetParameterForElement(Element);
            if (Name == "SUBASSEMBLY") return VMParameters.VmSubAssembly().GetParameterForElement(Element);
            if (Name == "SUBPACKAGE") return VMParameters.VmSubPackage().GetParameterForElement(Element);

            Guid guid = VMParameter.GenerateGUIDWithString(ParameterName);
            CategorySet cats = VMParameters.GetSchedulableCategories(true);
            VMParameter param = new VMParameter(ParameterName, guid, SpecTypeId.String.Text, cats, true);
            return param.GetParameterForElement(Element);
        }

        public static void CreateCustomVMPackageParameter(string Name)
        {
            // Blank names, ASSEMBLY, names NamingUtils refuses and names whose prefixed form
            // already exists are all rejected. Callers pass the bare name.
            if (string.IsNullOrWhiteSpace(Name) || Name == "ASSEMBLY" || !NamingUtils.IsValidName(Name) || VMParameters.ParameterNameExists(VmPrefix + Name))
            {
                new MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, "INVALID NAME", true);
                return;
            }

            Name = VmPrefix + Name;

            Guid Guid = VMParameter.GenerateGUIDWithString(Name);
            VMParameter param = new VMParameter(Name, Guid, ForgeType, Categories, true);
            param.EnsureParameterExistsWithTransaction();
        }

        public static List<SharedParameterElement> GetVMCustomPackageParameterElements()
        {
            List<SharedParameterElement> Out = new List<SharedParameterElement>();

            List<SharedParameterElement> Elements = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().ToList();
            // This prefix match ignores case, but the GUID check below still has to pass.
            List<SharedParameterElement> VMElements = Elements.Where(x => x.Name.ToUpper().StartsWith(VmPrefix)).ToList();

            foreach (SharedParameterElement Element in VMElements)
            {
                Guid Guid = VMParameter.GenerateGUIDWithString(Element.Name);
                // Only parameters whose GUID equals the one derived from their own name are kept;
                // others sharing the prefix are skipped.
                if (Element.GuidValue == Guid)
                {
                    VMParameter param = new VMParameter(Element.Name, Guid, ForgeType, Categories, true);
                    CategorySet cats = param.GetAssignedCategories();
                    if (cats == null) continue;
                    // Sorting both id lists makes order irrelevant, but the sets must match
                    // exactly. A parameter bound to one extra category is rejected.
                    bool IsCorrectCategory = cats.Cast<Category>().Select(c => c.Id).OrderBy(id => id.Value).SequenceEqual(Categories.Cast<Category>().Select(c => c.Id).OrderBy(id => id.Value));
                    if (IsCorrectCategory) Out.Add(Element);
                }
            }

            return Out;
        }

        public static List<string> GetVMPackageParameterNames()
        {
            // The four built-in kinds come first in this order, followed by custom names with the
            // prefix removed, so VM DUCT is listed as DUCT.
            List<string> names = new List<string>
            {
                "PACKAGE", "SUBPACKAGE", "ASSEMBLY", "SUBASSEMBLY"
            };

            List<SharedParameterElement> Elements = GetVMCustomPackageParameterElements();

            foreach (SharedParameterElement Element in Elements)
            {
                string Name = Element.Name.StartsWith(VmPrefix) ? Element.Name.Substring(3) : Element.Name;
                names.Add(Name);
            }

            return names;
        }
    }
}

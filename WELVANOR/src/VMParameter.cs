/*
 * Describes one shared parameter by name, GUID, data type, required categories and editability,
 * and manages it in the Revit document reached through VMREVIT. Existence checks look for the GUID
 * among family parameters in a family document, or through the project's parameter binding map
 * otherwise. When the parameter is absent, its definition is written to a temporary
 * shared-parameter file and bound as an instance parameter to the categories, and the document's
 * shared-parameter file setting is then restored. Category checks compare the current binding with
 * the required set and rebind when one is missing. Static helpers derive repeatable GUIDs by
 * hashing an integer or string seed with SHA-256.
 */
namespace WELVANOR
{
    // Import Necessary Classes
    using System;
    using System.Linq;
    using System.IO;
    using System.Security.Cryptography;
    using Autodesk.Revit.DB;

    // Define Global Class
    public class VMParameter
    {
        // Define Constructor
        public VMParameter(string NewName, Guid NewGuid, ForgeTypeId NewParameterType, CategorySet NewCategories, bool NewModifiable)
        {
            Name = NewName;
            GUID = NewGuid;
            ParameterType = NewParameterType;
            Categories = NewCategories;
            Modifiable = NewModifiable;
        }

        // Define Properties
        public readonly string Name;
        public readonly Guid GUID;
        public readonly ForgeTypeId ParameterType;
        /// <summary>
        /// Required categories, used both to build the instance binding at creation and as the set
        /// the category checks compare against.
        /// </summary>
        public readonly CategorySet Categories;
        /// <summary>
        /// Sets UserModifiable directly and HideWhenNoValue inverted, so a non-modifiable parameter
        /// is hidden while it has no value.
        /// </summary>
        public readonly bool Modifiable;

        // Define Methods

        // Define Internal Methods

        private void CreateParameterDefinition()
        {
            // Prepare Helpful Variables
            string pathToSharedFile = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\" + VMREVIT.ProductName + "PARAMETERS.TXT";
            // Saved so the user's own shared-parameter file setting can be restored once the
            // temporary file has served its purpose.
            string orginalPath = VMREVIT.Document.Application.SharedParametersFilename;

            // Prepare Shared Parameter File
            FileStream fileStream1 = File.Create(pathToSharedFile);
            // File.Create truncates any existing file of that name, so the group created below
            // starts in an empty file; closing releases the handle before Revit opens it.
            fileStream1.Close();

            // Prepare Revit DB
            VMREVIT.Document.Application.SharedParametersFilename = pathToSharedFile;
            // Revit opens whichever file SharedParametersFilename names, so the setting must be
            // switched before this call.
            DefinitionFile defFile = VMREVIT.Document.Application.OpenSharedParameterFile();
            DefinitionGroup defGroup = defFile.Groups.Create(VMREVIT.ProductName);
            InstanceBinding instanceBinding = VMREVIT.Document.Application.Create.NewInstanceBinding(Categories);
            ExternalDefinitionCreationOptions defOptions = new ExternalDefinitionCreationOptions(Name, ParameterType);
            defOptions.GUID = GUID;
            defOptions.UserModifiable = Modifiable;
            defOptions.HideWhenNoValue = !Modifiable;
            defOptions.Description = Name;
            // The fixed GUID is what every lookup in this class matches on, so repeated runs
            // resolve to the same parameter regardless of its name.
            ExternalDefinition extDef = defGroup.Definitions.Create(defOptions) as ExternalDefinition;

            // Insert Revit Parameter
            VMREVIT.Document.ParameterBindings.Insert(extDef, instanceBinding, new ForgeTypeId(string.Empty));
            VMREVIT.Document.Regenerate();

            // Revert Original Shared Parameter File
            File.Delete(pathToSharedFile);
            VMREVIT.Document.Application.SharedParametersFilename = orginalPath;
        }

        // Define Public Methods

        public void EnsureParameterExists()
        {
            if (!SharedParameterExists())
            {
                // Create Parameter
                CreateParameterDefinition();
            }
        }
        /// <summary>
        /// Same as EnsureParameterExists but wraps creation in its own VMTransaction and commits
        /// it; the early return means no transaction is opened when the parameter is already
        /// present.
        /// </summary>
        public void EnsureParameterExistsWithTransaction()
        {
            if (SharedParameterExists())
            {
                return;
            }
            using (VMTransaction VMTrans = new VMTransaction("CREATE VM PARAMETER", false))
            {
                // Create Parameter
                CreateParameterDefinition();

                // Commit
                VMTrans.Commit();
            }
        }
        /// <summary>
        /// Matches by GUID, not name, so a same-named parameter with a different GUID counts as
        /// missing.
        /// </summary>
        public bool SharedParameterExists()
        {
            if (VMREVIT.Document.IsFamilyDocument)
            {
                // Family documents hold parameters in the FamilyManager; shared ones resolve by Id
                // to a SharedParameterElement, while other family parameters fail the type test
                // and are skipped.
                foreach (FamilyParameter fParameter in VMREVIT.Document.FamilyManager.Parameters)
                {
                    Element element = VMREVIT.Document.GetElement(fParameter.Id);
                    if (element is SharedParameterElement)
                    {
                        SharedParameterElement sharedParameterElement = element as SharedParameterElement;
                        if (sharedParameterElement.GuidValue == GUID)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                BindingMap bindingMap = VMREVIT.Document.ParameterBindings;
                // In a project only bound parameters are visited, so a shared parameter element
                // that exists without a binding yields false here.
                DefinitionBindingMapIterator iterator = bindingMap.ForwardIterator();
                while (iterator.MoveNext())
                {
                    Autodesk.Revit.DB.InternalDefinition definition = iterator.Key as Autodesk.Revit.DB.InternalDefinition;
                    Element element = VMREVIT.Document.GetElement(definition.Id);
                    if (element is SharedParameterElement)
                    {
                        SharedParameterElement sharedParameterElement = element as SharedParameterElement;
                        if (sharedParameterElement.GuidValue == GUID)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public void EnsureRequiredParameterCategories()
        {
            // Prepare Helpful Variables
            CategorySet currentCats = GetAssignedCategories();

            // Check Parameter Has Required Categories
            foreach (Category cCategory in this.Categories)
            {
                // On the first missing category the binding is rebuilt from the whole required set
                // and the method returns, since one ReInsert covers every category. Example:
                // required {Walls, Doors}, bound {Walls}; Doors is missing, so the binding becomes
                // {Walls, Doors}.
                if (!currentCats.Contains(cCategory))
                {
                    // Include Category In Parameter
                    try
                    {
                        // Cache
                        SharedParameterElement? sPEle = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().Where((SharedParameterElement e) => { return e.GuidValue == this.GUID; }).FirstOrDefault();

                        // If no element carries the GUID, nothing is rebound and the loop moves on
                        // to the next missing category, repeating the lookup.
                        if (sPEle != null)
                        {
                            InstanceBinding? cBinding = VMREVIT.Document.Application.Create.NewInstanceBinding(this.Categories) as InstanceBinding;
                            Autodesk.Revit.DB.InternalDefinition internalDef = sPEle.GetDefinition();
                            bool success = VMREVIT.Document.ParameterBindings.ReInsert(internalDef, cBinding);
                            return;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Read-only counterpart of EnsureRequiredParameterCategories; extra bound categories do
        /// not make it false, and an empty required set returns true.
        /// </summary>
        public bool ParameterCategoriesAreValid()
        {
            // Prepare Helpful Variables
            CategorySet currentCats = GetAssignedCategories();

            // Check Parameter Has Required Categories
            foreach (Category cCategory in this.Categories)
            {
                if (!currentCats.Contains(cCategory))
                {
                    return false;
                }
            }
            return true;
        }

        public Parameter GetParameterForElement(Element Element)
        {
            // Null or deleted elements return null rather than reaching get_Parameter.
            if (Element == null || !Element.IsValidObject)
            {
                return null;
            }
            return Element.get_Parameter(GUID);
        }
        public SharedParameterElement GetParameterElement()
        {
            // Returns the first element whose GUID matches, or null when none does.
            SharedParameterElement sPEle = new FilteredElementCollector(VMREVIT.Document).OfClass(typeof(SharedParameterElement)).Cast<SharedParameterElement>().Where((SharedParameterElement e) => { return e.GuidValue == this.GUID; }).FirstOrDefault();
            return sPEle;
        }
        public CategorySet GetAssignedCategories()
        {
            DefinitionBindingMapIterator definitionBindingMapIterator = (VMREVIT.Document.ParameterBindings).ForwardIterator();
            while (definitionBindingMapIterator.MoveNext())
            {
                InternalDefinition iDef = (InternalDefinition)definitionBindingMapIterator.Key;
                ElementBinding elementBinding = (ElementBinding)definitionBindingMapIterator.Current;
                SharedParameterElement sParameterElement = VMREVIT.Document.GetElement(iDef.Id) as SharedParameterElement;
                if (sParameterElement != null && sParameterElement.GuidValue == GUID)
                {
                    // Returns the categories of the first binding whose definition resolves to
                    // this GUID.
                    return elementBinding.Categories;
                }
            }
            // An unbound parameter yields an empty set, so every required category counts as
            // missing in the checks above.
            return new CategorySet();
        }
        public static string GetCustomDataNamePrefix()
        {
            return "VM CD ";
        }

        // Define Static Methods
        public static Guid GenerateGUIDWithInt(int Seed)
        {
            // Convert INT
            byte[] Bytes = BitConverter.GetBytes(Seed);

            // Generate GUID
            using (SHA256 sha256 = SHA256.Create())
            {
                // Compute Hash From Bytes
                byte[] hashBytes = sha256.ComputeHash(Bytes);

                // Make Sure To Take Only The First 16 Bytes
                byte[] guidBytes = new byte[16];
                // SHA-256 gives 32 bytes and the Guid constructor needs exactly 16, so the first
                // half of the hash is used.
                Array.Copy(hashBytes, guidBytes, 16);

                // Create GUID
                return new Guid(guidBytes);
            }
        }
        public static Guid GenerateGUIDWithString(string Seed)
        {
            // Convert String To Byte
            byte[] Bytes = System.Text.Encoding.UTF8.GetBytes(Seed);

            // Generate GUID
            using (SHA256 sha256 = SHA256.Create())
            {
                // Compute Hash From Bytes
                byte[] hashBytes = sha256.ComputeHash(Bytes);

                // Make Sure To Take Only The First 16 Bytes
                byte[] guidBytes = new byte[16];
                Array.Copy(hashBytes, guidBytes, 16);

                // Create GUID
                return new Guid(guidBytes);
            }
        }
    }
}

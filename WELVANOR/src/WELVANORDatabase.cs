/*
 * Keeps one settings database per fabrication configuration, written as a single binary file named
 * after the configuration GUID. The database holds services with their hanger, opening, tag,
 * assembly and graphic specs, plus global graphic overrides, a multi-service hanger spec and
 * custom tag definitions. GetVDCDatabase reads that file for the active document, or builds
 * defaults when there is none, and Deserialize reconciles the loaded services and overrides with
 * the current configuration. Most getters look up a part's service by id, pick a spec by shape,
 * category or orientation, and return a copy whose values have been passed through InchOrMMToFeet.
 * Custom tag definitions stay index-aligned with twelve custom tag spec lists on every service,
 * and the setters grow, shrink and resize those lists together.
 */
using Autodesk.Revit.DB;
using MELRALOR;
using MELRALOR.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using System.Windows.Forms;
using System.IO;

namespace WELVANOR
{
    /// <summary>
    /// BinaryFormatter writes the whole object graph of this class, including each auto-property's
    /// backing field. Field initializers and constructors do not run when an instance is read back,
    /// which is why OnDeserialized exists.
    /// </summary>
    [Serializable]
    public class WELVANORDatabase
    {
        #region EVARIABLES
        /// <summary>
        /// Used only by Deserialize. It resolves each type name found in the stream and refuses to
        /// build any type outside the set that IsDatabaseType allows.
        /// </summary>
        private sealed class VersionIndependentBinder : SerializationBinder
        {
            /// <summary>
            /// The names come from the stream. Because Serialize writes with
            /// FormatterAssemblyStyle.Simple, the assembly name carries no version, so the joined
            /// name resolves against whatever build of the assembly is loaded now. When
            /// Type.GetType finds nothing it returns null, IsDatabaseType rejects that, and the
            /// SerializationException ends up in Deserialize's catch block.
            /// </summary>
            public override Type BindToType(string AssemblyName, string TypeName)
            {
                //Get the Type object to be returned.
                Type toReturnObjType = null;

                //Get the type of the object being deserialized and read it from the 
                // AssemblyQualifiedName property of Type to support serialization binding
                //to the version independent by not including version, culture and 
                //PublicKeyToken in the name.
                string corlibAssemblyQualifiedTypeName = String.Format("{0}, {1}", TypeName, AssemblyName);

                //Load the Type object being returned
                toReturnObjType = Type.GetType(corlibAssemblyQualifiedTypeName);

                //Only the database's own types, and lists of them, are read from a file; any other
                //type stops the read before it is built.
                if (!IsDatabaseType(toReturnObjType)) throw new SerializationException($"{TypeName} IS NOT A VM DATABASE TYPE");

                return toReturnObjType;
            }
            /// <summary>
            /// Accepts primitives, string, and any type declared in this class's own assembly.
            /// Arrays are accepted when their element type is accepted, and a generic type is
            /// accepted only when it is List&lt;T&gt; with an accepted T. For example,
            /// List&lt;List&lt;string&gt;&gt; passes, but Dictionary&lt;string,int&gt; fails
            /// because its definition is not List&lt;&gt;.
            /// </summary>
            private static bool IsDatabaseType(Type Type)
            {
                if (Type == null) return false;
                if (Type.IsArray) return IsDatabaseType(Type.GetElementType());
                // Other generic definitions, such as HashSet<> or Dictionary<,>, fail here even
                // when their arguments would pass.
                if (Type.IsGenericType) return Type.GetGenericTypeDefinition() == typeof(List<>) && IsDatabaseType(Type.GetGenericArguments()[0]);
                return Type.IsPrimitive || Type == typeof(string) || Type.Assembly == typeof(WELVANORDatabase).Assembly;
            }
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// A user-named custom tag. Its position in CustomTagDefinitions is the index used for each
        /// service's custom tag spec lists and for numeric tags in GetTagSpec.
        /// </summary>
        [Serializable]
        public class WELVANORCustomTagDefinition
        {
            private string _Name = "CUSTOM";
            public string Name
            {
                get => _Name;
                // A name that is blank or rejected by NamingUtils.IsValidName falls back to
                // "CUSTOM" instead of throwing. An accepted name is stored upper-cased, so
                // "Supply" becomes "SUPPLY".
                set
                {
                    if (!string.IsNullOrWhiteSpace(value) && NamingUtils.IsValidName(value))
                    {
                        _Name = value.ToUpper();
                    }
                    else
                    {
                        _Name = "CUSTOM";
                    }
                }
            }
        }

        /// <summary>
        /// Every database file lives directly in this folder. RemoveTempDB and ClearDatabaseFolder
        /// work on the same folder.
        /// </summary>
        public static readonly string FolderPath = Path.Combine(VMREVIT.FolderPath, "DATABASES");
        /// <summary>
        /// Set only by the constructor, from the configuration GUID in upper case. Load compares it
        /// to decide whether a chosen file belongs to the current configuration.
        /// </summary>
        public readonly string GUID = "";
        /// <summary>
        /// Becomes "METRIC" only when the configuration's unit system is Metric; any other unit
        /// system keeps "IMPERIAL".
        /// </summary>
        public readonly string Units = "IMPERIAL";
        public bool ShowAllServices { get; set; } = true;
        /// <summary>
        /// The initializer reads the active document's fabrication configuration when a new
        /// instance is built. It does not run when a file is read back, so Deserialize reconciles
        /// the list afterwards instead.
        /// </summary>
        public List<VMRDBService> Services { get; set; } = GetConfigServices();
        /// <summary>
        /// Holds one spec per service type from WELVANORServiceType.GetServiceTypes. GetGraphicSpec
        /// uses an entry only when it is active.
        /// </summary>
        public List<WELVANORGraphicSpec> GraphicOverrides { get; set; } = GetConfigGraphicOverrides();
        public WELVANORHangerSpec MultiservieceHangerSpec { get; set; } = new WELVANORHangerSpec();
        /// <summary>
        /// The maximum is twelve entries, enforced in CreateNewCustomTagDefinition. The count must
        /// match the length of every service's custom tag spec lists; SyncCustomTagDefinitions
        /// restores that match for any list where it is lost.
        /// </summary>
        public List<WELVANORCustomTagDefinition> CustomTagDefinitions { get; set; } = new List<WELVANORCustomTagDefinition>();
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Private, so new databases come only from GetVDCDatabase, or from Deserialize when a file
        /// cannot be read and CreateNew is true.
        /// </summary>
        private WELVANORDatabase(FabricationConfigurationInfo Info)
        {
            GUID = Info.GUID.ToString().ToUpper();
            if (Info.UnitSystem == UnitSystem.Metric) Units = "METRIC";
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Gives this configuration's own file, FolderPath plus the GUID and ".VMD". It is the same
        /// name GetVDCDatabase looks for, so Load writes where the next GetVDCDatabase call will
        /// read.
        /// </summary>
        public string GetFilePath() => Path.Combine(FolderPath, $"{GUID}.VMD");
        /// <summary>
        /// Returns null when the document has no fabrication configuration, when the configuration
        /// name is empty, or when no configuration info is available. Otherwise it returns the
        /// stored database if the GUID-named file exists, or a fresh default database if it does
        /// not. Nothing is written to disk here.
        /// </summary>
        public static WELVANORDatabase GetVDCDatabase()
        {
            FabricationConfiguration Config = VMREVIT.Document.FabConfig();
            if (Config != null && !string.IsNullOrEmpty(Config.Name))
            {
                FabricationConfigurationInfo Info = Config.GetFabricationConfigurationInfo();
                if (Info != null)
                {
                    string FilePath = "";
                    FilePath = Path.Combine(FolderPath, $"{Info.GUID.ToString().ToUpper()}.VMD");
                    if (VdcDatabaseExists(FilePath))
                    {
                        // CreateNew is true, so an unreadable file produces a message and a
                        // default database rather than null.
                        return Deserialize(FilePath, true);
                    }
                    else
                    {
                        return new WELVANORDatabase(Info);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Deletes only the fixed TEMPDB.VMD name in the database folder; when that file is absent,
        /// nothing happens.
        /// </summary>
        public static void RemoveTempDB()
        {
            string FilePath = Path.Combine(FolderPath, "TEMPDB.VMD");
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
        private static bool VdcDatabaseExists(string FilePath)
        {
            if (File.Exists(FilePath)) return true;
            return false;
        }
        /// <summary>
        /// Builds one VMRDBService from each service id in the current configuration and sorts the
        /// result by Name. Deserialize compares the stored list against this list.
        /// </summary>
        public static List<VMRDBService> GetConfigServices()
        {
            IList<FabricationService> FabConfigServices = VMREVIT.Document.FabConfig().GetAllServices();
            List<VMRDBService> VMREVITServices = new List<VMRDBService>();
            foreach (FabricationService Service in FabConfigServices)
            {
                VMRDBService Svc = new VMRDBService(Service.ServiceId);
                VMREVITServices.Add(Svc);
            }
            return VMREVITServices.OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Builds one graphic spec per service type and sorts by the name of each spec's service
        /// type. Deserialize re-applies the same ordering after merging.
        /// </summary>
        public static List<WELVANORGraphicSpec> GetConfigGraphicOverrides()
        {
            List<WELVANORServiceType> Types = WELVANORServiceType.GetServiceTypes();
            List<WELVANORGraphicSpec> Profiles = new List<WELVANORGraphicSpec>();
            foreach (WELVANORServiceType Type in Types)
            {
                WELVANORGraphicSpec Profile = new WELVANORGraphicSpec(Type.ID);
                Profiles.Add(new WELVANORGraphicSpec(Type.ID));
            }
            return Profiles.OrderBy(x => new WELVANORServiceType(x.ServiceTypeID).GetName()).ToList();
        }
        /// <summary>
        /// Creates the parent folder when it is missing. File.Create replaces any file that already
        /// exists at the path. The object graph is written without the binder, in Simple assembly
        /// style, so version numbers are left out of type names.
        /// </summary>
        public void Serialize(string Path)
        {
            FileInfo file = new FileInfo(Path);
            string parent = file.Directory.FullName;
            System.IO.Directory.CreateDirectory(parent);
            FileStream FileStream = File.Create(Path);
            BinaryFormatter Formatter = new BinaryFormatter();
            Formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
            Formatter.Serialize(FileStream, this);
            FileStream.Close();
        }
        /// <summary>
        /// Set CreateNew to true to get a default database for the current configuration when the
        /// file cannot be read. Set it to false to get null in that case, which Load uses to show
        /// its own message.
        /// </summary>
        public static WELVANORDatabase Deserialize(string Path, bool CreateNew)
        {
            FileStream FileStream = File.Open(Path, FileMode.Open);
            BinaryFormatter Formatter = new BinaryFormatter();
            Formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
            Formatter.Binder = new VersionIndependentBinder();
            // The configuration info is read before the try block so the fallback database in the
            // catch block can be built from it.
            FabricationConfiguration Config = VMREVIT.Document.FabConfig();
            FabricationConfigurationInfo Info = Config.GetFabricationConfigurationInfo();

            try
            {
                WELVANORDatabase DiskDB = (WELVANORDatabase)Formatter.Deserialize(FileStream);

                //Check Services
                List<VMRDBService> ConfigServices = GetConfigServices();
                // Reconciling services uses the list's Contains, which relies on VMRDBService's
                // own equality. Stored services missing from the configuration are dropped, and
                // configuration services missing from the file are added with defaults. Services
                // present in both keep their stored settings.
                List<VMRDBService> ServicesToRemove = DiskDB.Services.Where(x => !ConfigServices.Contains(x)).ToList();
                ServicesToRemove.ForEach(x => DiskDB.Services.Remove(x));
                List<VMRDBService> ServicesToAdd = ConfigServices.Where(x => !DiskDB.Services.Contains(x)).ToList();
                // Added services are appended at the end, so unlike GetConfigServices the merged
                // list is not re-sorted by name.
                ServicesToAdd.ForEach(x => DiskDB.Services.Add(x));

                //Check Overrides
                List<WELVANORGraphicSpec> ConfigGraphicsOverrides = GetConfigGraphicOverrides();
                // The same reconciliation is applied to the graphic overrides, matched by
                // WELVANORGraphicSpec's own equality.
                List<WELVANORGraphicSpec> OverridesToRemove = DiskDB.GraphicOverrides.Where(x => !ConfigGraphicsOverrides.Contains(x)).ToList();
                OverridesToRemove.ForEach(x => DiskDB.GraphicOverrides.Remove(x));
                List<WELVANORGraphicSpec> OverridesToAdd = ConfigGraphicsOverrides.Where(x => !DiskDB.GraphicOverrides.Contains(x)).ToList();
                OverridesToAdd.ForEach(x => DiskDB.GraphicOverrides.Add(x));
                // The list is re-sorted by service type name, so appended overrides take their
                // place in the same order that GetConfigGraphicOverrides gives.
                DiskDB.GraphicOverrides = DiskDB.GraphicOverrides.OrderBy(x => new WELVANORServiceType(x.ServiceTypeID).GetName()).ToList();

                return DiskDB;
            }
            catch (Exception)
            {
                // Any exception from reading or merging ends up here, including a type rejected by
                // VersionIndependentBinder.
                if (CreateNew)
                {
                    ShowInvalidFileMessage();
                    return new WELVANORDatabase(Info);
                }
                return null;
            }
            finally { FileStream.Close(); }
        }
        // The dialog stays out of Deserialize, so reading a file loads no window type.
        private static void ShowInvalidFileMessage()
        {
            new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, $"INVALID VM SERVICES FILE{Environment.NewLine}DEFAULT VM SERVICES FILE LOADED", true);
        }
        /// <summary>
        /// Writes this in-memory database to a file the user chooses. The stored copy in FolderPath
        /// is left unchanged. A cancelled dialog writes nothing.
        /// </summary>
        public void Save()
        {
            SaveFileDialog NewDialog = new SaveFileDialog();
            NewDialog.DefaultExt = "VMD";
            NewDialog.Filter = "VMD FILES | *.VMD";
            NewDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            DialogResult DialogResult = NewDialog.ShowDialog();
            if (DialogResult == DialogResult.OK)
            {
                Serialize(NewDialog.FileName);
            }

        }
        /// <summary>
        /// Imports a file by copying it over this configuration's stored file. The fields of this
        /// instance are not changed; the imported data shows up when GetVDCDatabase next reads that
        /// file.
        /// </summary>
        public void Load()
        {
            OpenFileDialog NewDialog = new OpenFileDialog();
            NewDialog.DefaultExt = "VMD";
            NewDialog.Filter = "VMD FILES | *.VMD";
            NewDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            DialogResult DialogResult = NewDialog.ShowDialog();
            if (DialogResult == DialogResult.OK)
            {
                // CreateNew is false, so an unreadable file comes back as null and is reported
                // here as "INVALID FILE" instead of being replaced by defaults.
                WELVANORDatabase DiskDB = Deserialize(NewDialog.FileName, false);
                if (DiskDB != null)
                {
                    // A file from another configuration is refused, so its service ids never get
                    // stored under this configuration's GUID.
                    if (DiskDB.GUID != GUID)
                    {
                        new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, $"THE SELECTED FILE DOES NOT MATCH THE CURRENT FABRICATION CONFIGURATION", true);
                        return;
                    }
                    // The file has already been merged against the current configuration by
                    // Deserialize, so what is written here is the reconciled version.
                    DiskDB.Serialize(GetFilePath());
                }
                else
                {
                    new MELRALOR.UI.MessageBox(VMREVIT.ProductName, VMREVIT.ProductName, $"INVALID FILE", true);
                }
            }
        }
        /// <summary>
        /// Runs after a file is read. A file written without these members leaves them null,
        /// because reading a file runs no initializers. Services and MultiservieceHangerSpec get no
        /// such default here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            if (GraphicOverrides == null) GraphicOverrides = new List<WELVANORGraphicSpec>();
            if (CustomTagDefinitions == null) CustomTagDefinitions = new List<WELVANORCustomTagDefinition>();
        }
        #endregion

        #region GETTERS
        /// <summary>
        /// Matches on the part's ServiceId. Returns null when the service is not in the database,
        /// and every part-based getter below returns null in that case.
        /// </summary>
        public VMRDBService GetService(FabricationPart Part)
        {
            return Services.FirstOrDefault(x => x.ID == Part.ServiceId);
        }
        /// <summary>
        /// Keeps the database entries whose id appears in WELVANORService.GetServices, in the
        /// database's own order. GetLoadedServices does the same against
        /// WELVANORService.GetLoadedServices.
        /// </summary>
        public List<VMRDBService> GetServices()
        {
            List<WELVANORService> Svcs = WELVANORService.GetServices();
            List<VMRDBService> DbSvcs = new List<VMRDBService>();
            foreach (VMRDBService Service in Services)
            {
                if (Svcs.Any(x => x.FabService.ServiceId == Service.ID))
                {
                    DbSvcs.Add(Service);
                }
            }
            return DbSvcs;
        }
        public List<VMRDBService> GetLoadedServices()
        {
            List<WELVANORService> Svcs = WELVANORService.GetLoadedServices();
            List<VMRDBService> DbSvcs = new List<VMRDBService>();
            foreach (VMRDBService Service in Services)
            {
                if (Svcs.Any(x => x.FabService.ServiceId == Service.ID))
                {
                    DbSvcs.Add(Service);
                }
            }
            return DbSvcs;
        }
        /// <summary>
        /// An active override for the part's service type wins over the service's own GraphicSpecs.
        /// When there is no active override and no known service, the result is null.
        /// </summary>
        public WELVANORGraphicSpec GetGraphicSpec(FabricationPart Part)
        {
            //Check if the service type is overriden
            WELVANORGraphicSpec GraphicOverride = GraphicOverrides.FirstOrDefault(x => x.ServiceTypeID == Part.ServiceType && x.IsActive == true);
            if (GraphicOverride != null) return GraphicOverride;
            VMRDBService Service = GetService(Part);
            if (Service != null) return Service.GraphicSpecs;
            return null;
        }
        /// <summary>
        /// The first-fit rule means list order matters. Specs are scanned in stored order, and the
        /// first valid one whose converted MaxSize is at least the part's DiameterOrHalfPerimeter
        /// is used. For a part size of 1.5, a spec converting to 1.0 is skipped and a following
        /// spec converting to 2.0 is taken, even if a later spec is closer.
        /// </summary>
        public WELVANORHangerSpec GetHangerSpec(FabricationPart Part)
        {
            VMRDBService Service = GetService(Part);
            if (Service == null) return null;

            double BaseDistance = Part.DiameterOrHalfPerimeter();
            List<WELVANORHangerSpec> BaseSpecs = null;
            // Any other primary shape leaves BaseSpecs null, and the method returns null.
            if (Part.PrimaryShape() == ConnectorProfileType.Rectangular) BaseSpecs = Service.RectHangerSpecs;
            else if (Part.PrimaryShape() == ConnectorProfileType.Round) BaseSpecs = Service.RoundHangerSpecs;
            else if (Part.PrimaryShape() == ConnectorProfileType.Oval) BaseSpecs = Service.OvalHangerSpecs;

            if (BaseSpecs != null)
            {
                foreach (WELVANORHangerSpec Spec in BaseSpecs)
                {
                    // Specs with a zero MaxSize or MaxSpacing, or with MinSpacing above
                    // MaxSpacing, are skipped rather than being treated as matches.
                    if (Spec.MaxSize > 0 && Spec.MaxSpacing > 0 && Spec.MinSpacing <= Spec.MaxSpacing)
                    {
                        double SpecSize = Spec.MaxSize.InchOrMMToFeet();
                        if (BaseDistance <= SpecSize)
                        {
                            //We found the spec, convert spacing to feet and return (for grips)
                            WELVANORHangerSpec NewSpec = Spec.Copy();
                            // After conversion, the two spacings and the joint offset are raised
                            // to at least 0.08. A spacing that converts to 0.05 is returned as
                            // 0.08, while the rod and bearing values have no lower bound.
                            NewSpec.MaxSpacing = Math.Max(Spec.MaxSpacing.InchOrMMToFeet(), 0.08);
                            NewSpec.MinSpacing = Math.Max(Spec.MinSpacing.InchOrMMToFeet(), 0.08);
                            NewSpec.JointOffset = Math.Max(Spec.JointOffset.InchOrMMToFeet(), 0.08);
                            NewSpec.RodExtension = Spec.RodExtension.InchOrMMToFeet();
                            NewSpec.RodClearance = Spec.RodClearance.InchOrMMToFeet();
                            NewSpec.BearingIncrement = Spec.BearingIncrement.InchOrMMToFeet();
                            return NewSpec;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The multi-service spec is not chosen by size. It is copied and converted with the same
        /// 0.08 lower bounds that GetHangerSpec uses.
        /// </summary>
        public WELVANORHangerSpec GetMultiServiceHangerSpec()
        {
            WELVANORHangerSpec Spec = MultiservieceHangerSpec.Copy();
            Spec.MaxSpacing = Math.Max(MultiservieceHangerSpec.MaxSpacing.InchOrMMToFeet(), 0.08);
            Spec.MinSpacing = Math.Max(MultiservieceHangerSpec.MinSpacing.InchOrMMToFeet(), 0.08);
            Spec.JointOffset = Math.Max(MultiservieceHangerSpec.JointOffset.InchOrMMToFeet(), 0.08);
            Spec.RodExtension = MultiservieceHangerSpec.RodExtension.InchOrMMToFeet();
            Spec.RodClearance = MultiservieceHangerSpec.RodClearance.InchOrMMToFeet();
            Spec.BearingIncrement = MultiservieceHangerSpec.BearingIncrement.InchOrMMToFeet();
            return Spec;
        }
        public WELVANOROpeningSpec GetOpeningSpec(FabricationPart Part)
        {
            VMRDBService Service = GetService(Part);
            if (Service == null) return null;

            // A riser primary connector selects "VERTICAL"; any other connector selects
            // "HORIZONTAL". Custom specs are matched against this exact string.
            string Orientation = (Part.PrimaryConnector().IsRiser()) ? "VERTICAL" : "HORIZONTAL";

            // For each shape, a custom spec matching both the part's item name and its orientation
            // comes first. A straight part with no custom spec gets the shape's straight spec for
            // that orientation. A part that is not straight and has no custom match gets null.
            if (Part.PrimaryShape() == ConnectorProfileType.Rectangular)
            {
                //First check if there are any custom sheet metal openings for this item and orientation
                WELVANOROpeningSpec Spec = Service.RectCustomOpeningSpecs.FirstOrDefault(x => x.ItmName == Part.GetName() && x.Orientation == Orientation);
                if (Spec != null)
                {
                    return Spec.ConvertedToFeet();
                }

                //Next check if it straight as this could be a swing elbow with a special sheet metal opening
                if (Part.IsAStraight())
                {
                    if (Orientation == "HORIZONTAL") Spec = Service.RectStraightHorizontalOpeningSpec;
                    else Spec = Service.RectStraightVerticalOpeningSpec;
                    // The straight spec returned is the converted copy from ConvertedToFeet, not
                    // the stored instance.
                    return Spec.ConvertedToFeet();
                }
            }
            else if (Part.PrimaryShape() == ConnectorProfileType.Round)
            {
                //First check if there are any custom sheet metal openings for this item and orientation
                WELVANOROpeningSpec Spec = Service.RoundCustomOpeningSpecs.FirstOrDefault(x => x.ItmName == Part.GetName() && x.Orientation == Orientation);
                if (Spec != null)
                {
                    return Spec.ConvertedToFeet();
                }

                //Next check if it straight as this could be a swing elbow etc... with a special sheet metal opening
                if (Part.IsAStraight())
                {
                    if (Orientation == "HORIZONTAL") Spec = Service.RoundStraightHorizontalOpeningSpec;
                    else Spec = Service.RoundStraightVerticalOpeningSpec;
                    return Spec.ConvertedToFeet();
                }
            }
            else if (Part.PrimaryShape() == ConnectorProfileType.Oval)
            {
                WELVANOROpeningSpec Spec = Service.OvalCustomOpeningSpecs.FirstOrDefault(x => x.ItmName == Part.GetName() && x.Orientation == Orientation);
                if (Spec != null)
                {
                    return Spec.ConvertedToFeet();
                }

                //Next check if it straight as this could be a swing elbow etc... with a special sheet metal opening
                if (Part.IsAStraight())
                {
                    if (Orientation == "HORIZONTAL") Spec = Service.OvalStraightHorizontalOpeningSpec;
                    else Spec = Service.OvalStraightVerticalOpeningSpec;
                    return Spec.ConvertedToFeet();
                }
            }
            return null;
        }
        /// <summary>
        /// The category id decides whether the Ductwork, Pipework, Electrical or Hanger lists of
        /// the part's shape are searched. A numeric tag indexes the custom list, where position
        /// matches the index in CustomTagDefinitions. Any other tag is matched by Name in the
        /// standard list. An unlisted category or shape, or a miss, returns null.
        /// </summary>
        public WELVANORTagSpec GetTagSpec(FabricationPart Part, string Tag)
        {
            VMRDBService Service = GetService(Part);
            if (Service == null) return null;
            // A tag of "2" parses to 2 and reads the third custom entry, provided that list holds
            // at least three entries. A text such as "SIZE" does not parse and goes to a name
            // lookup instead.
            bool InputIsNumeric = Int32.TryParse(Tag, out int NumericTag);

            if (Part.PrimaryShape() == ConnectorProfileType.Rectangular)
            {
                WELVANORTagSpec Spec = null;
                if (Part.Category.Id.Value == -2008193)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RectDuctworkCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RectDuctworkCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RectDuctworkTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008208)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RectPipeworkCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RectPipeworkCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RectPipeworkTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008212)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RectElectricalCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RectElectricalCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RectElectricalTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008203)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RectHangerCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RectHangerCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RectHangerTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                //We found the spec, now get the offset values and return the copy
                if (Spec != null)
                {
                    // Only LengthOffset and WidthOffset are converted, and only on the copy, so
                    // the stored spec stays in its original units.
                    WELVANORTagSpec NewSpec = Spec.Copy();
                    NewSpec.LengthOffset = Spec.LengthOffset.InchOrMMToFeet();
                    NewSpec.WidthOffset = Spec.WidthOffset.InchOrMMToFeet();
                    return NewSpec;
                }
            }
            else if (Part.PrimaryShape() == ConnectorProfileType.Round)
            {
                WELVANORTagSpec Spec = null;
                if (Part.Category.Id.Value == -2008193)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RoundDuctworkCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RoundDuctworkCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RoundDuctworkTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008208)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RoundPipeworkCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RoundPipeworkCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RoundPipeworkTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008212)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RoundElectricalCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RoundElectricalCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RoundElectricalTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008203)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.RoundHangerCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.RoundHangerCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.RoundHangerTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }

                //We found the spec, now get the offset values and return the copy
                if (Spec != null)
                {
                    WELVANORTagSpec NewSpec = Spec.Copy();
                    NewSpec.LengthOffset = Spec.LengthOffset.InchOrMMToFeet();
                    NewSpec.WidthOffset = Spec.WidthOffset.InchOrMMToFeet();
                    return NewSpec;
                }
            }
            else if (Part.PrimaryShape() == ConnectorProfileType.Oval)
            {
                WELVANORTagSpec Spec = null;
                if (Part.Category.Id.Value == -2008193)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.OvalDuctworkCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.OvalDuctworkCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.OvalDuctworkTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008208)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.OvalPipeworkCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.OvalPipeworkCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.OvalPipeworkTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008212)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.OvalElectricalCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.OvalElectricalCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.OvalElectricalTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }
                else if (Part.Category.Id.Value == -2008203)
                {
                    if (InputIsNumeric)
                    {
                        if (Service.OvalHangerCustomTagSpecs.Count > NumericTag)
                        {
                            Spec = Service.OvalHangerCustomTagSpecs[NumericTag];
                        }
                    }
                    else
                    {
                        Spec = Service.OvalHangerTagSpecs.FirstOrDefault(x => x.Name == Tag);
                    }
                }

                //We found the spec, now get the offset values and return the copy
                if (Spec != null)
                {
                    WELVANORTagSpec NewSpec = Spec.Copy();
                    NewSpec.LengthOffset = Spec.LengthOffset.InchOrMMToFeet();
                    NewSpec.WidthOffset = Spec.WidthOffset.InchOrMMToFeet();
                    return NewSpec;
                }
            }
            return null;
        }
        /// <summary>
        /// Starts from the rectangular assembly spec and switches to round or oval when the part
        /// has that shape. Any other shape therefore uses the rectangular spec.
        /// </summary>
        public WELVANORAssemblySpec GetAssemblySpecOld(FabricationPart Part)
        {
            VMRDBService Service = GetService(Part);
            if (Service == null) return null;

            WELVANORAssemblySpec newspec = Service.RectAssemblySpecs;
            if (Part.PrimaryShape() == ConnectorProfileType.Round)
            {
                newspec = Service.RoundAssemblySpecs;
            }
            else if (Part.PrimaryShape() == ConnectorProfileType.Oval)
            {
                newspec = Service.OvalAssemblySpecs;
            }

            //Check for a bad configuration
            List<double> ConvertedToFeet = new List<double>() { newspec.MaxLength, newspec.MaxWidth, newspec.MaxDepth };
            // The three limits are sorted largest first and reassigned in that order, so MaxLength
            // is always the largest. For example, stored values of 48, 96 and 24 come out as
            // MaxLength 96, MaxWidth 48 and MaxDepth 24 before conversion.
            ConvertedToFeet = ConvertedToFeet.OrderByDescending(x => x).ToList();
            WELVANORAssemblySpec Result = newspec.Copy();
            Result.MaxLength = ConvertedToFeet[0].InchOrMMToFeet();
            Result.MaxWidth = ConvertedToFeet[1].InchOrMMToFeet();
            Result.MaxDepth = ConvertedToFeet[2].InchOrMMToFeet();
            // Weight goes through PoundsOrKilosToKilos, while the three size limits go through
            // InchOrMMToFeet.
            Result.MaxWeight = newspec.MaxWeight.PoundsOrKilosToKilos();

            return Result;
        }
        /// <summary>
        /// Deletes the files directly inside FolderPath; subfolders are not touched. When the
        /// folder does not exist, nothing happens.
        /// </summary>
        public static void ClearDatabaseFolder()
        {
            if (System.IO.Directory.Exists(FolderPath))
            {
                string[] PathsToDelete = System.IO.Directory.GetFiles(FolderPath);
                foreach (string Path in PathsToDelete)
                {
                    try
                    {
                        File.Delete(Path);
                    }
                    catch (Exception)
                    {
                        // A file that cannot be deleted is skipped, and the loop moves on to the
                        // remaining files.
                        continue;
                    }
                }
            }
        }
        #endregion

        #region SETTERS
        /// <summary>
        /// Appends one definition and adds a default spec to the end of all twelve custom tag lists
        /// of every service. The new definition's index therefore points to the new entries. At
        /// twelve definitions the call does nothing.
        /// </summary>
        public void CreateNewCustomTagDefinition()
        {
            if (CustomTagDefinitions.Count >= 12) return;
            CustomTagDefinitions.Add(new WELVANORCustomTagDefinition());
            foreach (VMRDBService Service in Services)
            {
                Service.RectDuctworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RectPipeworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RectElectricalCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RectHangerCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RoundDuctworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RoundPipeworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RoundElectricalCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.RoundHangerCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.OvalDuctworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.OvalPipeworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.OvalElectricalCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                Service.OvalHangerCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
            }
        }
        /// <summary>
        /// The index is taken before removal so the entry at the same position can be removed from
        /// each service's lists. Entries after it shift down by one, matching the shift in
        /// CustomTagDefinitions.
        /// </summary>
        public void DeleteCustomTagDefinition(WELVANORCustomTagDefinition DefToDelete)
        {
            int Index = CustomTagDefinitions.IndexOf(DefToDelete);
            CustomTagDefinitions.Remove(DefToDelete);
            foreach (VMRDBService Service in Services)
            {
                // When no definitions remain, all twelve lists are cleared whatever their length,
                // which brings every service back to the empty state.
                if (CustomTagDefinitions.Count == 0)
                {
                    Service.RectDuctworkCustomTagSpecs.Clear();
                    Service.RectPipeworkCustomTagSpecs.Clear();
                    Service.RectElectricalCustomTagSpecs.Clear();
                    Service.RectHangerCustomTagSpecs.Clear();
                    Service.RoundDuctworkCustomTagSpecs.Clear();
                    Service.RoundPipeworkCustomTagSpecs.Clear();
                    Service.RoundElectricalCustomTagSpecs.Clear();
                    Service.RoundHangerCustomTagSpecs.Clear();
                    Service.OvalDuctworkCustomTagSpecs.Clear();
                    Service.OvalPipeworkCustomTagSpecs.Clear();
                    Service.OvalElectricalCustomTagSpecs.Clear();
                    Service.OvalHangerCustomTagSpecs.Clear();
                }
                else if (Index != -1)
                {
                    // Each removal is guarded by the list's length, so a list that is already
                    // shorter than the index is left unchanged and no exception is thrown.
                    if (Index < Service.RectDuctworkCustomTagSpecs.Count) Service.RectDuctworkCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RectPipeworkCustomTagSpecs.Count) Service.RectPipeworkCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RectElectricalCustomTagSpecs.Count) Service.RectElectricalCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RectHangerCustomTagSpecs.Count) Service.RectHangerCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RoundDuctworkCustomTagSpecs.Count) Service.RoundDuctworkCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RoundPipeworkCustomTagSpecs.Count) Service.RoundPipeworkCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RoundElectricalCustomTagSpecs.Count) Service.RoundElectricalCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.RoundHangerCustomTagSpecs.Count) Service.RoundHangerCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.OvalDuctworkCustomTagSpecs.Count) Service.OvalDuctworkCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.OvalPipeworkCustomTagSpecs.Count) Service.OvalPipeworkCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.OvalElectricalCustomTagSpecs.Count) Service.OvalElectricalCustomTagSpecs.RemoveAt(Index);
                    if (Index < Service.OvalHangerCustomTagSpecs.Count) Service.OvalHangerCustomTagSpecs.RemoveAt(Index);
                }
            }
        }
        /// <summary>
        /// Brings one service's twelve custom tag lists to the current definition count. Lists that
        /// already have the right length keep their entries. A list of any other length is emptied
        /// and refilled with defaults, so for three definitions, a list of two edited specs becomes
        /// three default specs.
        /// </summary>
        public void SyncCustomTagDefinitions(VMRDBService Service)
        {
            int DbCount = CustomTagDefinitions.Count;

            if (Service.RectDuctworkCustomTagSpecs.Count != DbCount)
            {
                Service.RectDuctworkCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RectDuctworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RectPipeworkCustomTagSpecs.Count != DbCount)
            {
                Service.RectPipeworkCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RectPipeworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RectElectricalCustomTagSpecs.Count != DbCount)
            {
                Service.RectElectricalCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RectElectricalCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RectHangerCustomTagSpecs.Count != DbCount)
            {
                Service.RectHangerCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RectHangerCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RoundDuctworkCustomTagSpecs.Count != DbCount)
            {
                Service.RoundDuctworkCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RoundDuctworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RoundPipeworkCustomTagSpecs.Count != DbCount)
            {
                Service.RoundPipeworkCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RoundPipeworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RoundElectricalCustomTagSpecs.Count != DbCount)
            {
                Service.RoundElectricalCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RoundElectricalCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.RoundHangerCustomTagSpecs.Count != DbCount)
            {
                Service.RoundHangerCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.RoundHangerCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.OvalDuctworkCustomTagSpecs.Count != DbCount)
            {
                Service.OvalDuctworkCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.OvalDuctworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.OvalPipeworkCustomTagSpecs.Count != DbCount)
            {
                Service.OvalPipeworkCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.OvalPipeworkCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.OvalElectricalCustomTagSpecs.Count != DbCount)
            {
                Service.OvalElectricalCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.OvalElectricalCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
            if (Service.OvalHangerCustomTagSpecs.Count != DbCount)
            {
                Service.OvalHangerCustomTagSpecs.Clear();
                for (int i = 0; i < DbCount; i++)
                {
                    Service.OvalHangerCustomTagSpecs.Add(WELVANORTagSpec.GetDefaultCustomTagSpec());
                }
            }
        }
        #endregion
    }
}

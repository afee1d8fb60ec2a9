// Stand-in for the Revit 2026 host API (RevitAPI.dll): fabrication configuration, services, buttons, dimensions, connector/rod/hosted info.
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Fabrication;

namespace Autodesk.Revit.DB
{
    public enum FabricationDimensionType { Fixed, Length, Width, Depth, Diameter, Offset }
    public enum FabricationDimensionUnitType { Linear, Angular }

    public class FabricationConfiguration
    {
        private static readonly ConditionalWeakTable<Document, FabricationConfiguration> configurations = new ConditionalWeakTable<Document, FabricationConfiguration>();
        /// <summary>
        /// Any non-null document gets a configuration here, made empty on first request and kept
        /// while the document lives; Revit gives null when no fabrication configuration is loaded
        /// in the document.
        /// </summary>
        public static FabricationConfiguration GetFabricationConfiguration(Document document) =>
            document == null ? null : configurations.GetValue(document, _ => new FabricationConfiguration());

        public string Name { get; set; } = "";
        public string Profile { get; } = "";
        public FabricationConfigurationInfo Info { get; } = new FabricationConfigurationInfo();
        public List<FabricationService> Services { get; } = new List<FabricationService>();
        public Dictionary<int, string> ServiceTypes { get; } = new Dictionary<int, string>();
        public Dictionary<int, (string Name, string Group)> Materials { get; } = new Dictionary<int, (string, string)>();
        public Dictionary<int, (string Name, string Group)> Specifications { get; } = new Dictionary<int, (string, string)>();
        public Dictionary<int, (string Name, string Group)> InsulationSpecifications { get; } = new Dictionary<int, (string, string)>();
        public Dictionary<int, (string Name, string Group, ConnectorDomainType Domain, ConnectorProfileType Shape)> ConnectorDefinitions { get; } = new Dictionary<int, (string, string, ConnectorDomainType, ConnectorProfileType)>();
        public Dictionary<int, (string Name, FabricationCustomDataType Type)> PartCustomData { get; } = new Dictionary<int, (string, FabricationCustomDataType)>();
        public Dictionary<int, string> PartStatuses { get; } = new Dictionary<int, string>();
        public Dictionary<int, string> Ancillaries { get; } = new Dictionary<int, string>();

        public FabricationConfigurationInfo GetFabricationConfigurationInfo() => Info;
        public string GetProfile() => Profile;
        public IList<FabricationService> GetAllServices() => Services.ToList();
        public IList<FabricationService> GetAllLoadedServices() => Services.Where(s => s.IsLoaded).ToList();
        public FabricationService GetService(int serviceId) => Services.FirstOrDefault(s => s.ServiceId == serviceId);
        public string GetServiceTypeName(int serviceTypeId) => ServiceTypes.TryGetValue(serviceTypeId, out string n) ? n : "";
        /// <summary>
        /// The part argument is ignored by this and by the specification and insulation lookups
        /// below, so every id comes back; Revit narrows the list to those valid for the given part.
        /// </summary>
        public IList<int> GetAllMaterials(FabricationPart part) => Materials.Keys.ToList();
        public string GetMaterialName(int id) => Materials.TryGetValue(id, out var m) ? m.Name : "";
        public string GetMaterialGroup(int id) => Materials.TryGetValue(id, out var m) ? m.Group : "";
        public IList<int> GetAllSpecifications(FabricationPart part) => Specifications.Keys.ToList();
        public string GetSpecificationName(int id) => Specifications.TryGetValue(id, out var s) ? s.Name : "";
        public string GetSpecificationGroup(int id) => Specifications.TryGetValue(id, out var s) ? s.Group : "";
        public IList<int> GetAllInsulationSpecifications(FabricationPart part) => InsulationSpecifications.Keys.ToList();
        public string GetInsulationSpecificationName(int id) => InsulationSpecifications.TryGetValue(id, out var s) ? s.Name : "";
        public string GetInsulationSpecificationGroup(int id) => InsulationSpecifications.TryGetValue(id, out var s) ? s.Group : "";
        public IList<int> GetAllFabricationConnectorDefinitions(ConnectorDomainType domain, ConnectorProfileType shape) =>
            ConnectorDefinitions.Where(c => c.Value.Domain == domain && c.Value.Shape == shape).Select(c => c.Key).ToList();
        public string GetFabricationConnectorName(int id) => ConnectorDefinitions.TryGetValue(id, out var c) ? c.Name : "";
        public string GetFabricationConnectorGroup(int id) => ConnectorDefinitions.TryGetValue(id, out var c) ? c.Group : "";
        public IList<int> GetAllPartCustomData() => PartCustomData.Keys.ToList();
        public string GetPartCustomDataName(int id) => PartCustomData.TryGetValue(id, out var d) ? d.Name : "";
        public FabricationCustomDataType GetPartCustomDataType(int id) => PartCustomData.TryGetValue(id, out var d) ? d.Type : FabricationCustomDataType.Text;
        public IList<int> GetAllPartStatuses() => PartStatuses.Keys.ToList();
        public string GetPartStatusDescription(int id) => PartStatuses.TryGetValue(id, out string s) ? s : "";
        public string GetAncillaryName(int id) => Ancillaries.TryGetValue(id, out string a) ? a : "";
    }

    public class FabricationConfigurationInfo
    {
        public string Name { get; set; } = "";
        public Guid GUID { get; set; }
        public double Version { get; }
        public string Path { get; } = "";
        public UnitSystem UnitSystem { get; set; } = UnitSystem.Imperial;
        /// <summary>
        /// Path is always empty in this stub, so this gives null for every info, where Revit finds
        /// the source configuration the info describes.
        /// </summary>
        public static FabricationConfigurationInfo FindSourceFabricationConfiguration(FabricationConfigurationInfo info) =>
            string.IsNullOrEmpty(info?.Path) ? null : info;
    }

    public class FabricationService
    {
        public string Name { get; set; } = "";
        public int ServiceId { get; set; }
        public bool IsLoaded { get; set; } = true;
        public List<int> CompatibleServiceIds { get; } = new List<int>();
        public bool IsCompatibleWith(FabricationService other) => other != null && (other.ServiceId == ServiceId || CompatibleServiceIds.Contains(other.ServiceId));
        public List<List<FabricationServiceButton>> Palettes { get; } = new List<List<FabricationServiceButton>>();
        public int PaletteCount => Palettes.Count;
        public int GetButtonCount(int palette) => Palettes[palette].Count;
        public FabricationServiceButton GetButton(int palette, int button) => Palettes[palette][button];
    }

    public class FabricationServiceButton
    {
        public string Name { get; set; } = "";
        public int ServiceId { get; set; }
        public bool IsStraight { get; set; }
        public bool IsAHanger { get; set; }
        public bool IsATap { get; set; }
        public bool IsValidObject { get; } = true;
        public bool IsValid() => IsValidObject;
    }

    public class FabricationDimensionDefinition
    {
        public string Name { get; set; } = "";
        public FabricationDimensionType Type { get; }
        public FabricationDimensionUnitType UnitType { get; set; }
        public bool IsModifiable { get; } = true;
        public List<string> CalculatedOptions { get; } = new List<string>();
    }

    public class FabricationConnectorInfo
    {
        public int BodyConnectorId { get; set; }
        public bool IsBodyConnectorLocked { get; set; }
        public int FabricationIndex { get; set; }
    }

    public class FabricationRodInfo
    {
        public List<XYZ> RodEndPositions { get; } = new List<XYZ>();
        public List<double> RodLengths { get; } = new List<double>();
        public int RodCount => RodEndPositions.Count;
        public bool CanRodsBeHosted { get; set; }
        /// <summary>
        /// Always false in this stub, as nothing sets it; Revit reports whether the hanger's rods
        /// are attached to structure.
        /// </summary>
        public bool IsAttachedToStructure { get; }
        public XYZ GetRodEndPosition(int rodIndex) => RodEndPositions[rodIndex];
        public double GetRodLength(int rodIndex) => rodIndex < RodLengths.Count ? RodLengths[rodIndex] : 0;
        public void SetRodLength(int rodIndex, double length)
        {
            while (RodLengths.Count <= rodIndex) RodLengths.Add(0);
            RodLengths[rodIndex] = length;
        }
        public List<double> BearerExtensions { get; } = new List<double>();
        public double GetBearerExtension(int index) => index < BearerExtensions.Count ? BearerExtensions[index] : 0;
        /// <summary>
        /// This setter and the one below do nothing here, so rod locking and structure extensions
        /// are not kept, unlike Revit, which changes the hanger's rods.
        /// </summary>
        public void SetRodLockedWithHost(int rodIndex, bool locked) { }
        public void SetRodStructureExtension(int rodIndex, double extension) { }
    }

    public class FabricationHostedInfo
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
        public Line BearerCenterline { get; set; }
        public Line GetBearerCenterline() => BearerCenterline;
        public void DisconnectFromHost() => HostId = ElementId.InvalidElementId;
    }
}

namespace Autodesk.Revit.DB.Fabrication
{
    public enum FabricationAncillaryType { Hanger }
    public enum FabricationBuiltInParameter
    {
        FBR_CONFIG_SEGMENT_ANGLE = BuiltInParameter.FBR_CONFIG_SEGMENT_ANGLE,
        FBR_CONFIG_SEGMENT_LENGTH = BuiltInParameter.FBR_CONFIG_SEGMENT_LENGTH,
        FBR_PART_ALIAS_PARAM = BuiltInParameter.FBR_PART_ALIAS_PARAM
    }
    public enum FabricationCustomDataType { Text, Integer, Real }

    public class FabricationAncillaryUsage
    {
        public int AncillaryId { get; }
        public FabricationAncillaryType Type { get; }
        public double Length { get; }
        public double AncillaryWidthOrDiameter { get; }
        public double AncillaryDepth { get; }
        public string ProductCode { get; } = "";
        public double Quantity { get; }
    }

    public class FabricationSaveJobOptions
    {
        public bool AddHolesForTaps { get; set; }
    }
}

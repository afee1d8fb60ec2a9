// Stand-in for the Revit 2026 host API (RevitAPI.dll): FabricationPart with plain settable state.
using Autodesk.Revit.DB.Fabrication;

namespace Autodesk.Revit.DB
{
    public enum FabricationPartCompareType
    {
        CenterlineLength, CenterlineOffset, CenterlineRadius, Concentricity, ConnectorType, DocumentPath, ExtendedRange,
        Flange, FreeSize1, FreeSize2, FreeSize3, FreeSize4, Gauge, ItemModel, Liner, LockStyle, LongSeamOrientation,
        LongSeamStyle, MaterialThickness, MaximumFlange, MaximumLength, MaximumSize1, MaximumSize2, MaximumSize3,
        MaximumSize4, MaximumSlope, PrimaryTap, ServiceCode
    }

    public class FabricationPart : Element
    {
        private readonly Dictionary<FabricationDimensionDefinition, double> dimensionValues = new Dictionary<FabricationDimensionDefinition, double>();
        private readonly Dictionary<FabricationDimensionDefinition, string> calculatedValues = new Dictionary<FabricationDimensionDefinition, string>();
        private readonly Dictionary<int, object> customData = new Dictionary<int, object>();

        public FabricationPart() { ConnectorManager = new ConnectorManager(this); }

        public ConnectorManager ConnectorManager { get; }
        public FabricationServiceButton Button { get; set; }
        public XYZ Origin { get; set; } = XYZ.Zero;
        public int ItemCustomId { get; set; }
        public string ItemNumber { get; set; } = "";
        public string Notes { get; set; } = "";
        public string SpoolName { get; set; } = "";
        public string Alias { get; } = "";
        public string Size { get; set; } = "";
        public int ServiceId { get; set; }
        public int ServiceType { get; }
        public string ServiceAbbreviation { get; } = "";
        public int Specification { get; set; }
        public int Material { get; set; }
        public double MaterialThickness { get; set; }
        public int InsulationSpecification { get; set; }
        public double InsulationThickness { get; set; }
        public string InsulationType { get; } = "";
        public double LiningThickness { get; }
        public string LiningType { get; } = "";
        public bool HasDoubleWall { get; }
        public int DoubleWallMaterial { get; }
        public double DoubleWallMaterialThickness { get; }
        public double DoubleWallMaterialArea { get; }
        public int PartStatus { get; set; }
        public int CutType { get; }
        public bool IsBoughtOut { get; }
        public ConnectorDomainType DomainType { get; set; }
        public double LevelOffset { get; }
        public double CenterlineLength { get; set; }
        public double TopOfPartElevation { get; }
        public double BottomOfPartElevation { get; }
        public double Slope { get; }
        public double Weight { get; set; }
        public double SheetMetalArea { get; }
        public int HangerRodKit { get; }
        public string ProductCode { get; } = "";
        public string ProductShortDescription { get; set; } = "";
        public int ProductListEntry { get; set; } = -1;
        public List<string> ProductListEntryNames { get; } = new List<string>();
        public List<FabricationDimensionDefinition> Dimensions { get; } = new List<FabricationDimensionDefinition>();
        public List<FabricationAncillaryUsage> AncillaryUsages { get; } = new List<FabricationAncillaryUsage>();
        public FabricationRodInfo RodInfo { get; } = new FabricationRodInfo();
        public FabricationHostedInfo HostedInfo { get; } = new FabricationHostedInfo();

        public bool IsAHanger() => Button?.IsAHanger ?? false;
        public bool IsAStraight() => Button?.IsStraight ?? false;
        public bool IsATap() => Button?.IsATap ?? false;
        public bool IsProductList() => ProductListEntryNames.Count > 0;
        public int GetProductListEntryCount() => ProductListEntryNames.Count;
        public string GetProductListEntryName(int index) => index >= 0 && index < ProductListEntryNames.Count ? ProductListEntryNames[index] : "";

        public IList<FabricationDimensionDefinition> GetDimensions() => Dimensions.ToList();
        public double GetDimensionValue(FabricationDimensionDefinition dim) => dimensionValues.TryGetValue(dim, out double v) ? v : 0;
        public void SetDimensionValue(FabricationDimensionDefinition dim, double value) => dimensionValues[dim] = value;
        public string GetCalculatedDimensionValue(FabricationDimensionDefinition dim) => calculatedValues.TryGetValue(dim, out string v) ? v : "";
        public void SetCalculatedDimensionValue(FabricationDimensionDefinition dim, string value) => calculatedValues[dim] = value;
        public IList<string> GetDimensionCalculatedOptions(FabricationDimensionDefinition dim) => dim.CalculatedOptions.ToList();

        public bool HasCustomData(int customId) => customData.ContainsKey(customId);
        public void AddPartCustomData(int customId) => customData.TryAdd(customId, null);
        public string GetPartCustomDataText(int customId) => customData.TryGetValue(customId, out object v) ? v as string ?? "" : "";
        public double GetPartCustomDataReal(int customId) => customData.TryGetValue(customId, out object v) && v is double d ? d : 0;
        public int GetPartCustomDataInteger(int customId) => customData.TryGetValue(customId, out object v) && v is int i ? i : 0;
        public void SetPartCustomDataText(int customId, string value) => customData[customId] = value;
        public void SetPartCustomDataReal(int customId, double value) => customData[customId] = value;
        public void SetPartCustomDataInteger(int customId, int value) => customData[customId] = value;

        public IList<FabricationAncillaryUsage> GetPartAncillaryUsage() => AncillaryUsages.ToList();
        public FabricationRodInfo GetRodInfo() => RodInfo;
        public FabricationHostedInfo GetHostedInfo() => HostedInfo;

        /// <summary>
        /// ignoreFields is unused and only seven properties are compared here, while Revit compares
        /// the parts across the FabricationPartCompareType fields, skipping those listed as
        /// ignored.
        /// </summary>
        public bool IsSameAs(FabricationPart other, IList<FabricationPartCompareType> ignoreFields) =>
            other != null && other.ItemCustomId == ItemCustomId && other.ServiceId == ServiceId && other.Size == Size
            && other.Specification == Specification && other.Material == Material && other.Alias == Alias
            && other.CenterlineLength == CenterlineLength;

        /// <summary>
        /// condition is ignored here, though Revit uses it to pick the button's condition; the
        /// overload below also drops width and depth.
        /// </summary>
        public static FabricationPart Create(Document document, FabricationServiceButton button, int condition, ElementId levelId) =>
            document.AddElement(new FabricationPart { Button = button, ServiceId = button.ServiceId, LevelId = levelId, Name = button.Name });

        public static FabricationPart Create(Document document, FabricationServiceButton button, double width, double depth, ElementId levelId) =>
            Create(document, button, 0, levelId);

        public static FabricationPart CreateHanger(Document document, FabricationServiceButton button, ElementId hostId, Connector connector, double distance, bool attachToStructure)
        {
            FabricationPart hanger = Create(document, button, 0, (document.GetElement(hostId) ?? connector?.Owner)?.LevelId ?? ElementId.InvalidElementId);
            hanger.HostedInfo.HostId = hostId;
            // The hanger sits on the host at the distance from the connector, inward along the host.
            if (connector != null) hanger.Origin = connector.Origin - connector.CoordinateSystem.BasisZ * distance;
            return hanger;
        }

        /// <summary>
        /// Revit may add a coupling between the two connectors; this stub only links them and
        /// reports success every time.
        /// </summary>
        public static bool ConnectAndCouple(Document document, Connector connector, Connector otherConnector)
        {
            connector.ConnectTo(otherConnector);
            return true;
        }

        public static void PlaceAsTap(Document document, Connector tapConnector, Connector hostConnector, double distance, double primaryAngle, double secondaryAngle) =>
            tapConnector.ConnectTo(hostConnector);

        /// <summary>
        /// Gives back the same ids unchanged, where Revit splits the straights to optimal lengths
        /// and returns the ids of the resulting parts.
        /// </summary>
        public static ISet<ElementId> OptimizeLengths(Document document, ISet<ElementId> partIds) => new HashSet<ElementId>(partIds);

        /// <summary>
        /// No job file is written here, unlike Revit, which saves the parts to a fabrication job
        /// file.
        /// </summary>
        public static void SaveAsFabricationJob(Document document, ISet<ElementId> ids, string filename, FabricationSaveJobOptions options) { }
    }
}

namespace MIC
{
    /// <summary>
    /// Fabrication pattern numbers (FabricationPart.ItemCustomId) of the elbows and transitions
    /// whose angles QC measures from their connectors. Offset and OffsetDevelopable are offset
    /// patterns of FabricationPartExtensions.IsOffset that no angle-dimension check covers. The
    /// tree gives no pattern number for the others: they hold negative values, which match no
    /// part, until their numbers are known.
    /// </summary>
    public enum AllElbowsandTransitions
    {
        Offset = 6,
        OffsetDevelopable = 9,
        AdjustableElbowMitered = -1,
        CurvedMiter = -2,
        CurvedMiterDevelopable = -3,
        Y_Yoke = -4,
        Y_YokeDevelopable = -5,
        Lateral = -6,
        LateralDevelopable = -7,
        FabricAndFlexDuctElbow = -8,
        FabricAndFlexDuctElbowDevelopable = -9
    }
}

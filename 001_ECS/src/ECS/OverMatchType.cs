namespace ECS.AdsorptionFuncs
{
    /// <summary>
    /// Bit positions in AdsorptionComponent.SelfMatchType for the edge and centre matchers
    /// (bit 5 is the edge bit PosToEdgeMatch_Adsorption looks for).
    /// </summary>
    public enum OverMatchType
    {
        Edge = 5,
        EdgeCharacter = 6,
        CenterCharacter = 7,
    }
}

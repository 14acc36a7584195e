namespace ECS.AdsorptionFuncs
{
    /// <summary>
    /// Bit positions in AdsorptionComponent.SelfMatchType for nesting: the host bit (1) and the
    /// nested item bit (3) that NestedInsideMatch_Adsorption uses.
    /// </summary>
    public enum CtrlCapability
    {
        CanBeContainingCharacters = 1,
        CanChangeOrientation = 3,
    }
}

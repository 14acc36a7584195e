namespace PubEnum
{
    /// <summary>
    /// Masks of AdsorptionComponent.SelfMatchType; Interface is bit 0, the point-to-point interfaces.
    /// </summary>
    public enum EntMatchType
    {
        Interface = 1,
    }
}

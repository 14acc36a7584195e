namespace WasteNetFormat
{
    /// <summary>
    /// Values of AdsorptionComponent.InterfaceType.
    /// </summary>
    public class AdsorptionSystem
    {
        public enum InterfaceTypeEnum
        {
            /// <summary>
            /// Goods come in through the first half of the interfaces and leave through the second.
            /// </summary>
            Single_Line = 1,
        }
    }
}

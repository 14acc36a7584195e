namespace ECS
{
    public static class ConstStruct
    {
        /// <summary>
        /// Bit positions of the system signatures; Transform is the ComponentType.Transform bit.
        /// </summary>
        public enum SystemIDType
        {
            Transform = 0,
        }
    }
}

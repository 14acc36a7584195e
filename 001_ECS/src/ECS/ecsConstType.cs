namespace ECS
{
    /// <summary>
    /// Constant kinds stored in the components' byte fields.
    /// </summary>
    public static class ecsConstType
    {
        /// <summary>
        /// Work type of a switchable station: an outbound port or a roadway station.
        /// </summary>
        public enum jobTypes
        {
            Outbound = 0,
            Roadway = 1,
        }
    }
}

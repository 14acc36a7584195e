// Stand-in for TriLib: reads the custom data a caller passed to a load.
namespace TriLibCore
{
    public static class CustomDataHelper
    {
        /// <summary>The custom data as T, or null when it is something else.</summary>
        public static T GetCustomData<T>(this object customData) where T : class => customData as T;
    }
}

namespace SyvoZo
{
    /// <summary>
    /// A helper registered with an architecture; it needs no initialisation.
    /// </summary>
    public interface IUtility
    {
    }
}

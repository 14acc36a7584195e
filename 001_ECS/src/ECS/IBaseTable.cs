namespace ECS
{
    /// <summary>
    /// Common type of the component tables, so ComponentManager can keep tables of every
    /// component type in one dictionary and cast them back to BaseTable&lt;T&gt;.
    /// </summary>
    public interface IBaseTable
    {
    }
}

namespace SyvoZo
{
    /// <summary>Three values sent as one JSON object (Item1, Item2, Item3).</summary>
    public class b<T1, T2, T3>
    {
        public T1 Item1;
        public T2 Item2;
        public T3 Item3;

        public b(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }
    }
}

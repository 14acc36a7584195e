namespace SerDataCenter.Client.Events
{
    /// <summary>A package received; Package is null when the line read was no package.</summary>
    public class PackageEventArgs<T> : System.EventArgs
    {
        public PackageEventArgs(T package)
        {
            Package = package;
        }

        public T Package { get; }
    }
}

// Stand-in for TriLib: a picked file, by name and optionally with its open stream.
using System.IO;

namespace TriLibCore.SFB
{
    public class ItemWithStream
    {
        public string Name { get; set; }

        public Stream Stream { get; set; }

        public bool HasData => Stream != null || !string.IsNullOrWhiteSpace(Name);

        /// <summary>The item's stream, else the named file opened for reading.</summary>
        public Stream OpenStream() => Stream ?? File.OpenRead(Name);
    }
}

// Stand-in for TriLib: the custom data of a load from a zip archive.
using ICSharpCode.SharpZipLib.Zip;

namespace TriLibCore
{
    public class ZipLoadCustomContextData
    {
        public ZipFile ZipFile;

        /// <summary>The archive entry of the model itself.</summary>
        public ZipEntry ZipEntry;
    }
}

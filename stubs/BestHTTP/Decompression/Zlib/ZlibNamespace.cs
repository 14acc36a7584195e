// Stand-in for BestHTTP.Decompression.Zlib: the code only imports the namespace; nothing of it is used.
namespace BestHTTP.Decompression.Zlib
{
    internal static class ZlibNamespace { }
}

// Stand-in for BestHTTP.Extensions: the code only imports the namespace; nothing of it is used.
namespace BestHTTP.Extensions
{
    internal static class ExtensionsNamespace { }
}

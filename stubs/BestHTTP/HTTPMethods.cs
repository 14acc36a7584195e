// Stand-in for BestHTTP: the request methods.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Post
    }
}

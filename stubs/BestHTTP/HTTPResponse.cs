// Stand-in for BestHTTP: the answer of a request sent through HttpClient.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; }

        public byte[] Data { get; }

        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        public string DataAsText => Data == null ? null : System.Text.Encoding.UTF8.GetString(Data);

        public HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }
    }
}

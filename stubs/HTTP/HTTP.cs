// Stand-in for Basic4ppc's HTTP library (HTTP.dll): WebRequest and WebResponse, handing on to System.Net.
namespace HTTP {
using System.IO;
using System.Text;

public class WebRequest
{
    System.Net.WebRequest request;
    public WebRequest(string url) { request = System.Net.WebRequest.Create(url); }
    public int TimeOut { set { request.Timeout = value; } }
    public object GetResponse() { return request.GetResponse(); }
}

public class WebResponse
{
    Encoding encoding;
    System.Net.WebResponse response;
    public WebResponse(int codePage) { encoding = Encoding.GetEncoding(codePage); }
    public object Value { set { response = (System.Net.WebResponse)value; } }
    public string GetString()
    {
        using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            return reader.ReadToEnd();
    }
    public void Close() { response.Close(); }
}
}

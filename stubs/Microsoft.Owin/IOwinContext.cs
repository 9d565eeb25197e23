// Stand-in for Microsoft.Owin.IOwinContext / IOwinRequest / IOwinResponse (Microsoft.Owin is not served here):
// the request and response of one call through the OWIN pipeline, as an HTTP request message and its response.
using System.Net;
using System.Net.Http;

namespace Microsoft.Owin;

public interface IOwinContext
{
    HttpRequestMessage Request { get; }

    HttpResponseMessage Response { get; set; }
}

public class OwinContext : IOwinContext
{
    public OwinContext(HttpRequestMessage request)
    {
        Request = request;
    }

    public HttpRequestMessage Request { get; }

    public HttpResponseMessage Response { get; set; } = new HttpResponseMessage(HttpStatusCode.NotFound);
}

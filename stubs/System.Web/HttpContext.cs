// Stand-in for System.Web.HttpContext / HttpContextWrapper (System.Web is not on .NET 10): the context of the
// current request, set by the host for the duration of the request.
using System.Collections;
using System.Collections.Specialized;

namespace System.Web;

public class HttpContext
{
    private static readonly AsyncLocal<HttpContext> _current = new();

    public HttpContext(string userHostAddress)
    {
        Request = new HttpRequest { UserHostAddress = userHostAddress };
    }

    public static HttpContext Current
    {
        get => _current.Value;
        set => _current.Value = value;
    }

    public IDictionary Items { get; } = new Hashtable();

    /// <summary>The IIS handler serving the request; a self-host has none.</summary>
    public object CurrentHandler { get; set; }

    public HttpRequest Request { get; }
}

public class HttpRequest
{
    public string UserHostAddress { get; set; }

    public NameValueCollection ServerVariables { get; } = new();
}

public class HttpContextWrapper
{
    private readonly HttpContext _context;

    public HttpContextWrapper(HttpContext context)
    {
        _context = context;
    }

    public HttpRequest Request => _context.Request;
}

// Stand-in for Microsoft.Owin.OwinMiddleware (Microsoft.Owin is not served here): one link of the OWIN pipeline.
namespace Microsoft.Owin;

public abstract class OwinMiddleware
{
    protected OwinMiddleware(OwinMiddleware next)
    {
        Next = next;
    }

    protected OwinMiddleware Next { get; set; }

    public abstract Task Invoke(IOwinContext context);
}

// Stand-in for System.Web.HttpContextExtensions.GetOwinContext from Microsoft.Owin.Host.SystemWeb (not served here):
// the OWIN context of the current System.Web request, kept in its Items.
using Microsoft.Owin;

namespace System.Web;

public static class OwinHttpContextExtensions
{
    public const string OwinContextKey = "owin.Context";

    /// <summary>
    /// Gives null when the item is missing, where the real GetOwinContext throws.
    /// </summary>
    public static IOwinContext GetOwinContext(this HttpContext context) => context?.Items[OwinContextKey] as IOwinContext;
}

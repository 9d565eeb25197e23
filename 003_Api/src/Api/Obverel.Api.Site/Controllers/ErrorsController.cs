using System.Net;
using System.Net.Http;
using System.Web.Http;
using Obverel.API.Infrastructure;
using Obverel.Resources.Globalization;

namespace Obverel.API.Controllers
{
    /// <summary>
    /// Answers the requests that no other route matches (the <see cref="WebAPIConfig.RouteNameForHTTP404ErrorRoute"/> route).
    /// </summary>
    public class ErrorsController : BaseController
    {
        public ErrorsController() : base(null)
        {
        }

        /// <summary>
        /// Returns 404 Not Found for the requested URL, whatever its method.
        /// </summary>
        [AcceptVerbs("GET", "POST", "PUT", "PATCH", "DELETE", "HEAD", "OPTIONS")]
        [ActionName(WebAPIConfig.ActionNameForHTTP404Error)]
        public HttpResponseMessage Handle404Error()
        {
            return Request.CreateErrorResponse(HttpStatusCode.NotFound, ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.HTTP404Error));
        }
    }
}

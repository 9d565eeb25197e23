/*
 * Selects the controller for each request, and when default selection fails with 404 Not Found,
 * adjusts the route data and selects again so the request reaches the Handle404Error action.
 */
using Obverel.API.Controllers;
using Obverel.API.Infrastructure;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace Obverel.API.Infrastructure
{
    public class CustomHttpControllerSelector : DefaultHttpControllerSelector
    {        
        public CustomHttpControllerSelector(HttpConfiguration configuration) : base(configuration)
        {            
        }

        public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            try
            {
                return base.SelectController(request);
            }
            catch (HttpResponseException ex)
            {
                var code = ex.Response.StatusCode;

                // Failures other than 404 are rethrown unchanged, keeping their original response.
                if (code != HttpStatusCode.NotFound)
                {
                    throw;
                }

                var requestRouteData = request.GetRouteData();

                Common.ConfigureRouteValuesForErrorController(requestRouteData, "Handle404Error");

                // This second attempt reads the route data changed just above; if it fails too,
                // that exception propagates to the caller.
                return base.SelectController(request);
            }
        }
    }
}

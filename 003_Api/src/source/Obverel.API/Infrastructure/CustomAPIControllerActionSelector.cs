/*
 * Selects the action through the normal Web API rules, then stamps an API version onto the chosen
 * action descriptor's properties. The version comes from a configured segment of the request URI,
 * or a configured default. If normal selection fails with 404 or 405, the context is rewired to
 * ErrorsController with "Handle404Error" route values and selection runs again. Any other HTTP
 * status is rethrown.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Obverel.API.Controllers;
using Obverel.Domain.Common.Properties;

namespace Obverel.API.Infrastructure
{
    public class CustomAPIControllerActionSelector : ApiControllerActionSelector
    {
        public override HttpActionDescriptor SelectAction(HttpControllerContext controllerContext)
        {
            HttpActionDescriptor action = null;

            try
            {
                string routeVersion = null;

                action = base.SelectAction(controllerContext);

                if (controllerContext.Request != null
                    && controllerContext.Request.RequestUri != null
                    && controllerContext.Request.RequestUri.Segments.Length >= CommonSettings.Default.APIRequestURISegmentIndexForVersion + 1)
                {
                    var segment = controllerContext.Request.RequestUri.Segments[CommonSettings.Default.APIRequestURISegmentIndexForVersion];

                    if (!string.IsNullOrWhiteSpace(segment))
                    {
                        routeVersion = segment.TrimEnd('/').ToLower();
                    }
                }
                
                object version = routeVersion ?? CommonSettings.Default.APIDefaultVersion;
                // Overwrites any version already stored under this key on the descriptor.
                action.Properties.AddOrUpdate(CommonSettings.Default.APIVersionPropertyNameForActionDescriptor, version, (key, existing) => version);
            }
            catch (HttpResponseException ex)
            {
                HttpStatusCode code = ex.Response.StatusCode;
                if (code != HttpStatusCode.NotFound && code != HttpStatusCode.MethodNotAllowed)
                {
                    throw;
                }

                // Clears the old controller and action values so they don't mix with the error
                // route values.
                controllerContext.RouteData.Values.Clear();
                Common.ConfigureRouteValuesForErrorController(controllerContext.RouteData, "Handle404Error");

                IHttpController httpController = new ErrorsController();
                controllerContext.Controller = httpController;
                controllerContext.ControllerDescriptor = new HttpControllerDescriptor(controllerContext.Configuration, "Errors", httpController.GetType());

                // This second selection is outside the try, so any failure here propagates to the
                // caller.
                action = base.SelectAction(controllerContext);
            }                      

            return action;
        }
    }
}

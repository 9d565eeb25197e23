using System.Web.Http.Routing;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    ///     Class providing commonly used constant values and helper functions used within the WEB API.
    /// </summary>
    public class Common
    {
        #region Public Fields

        /// <summary>
        ///     Value giving the HTTP header name for the warning header.
        /// </summary>
        public const string HttpHeaderNameForWarningHeader = "Warning";

        /// <summary>
        ///     Value giving the default warning code for warning header (use the standard warning code 299 for miscellaneous
        ///     persistent warnings).
        /// </summary>
        public const int DefaultWarningCodeForWarningHeader = 299;

        #endregion Public Fields

        #region Public Methods

        /// <summary>
        ///     Configures route values for error controller.
        /// </summary>
        /// <param name="routeData">   Information describing the route. </param>
        /// <param name="actionName">  Name of the action. </param>
        public static void ConfigureRouteValuesForErrorController(IHttpRouteData routeData, string actionName)
        {
            routeData.Values["controller"] = WebAPIConfig.ControllerNameForErrorsController;
            routeData.Values["action"] = actionName;
        }

        #endregion Public Methods
    }
}

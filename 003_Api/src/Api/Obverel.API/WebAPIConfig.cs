using System;
using System.Configuration;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Configuration;
using System.Web.Http;
using Obverel.API.Infrastructure;
using Obverel.Api.Site.Infrastructure.CustomHandlers;
using Obverel.Domain.Common.Properties;
using Newtonsoft.Json;

namespace Obverel.API
{
    /// <summary>
    ///     Class that can be used to centralize the configuration of various aspects of the HttpConfiguration object for the Web API.
    /// </summary>
    public static class WebAPIConfig
    {
        #region Public Fields

        /// <summary>
        ///     Value giving the RouteName for the Route which is used to process HTTP 404 errors.
        /// </summary>
        public const string RouteNameForHTTP404ErrorRoute = "HTTP404Error";

        /// <summary>
        ///     Value giving the name of the controller which is used to process HTTP errors.
        /// </summary>
        public const string ControllerNameForErrorsController = "Errors";

        /// <summary>
        ///     Value giving the name of the action within the Controller (named by the ControllerNameForErrorHandling member)
        ///     which is used to process HTTP 404 errors.
        /// </summary>
        public const string ActionNameForHTTP404Error = "Handle404Error";

        #endregion Public Fields

        #region Private Methods

        /// <summary>
        ///     Configures the routes used by the API.
        /// </summary>
        /// <param name="configuration">  The configuration. </param>
        private static void ConfigureRoutes(HttpConfiguration configuration)
        {
            // Route matching runs in table order, so attribute routes are mapped before the
            // conventional routes to take priority over them.
            configuration.MapHttpAttributeRoutes();

            //  We allow explicit attribute routing, fall-back (conventional) routing as well.  The explicit attribute routing & constraints should be defined prior to the 
            //    conventional routes which are placed at the end of the list.
            configuration.Routes.MapHttpRoute("DefaultApi",
                                              "v{versionID}/{controller}/{id}",
                                              new {versionID = CommonSettings.Default.CurrentAPIVersionNumber.ToString(CultureInfo.InvariantCulture), id = RouteParameter.Optional});

            // The catch-all {*url} matches any path, so it must stay last or it would shadow the
            // routes above. The constraint lets excluded paths skip this route instead of reaching
            // the 404 action.
            configuration.Routes.MapHttpRoute(RouteNameForHTTP404ErrorRoute,
                                              "{*url}",
                                              new
                                              {
                                                  controller = ControllerNameForErrorsController,
                                                  action = ActionNameForHTTP404Error
                                              },
                                              new
                                              {
                                                  urlIsNotExcluded = CommonSettings.Default.ELMAHPathExclusionConstraint
                                              });
        }

        /// <summary>
        ///     Configures the exception detail policy.
        /// </summary>
        /// <param name="configuration">  The configuration. </param>
        private static void ConfigureExceptionDetailPolicy(HttpConfiguration configuration)
        {
            //  We determine the exception detail policy prior to application of security precautions, as we need to take the existing
            //    CustomErrors mode of the site into account.
            var systemWebCustomErrorsSection = ConfigurationManager.GetSection("system.web/customErrors") as CustomErrorsSection;

            // Without a customErrors section, the policy is left at its current value.
            if (systemWebCustomErrorsSection != null)
            {
                IncludeErrorDetailPolicy includeErrorDetailPolicy;

                // RemoteOnly shows details to local requests only, On never shows them, and Off
                // always shows them.
                switch (systemWebCustomErrorsSection.Mode)
                {
                    case CustomErrorsMode.RemoteOnly:
                    {
                        includeErrorDetailPolicy = IncludeErrorDetailPolicy.LocalOnly;
                    }

                        break;
                    case CustomErrorsMode.On:
                    {
                        includeErrorDetailPolicy = IncludeErrorDetailPolicy.Never;
                    }

                        break;
                    case CustomErrorsMode.Off:
                    {
                        includeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
                    }

                        break;
                    default:
                        // Any other mode throws, which aborts registration rather than leaving the
                        // policy unset.
                        throw new ArgumentOutOfRangeException();
                }

                configuration.IncludeErrorDetailPolicy = includeErrorDetailPolicy;
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        ///     Invokes the Web API.Net HttpConfiguration's Register method and sets other custom configuration needed to secure
        ///     and support the WEB API.
        /// </summary>
        /// <param name="configuration">  The configuration. </param>
        public static void Register(HttpConfiguration configuration)
        {
            // Web API configuration and services

            //  We use a custom controller selector to support having multiple versions of the API that can be invoked concurrently.
            configuration.Services.Replace(typeof (System.Web.Http.Dispatcher.IHttpControllerSelector),
                                           new CustomHttpControllerSelector(GlobalConfiguration.Configuration));

            //  We replace the IHttpActionSelector with a custom version to allow us to normalize and bind all parameters without regard
            //    to their case.  Here we set the action selector pipeline after the Routing has been configured via attribute.
            configuration.Services.Replace(typeof (System.Web.Http.Controllers.IHttpActionSelector),
                                           new CustomAPIControllerActionSelector());

            //  We replace the IHttpExceptionHandler with a custom version in order to log exceptions for every API call.
            configuration.Services.Replace(typeof (System.Web.Http.ExceptionHandling.IExceptionHandler),
                                           new GlobalExceptionHandler());

            //  We replace the IHttpActionBinding with a custom version in order to provide a better error response and associated status code in 
            //    response to parameter value binding failures due to enumerated value name parsing.
            configuration.Services.Replace(typeof (System.Web.Http.Controllers.IActionValueBinder),
                                           new CustomActionValueBinder());

            //  We modify the formatters collection in order to support the JSON format properly.
            var xmlFormatter = configuration.Formatters.XmlFormatter;
            // The XML formatter is captured before the collection is cleared so it can be re-added
            // after the JSON formatter, putting JSON first. When no Accept type matches, content
            // negotiation falls back to the first formatter that can write the type.
            configuration.Formatters.Clear();

            configuration.Formatters.Remove(configuration.Formatters.JsonFormatter);

            configuration.Formatters.Add(new CustomJsonMediaTypeFormatter
                                         {
                                             SerializerSettings =
                                             {
                                                 NullValueHandling = NullValueHandling.Ignore
                                             }
                                         });
            // JsonFormatter resolves to the first formatter in the collection that is a
            // JsonMediaTypeFormatter, and is null when there is none. These settings therefore
            // apply to whichever formatter that is.
            configuration.Formatters.JsonFormatter.SupportedMediaTypes.Clear();
            configuration.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/json"));
            // Mapping text/html to JSON means browser requests that list text/html in Accept get
            // JSON rather than XML.
            configuration.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            // This replaces the whole settings object, so the NullValueHandling set in the
            // initializer above is discarded and only these values apply.
            // MissingMemberHandling.Error makes JSON bodies with unknown properties fail to
            // deserialize.
            configuration.Formatters.JsonFormatter.SerializerSettings = new JsonSerializerSettings
                                                                        {
                                                                            MissingMemberHandling = MissingMemberHandling.Error,
                                                                            NullValueHandling = NullValueHandling.Ignore
                                                                        };
            // Added after the JSON formatter so JSON keeps precedence in negotiation.
            configuration.Formatters.Add(xmlFormatter);
            configuration.Formatters.XmlFormatter.SupportedMediaTypes.Clear();
            configuration.Formatters.XmlFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/xml"));
            configuration.Formatters.XmlFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/xml"));

            // Message handlers see requests in the order added and responses in reverse. The
            // handlers added later sit closer to the controller.
            configuration.MessageHandlers.Add(new UserExecutionContextValidationHandler());
            configuration.MessageHandlers.Add(new ResponseMetadataHandler());

            // Compression is only added when the setting is enabled.
            if (CommonSettings.Default.EnableResponseCompression)
            {
                configuration.MessageHandlers.Add(new ResponseCompressionHandler());
            }

            ConfigureRoutes(configuration);

            ConfigureExceptionDetailPolicy(configuration);
        }

        #endregion Public Methods
    }
}

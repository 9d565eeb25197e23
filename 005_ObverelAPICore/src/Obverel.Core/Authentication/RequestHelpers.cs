/*
 * Adds an extension method that reads the client IP address from a Web API request message. It
 * covers both hosting under ASP.NET and self-hosting.
 */
using System.ServiceModel.Channels;
using System.Web;

namespace ObveRel.API.Core
{
    public static class RequestHelpers
    {
        /// <summary>
        /// Property key under which ASP.NET hosting stores the HttpContextWrapper on the request.
        /// </summary>
        private const string _requestPropertyForMSHTTPContext = "MS_HttpContext";
        
        //
        // Summary:
        //  http://stackoverflow.com/questions/3003433/how-to-get-client-ip-address-in-asp-net/36749758#36749758
        //
        public static string GetRequesterIPAddress(this System.Net.Http.HttpRequestMessage request)
        {
            string ipAddress = null;
            
            //Web-hosting:
            if (request.Properties.ContainsKey(_requestPropertyForMSHTTPContext))
            {
                HttpContextWrapper ctx = request.Properties[_requestPropertyForMSHTTPContext] as HttpContextWrapper;

                if (ctx != null)
                {
                    ipAddress = ctx.Request.UserHostAddress;
                }
            }
            //Self-hosting:
            else if (request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                RemoteEndpointMessageProperty remoteEndpoint = request.Properties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;

                if (remoteEndpoint != null)
                {
                    ipAddress = remoteEndpoint.Address;
                }
            }

            // Null when neither property exists or the stored object is not of the expected type.
            return ipAddress;
        }
    }
}

/*
 * Holds the OWIN authentication setup hook, which registers nothing on the given builder.
 */
using Owin;



namespace ObveRel.Web.Core
{
    public class ApplicationConfiguration
    {
        #region Initialization / Application Lifecycle Management
        public static void ConfigureAuthentication(IAppBuilder appBuilder)
        {
			
        }
        #endregion
    }
}

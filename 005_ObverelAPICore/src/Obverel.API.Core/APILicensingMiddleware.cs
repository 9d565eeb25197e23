using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Owin;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Resources.Globalization;

namespace Obverel.API.Core
{
    /// <summary>
    /// OWIN middleware in front of the whole API: every request passes only when the application's license (read from the
    /// database by <see cref="Domain.Business.Licensing.ApplicationLicense"/>) exists, has not expired and enables the API module;
    /// otherwise the request is refused with 403 Forbidden.
    /// </summary>
    public class APILicensingMiddleware : OwinMiddleware
    {
        private static readonly object _locker = new object();
        private static IApplicationLicense _applicationLicense;

        public APILicensingMiddleware(OwinMiddleware next) : base(next)
        {
        }

        /// <summary>
        /// The application's license, read once from the database.
        /// </summary>
        public static IApplicationLicense ApplicationLicense
        {
            get
            {
                lock (_locker)
                {
                    return _applicationLicense ??= new ApplicationLicense();
                }
            }
        }

        /// <summary>
        /// Whether the license allows the API to be used.
        /// </summary>
        public static bool IsLicensedForAPI(IApplicationLicense applicationLicense)
        {
            return applicationLicense != null
                   && !string.IsNullOrEmpty(applicationLicense.LicenseKeyText)
                   && applicationLicense.IsAPIModuleEnabled
                   && !applicationLicense.IsLicenseExpired();
        }

        public override async Task Invoke(IOwinContext context)
        {
            bool isLicensed;

            try
            {
                isLicensed = IsLicensedForAPI(ApplicationLicense);
            }
            catch (Exception)
            {
                // The license could not be read (no database, no key): the API stays closed.
                isLicensed = false;
            }

            if (!isLicensed)
            {
                context.Response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    Content = new StringContent(ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.APILicensingErrorMessage) ?? "The API is not licensed.")
                };
                return;
            }

            await Next.Invoke(context);
        }
    }
}

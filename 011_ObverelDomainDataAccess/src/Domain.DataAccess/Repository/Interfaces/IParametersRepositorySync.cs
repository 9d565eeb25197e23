using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models;
using System.Collections.Generic;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// Contains the synchronous methods that were created for Core, that should not be
    /// reimplemented when necessary. I.e. When the time comes to rewrite these based on CQRS, they
    /// should be removed along with any code that does not work asynchronously, i.e. CSR
    /// calls.
    /// </summary>
    public interface IParametersRepositorySync
    {
        void SetApplicationParameterSync(Globals.ApplicationParameter parameter, string value, string initiatingUserId);
        /// <summary>
        /// This overload is keyed by the enum, and the next one takes a raw name string, which
        /// accepts names outside Globals.ApplicationParameter.
        /// </summary>
        string GetParameterValueAsStringSync(Globals.ApplicationParameter parameter, string? defaultValue = null);
        string GetParameterValueAsStringSync(string parameter, string? defaultValue = null);
        /// <summary>
        /// Defaults to 0 unless the caller passes another value.
        /// </summary>
        int GetParameterValueAsIntSync(Globals.ApplicationParameter parameter, int defaultValue = 0);
        bool GetParameterValueAsBoolSync(Globals.ApplicationParameter parameter, bool defaultValue = false);
        IEnumerable<ApplicationParameterValue> GetAllParametersSync();
    }
}

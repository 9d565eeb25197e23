using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// This extends the synchronous interface, so one implementation serves both async and sync
    /// callers.
    /// </summary>
    public interface IParametersRepository : IParametersRepositorySync
    {
        Task<ApplicationFeatureState> GetApplicationFeatureState();
        Task<int> GetRemainingAgentLicenseCount();
        Task SetApplicationParameter(
            Globals.ApplicationParameter parameter, 
            string value, 
            string initiatingUserId);
        /// <summary>
        /// Unlike the sync string getter, this one takes no default value.
        /// </summary>
        Task<string> GetParameterValueAsString(Globals.ApplicationParameter parameter);
        Task<bool> GetParameterValueAsBool(Globals.ApplicationParameter parameter, bool defaultValue = false);
        /// <summary>
        /// The default is null unless the caller passes a value, so a null result needs handling.
        /// </summary>
        Task<DateTime?> GetParameterValueAsDateTime(Globals.ApplicationParameter parameter, DateTime? defaultValue = null);
        Task<IEnumerable<ApplicationParameterValue>> GetAllParameters();
        /// <summary>
        /// Names are matched by containment but values by equality.
        /// </summary>
        Task<IEnumerable<string>> GetNamesContainingWithValuesEqualTo(string nameContaining, string valueEqualTo);
        
        /// <summary>
        /// Retrieve the styles either from the server or the user profile.
        /// </summary>
        /// <param name="ownerType"></param>
        /// <param name="owner">For user, the value should either be the user's id or null for
        /// only server.
        ///
        /// If not null, this will retrieve the server and user styles.</param>
        /// <returns></returns>
        Task<Dictionary<string, string>> GetStyles(StyleOwnerType ownerType, string? owner = null);
    }
}

/*
 * Declares an asynchronous lookup that takes a set of application parameters and returns a
 * read-only dictionary of feature parameter models keyed by application parameter.
 */
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Infrastructure.Interfaces
{
    public interface IApplicationFeatureParameterInteractor
    {
        Task<IReadOnlyDictionary<Globals.ApplicationParameter, ApplicationFeatureParameterModel>> GenerateApplicationFeatureParameterModelDictionaryForApplicationParameterSetAsync(IEnumerable<Globals.ApplicationParameter> applicationParameterSetToQuery);
    }
}

/*
 * Builds a read-only dictionary of feature parameter models for a requested set of application
 * parameters. It reads each parameter's value as a string from the repository passed to the
 * constructor, awaiting one call at a time. It also decides whether a feature is enabled from such
 * a dictionary. Because that check is static, callers can build the dictionary once and query it
 * many times without holding the interactor.
 */
using System.Collections.ObjectModel;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.Domain.DataAccess.Infrastructure.Interactors;

public class ApplicationFeatureParameterInteractor : IApplicationFeatureParameterInteractor
{
    private readonly IParametersRepository _parameterRepository;

    private async Task<ApplicationFeatureParameterModel> GenerateApplicationFeatureEnabledStateContainerForParameterAsync(
        Globals.ApplicationParameter applicationParameter, IParametersRepository parameterRepository)
    {
        // The raw string value goes straight into the model; this method does no parsing or
        // validation of its own.
        var applicationFeatureParameterValue = await parameterRepository.GetParameterValueAsString(applicationParameter);
        var applicationFeatureParameter = new ApplicationFeatureParameterModel(applicationParameter, applicationFeatureParameterValue);

        return applicationFeatureParameter;
    }

    public ApplicationFeatureParameterInteractor(IParametersRepository parameterRepository)
    {
        this._parameterRepository = parameterRepository;
    }

    public async Task<IReadOnlyDictionary<Globals.ApplicationParameter, ApplicationFeatureParameterModel>> GenerateApplicationFeatureParameterModelDictionaryForApplicationParameterSetAsync(IEnumerable<Globals.ApplicationParameter> applicationParameterSetToQuery)
    {
        // The input is turned into a list once, so the count and indexed loop below read a single
        // snapshot rather than enumerating the source again.
        var responseModelAsList = applicationParameterSetToQuery.EmptyEnumerableIfNull().ToList();
        var responseModelAsListCount = responseModelAsList.Count;

        var responseModelTemporaryCollection = new Dictionary<Globals.ApplicationParameter, ApplicationFeatureParameterModel>(responseModelAsListCount);

        // The parameters are queried one after another, one repository call per parameter, not
        // concurrently.
        for (var i = 0; i < responseModelAsListCount; i++)
        {
            var applicationParameter = responseModelAsList[i];
            var applicationFeatureParameterModel = await this.
                GenerateApplicationFeatureEnabledStateContainerForParameterAsync(applicationParameter, this._parameterRepository);
            // Dictionary.Add throws ArgumentException if the input names the same parameter twice,
            // so duplicate input fails the whole call.
            responseModelTemporaryCollection.Add(applicationParameter, applicationFeatureParameterModel);
        }

        // The wrapper lets callers read the results but not change them through the returned
        // dictionary.
        var readOnlyResponseModelsContainer = new ReadOnlyDictionary<Globals.ApplicationParameter, ApplicationFeatureParameterModel>(responseModelTemporaryCollection);

        return readOnlyResponseModelsContainer;
    }

    /// <summary>
    /// Returns true only when all four checks pass: the dictionary is non-null, it holds the
    /// parameter, the parameter is defined, and the feature is enabled. For example, a parameter
    /// that was never queried, or one that is defined but disabled, both give false.
    /// </summary>
    public static bool IsApplicationFeatureEnabled(Globals.ApplicationParameter applicationParameterForFeature, IReadOnlyDictionary<Globals.ApplicationParameter, ApplicationFeatureParameterModel>? applicationFeatureStateContainerDictionary) =>
        applicationFeatureStateContainerDictionary != null &&
        applicationFeatureStateContainerDictionary.TryGetValue(applicationParameterForFeature, out var applicationState) &&
        applicationState.IsApplicationParameterForFeatureDefined &&
        applicationState.IsApplicationFeatureEnabled;
}

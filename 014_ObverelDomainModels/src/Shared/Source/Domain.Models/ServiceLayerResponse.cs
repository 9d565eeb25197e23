/*
 * A service result that carries no data, only a list of Information messages, and derives its
 * status from the kinds of those messages. Any Error subtype, Warning included, makes it
 * unsuccessful. Merging copies another response's messages into this one, and the OnSuccess and
 * OnFailure helpers run callbacks depending on the current status. PerformOperations runs
 * asynchronous steps in order, each one only while no error has been gathered, so the first
 * failing step stops the rest and its messages are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Models;

public class ServiceLayerResponse
{
    public List<Information> Information { get; } = [];
    /// <summary>
    /// The query is lazy, so it is re-evaluated on every enumeration and reflects messages added
    /// later.
    /// </summary>
    public IEnumerable<Error> GetErrors => Information.OfType<Error>().Cast<Error>();
    public bool IsSuccess => !Information.Any(i => i is Error);
    public bool HasErrors => Information.Any(i => i is Error);
    public bool IsAuthorizationError => Information.Any(e => e is Unauthorized);
    public bool IsFailure => Information.Any(e => e is Failure);
    public bool IsWarning => Information.Any(e => e is Warning);
    public bool IsNotFound => Information.Any(e => e is NotFound);
    public bool IsValidationError => Information.Any(e => e is ValidationError);
    public bool IsConflict => Information.Any(e => e is Conflict);

    public ServiceLayerResponse MergeInformation(ServiceLayerResponse other)
    {
        // A null response is ignored instead of throwing.
        if (other != null)
            Information.AddRange(other.Information);
        return this;
    }

    public ServiceLayerResponse MergeInformation(params ServiceLayerResponse[] responses)
    {
        foreach (var childServiceLayerResponse in responses)
        {
            MergeInformation(childServiceLayerResponse);
        }

        return this;
    }


    /// <summary>
    /// The operation is not invoked at all when this response already holds an error.
    /// </summary>
    public async Task<ServiceLayerResponse> MergeInformationAsync(Func<Task<ServiceLayerResponse>> operation)
    {
        if (IsSuccess)
        {
            MergeInformation(await operation());
        }
        return this;
    }

    public ServiceLayerResponse OnSuccess(Action action)
    {
        if (IsSuccess)
        {
            action();
        }
        return this;
    }

    public ServiceLayerResponse OnFailure(Action action)
    {
        if (!IsSuccess)
        {
            action();
        }
        return this;
    }

    public async Task<ServiceLayerResponse> OnSuccessAsync(Func<Task> asyncAction)
    {
        if (IsSuccess)
        {
            await asyncAction();
        }
        return this;
    }

    public async Task<ServiceLayerResponse> OnFailureAsync(Func<Task> asyncAction)
    {
        if (!IsSuccess)
        {
            await asyncAction();
        }
        return this;
    }

    public async Task<ServiceLayerResponse> PerformOperations(List<Func<Task<ServiceLayerResponse>>> operations)
    {
        foreach (var operation in operations)
        {
            await PerformOperationIfSuccessAsync(operation);
        }
        return this;
    }

    /// <summary>
    /// The operation runs only when no error existed beforehand; both OnSuccessAsync and
    /// MergeInformationAsync test IsSuccess first.
    /// </summary>
    public async Task<ServiceLayerResponse> PerformOperationIfSuccessAsync(Func<Task<ServiceLayerResponse>> operation)
        => await OnSuccessAsync(() => MergeInformationAsync(operation));
}

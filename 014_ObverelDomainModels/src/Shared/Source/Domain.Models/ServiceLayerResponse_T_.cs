/*
 * Adds a Data payload to the base response, along with chaining helpers that act on the data only
 * while the response is successful. The OnSuccess and OnFailure family is redeclared with new so
 * that chains keep the generic type. A call made through a base-typed reference reaches the base
 * version, which returns the non-generic type.
 */
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Models;

public class ServiceLayerResponse<T> : ServiceLayerResponse
{
    public ServiceLayerResponse()
    {
    }

    public ServiceLayerResponse(T data)
    {
        Data = data;
    }

    public T? Data { get; set; }

    public ServiceLayerResponse<T> AddInfo<I>(string message) where I : Information, new()
    {
        Information.Add(new I { Description = message });
        return this;
    }

    public ServiceLayerResponse<T> AddInfo<I>() where I : Information, new() => AddInfo<I>(null);

    /// <summary>
    /// Messages are always appended, but Data is replaced only when the other response has non-null
    /// data, so a null payload leaves the current Data in place.
    /// </summary>
    public ServiceLayerResponse<T> Merge(ServiceLayerResponse<T> other)
    {
        if (other != null)
        {
            Information.AddRange(other.Information);
            if (other.Data != null)
            {
                Data = other.Data;
            }
        }
        return this;
    }

    public async Task<ServiceLayerResponse<T>> MergeAsync(Func<Task<ServiceLayerResponse<T>>> operation)
    {
        if (IsSuccess)
        {
            Merge(await operation());
        }
        return this;
    }

    /// <summary>
    /// Messages are copied even on failure. The transformer runs only when Data is non-null and
    /// there are no errors; otherwise the new Data stays at its default.
    /// </summary>
    public ServiceLayerResponse<TResult> Transform<TResult>(Func<T, TResult> transformer)
    {
        var response = new ServiceLayerResponse<TResult>();
        response.Information.AddRange(Information);
        if (Data != null && IsSuccess)
        {
            response.Data = transformer(Data);
        }
        return response;
    }

    public ServiceLayerResponse<T> OnData(Action<T> action)
    {
        if (Data != null && IsSuccess)
        {
            action(Data);
        }
        return this;
    }

    public async Task<ServiceLayerResponse<T>> OnDataAsync(Func<T, Task> asyncAction)
    {
        if (Data != null && IsSuccess)
        {
            await asyncAction(Data);
        }
        return this;
    }

    public new ServiceLayerResponse<T> OnSuccess(Action action)
    {
        if (IsSuccess)
        {
            action();
        }
        return this;
    }

    public new ServiceLayerResponse<T> OnFailure(Action action)
    {
        if (!IsSuccess)
        {
            action();
        }
        return this;
    }

    public async new Task<ServiceLayerResponse<T>> OnSuccessAsync(Func<Task> asyncAction)
    {
        if (IsSuccess)
        {
            await asyncAction();
        }
        return this;
    }

    public async new Task<ServiceLayerResponse<T>> OnFailureAsync(Func<Task> asyncAction)
    {
        if (!IsSuccess)
        {
            await asyncAction();
        }
        return this;
    }

    /// <summary>
    /// On success, Data is overwritten with whatever the action returns, including null. On
    /// failure, the action is skipped and Data is left unchanged.
    /// </summary>
    public async Task<ServiceLayerResponse<T>> PerformActionAndSetResultAsync(Func<Task<T>> asyncAction)
    {
        if (IsSuccess)
        {
            Data = await asyncAction();
        }
        return this;
    }
}

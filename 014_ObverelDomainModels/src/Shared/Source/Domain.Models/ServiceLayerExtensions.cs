/*
 * Extension helpers that append Information items to a response and return the same instance so
 * calls can be chained. Convert maps a response's data to another type and carries its messages
 * across. HandleException records a generic Failure, which makes IsSuccess false.
 */
using System;

namespace Obverel.Domain.Models;

public static class ServiceLayerExtensions
{
    public static ServiceLayerResponse<TNew> Convert<TOld, TNew>(this ServiceLayerResponse<TOld> slr, Func<TOld, TNew> conversion)
    {
        // The conversion runs even when the response has errors. It is skipped only when Data is
        // null, in which case the new Data keeps its default.
        var retVal = new ServiceLayerResponse<TNew>(slr.Data is null ? default! : conversion(slr.Data));
        retVal.Information.AddRange(slr.Information);
        return retVal;
    }

    public static ServiceLayerResponse<T> AddInfo<I, T>(this ServiceLayerResponse<T> slr, string message) where I : Information, new()
    {
        slr.Information.Add(new I { Description = message });
        return slr;
    }

    public static ServiceLayerResponse<T> AddInfo<T>(this ServiceLayerResponse<T> slr, System.Collections.Generic.IEnumerable<Information> info)
    {
        slr.Information.AddRange(info);
        return slr;
    }

    public static ServiceLayerResponse AddInfo<I>(this ServiceLayerResponse slr, string message) where I : Information, new()
    {
        slr.Information.Add(new I { Description = message });
        return slr;
    }

    public static ServiceLayerResponse AddInfo<I>(this ServiceLayerResponse slr) where I : Information, new()
        => slr.AddInfo<I>(null);

    public static ServiceLayerResponse AddInfo(this ServiceLayerResponse slr, System.Collections.Generic.IEnumerable<Information> info)
    {
        slr.Information.AddRange(info);
        return slr;
    }

    public static ServiceLayerResponse HandleException(this ServiceLayerResponse slr)
        => slr.AddInfo<Failure>("An unrecoverable error was encountered.");

    /// <summary>
    /// This resolves to the instance AddInfo on ServiceLayerResponse&lt;T&gt;, because instance
    /// members take precedence over extension methods.
    /// </summary>
    public static ServiceLayerResponse<TModel> HandleException<TModel>(this ServiceLayerResponse<TModel> slr)
        => slr.AddInfo<Failure>("An unrecoverable error was encountered.");
}

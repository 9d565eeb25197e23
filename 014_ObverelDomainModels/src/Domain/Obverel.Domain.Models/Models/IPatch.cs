/*
 * Exposes an ordered list of patch requests; PatchOperation names add, replace and remove.
 */
namespace Obverel.Domain.Models;

using System.Collections.Generic;

public interface IPatch
{
    IList<PatchRequest> Operations { get; }
}

public enum PatchOperation
{
    Add,
    Replace,
    Remove
}

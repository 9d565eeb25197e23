/*
 * Returns labels synchronously as a read-only dictionary from string to string.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Business.Labels.Interfaces
{
    public interface ILabelInteractor
    {
        IReadOnlyDictionary<string, string> GetLabels();
    }
}

/*
 * Reads the special function labels, either as an async task or as a blocking call.
 */
using Obverel.Domain.DataAccess.Models.SpecialFunctions;

namespace Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;

public interface ISpecialFunctionRepository
{
    Task<SpecialFunctionLabels> GetSpecialFunctionLabels();

    SpecialFunctionLabels GetSpecialFunctionLabelsSync();
}

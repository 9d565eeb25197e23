/*
 * Declares no members beyond those inherited from IActivatable.
 */
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.SoftwareLicensesSearchResults.Interfaces
{
    public interface ISoftwareLicensesSearchResultsRepository : IActivatable
    {
    }
}

/*
 * Interface whose only operations are the inherited on/off toggle.
 */
using Obverel.Domain.Business.Common.Interfaces;

namespace Obverel.Domain.Business.SoftwareLicensesSearchResults.Interfaces;

public interface ISoftwareLicensesSearchResultsInteractor : IActiveToggle
{
}

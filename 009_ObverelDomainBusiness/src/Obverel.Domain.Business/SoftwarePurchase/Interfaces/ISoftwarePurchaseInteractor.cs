/*
 * Interface whose only operations are the inherited on/off toggle.
 */
using Obverel.Domain.Business.Common.Interfaces;

namespace Obverel.Domain.Business.SoftwarePurchase.Interfaces;

public interface ISoftwarePurchaseInteractor : IActiveToggle
{
}

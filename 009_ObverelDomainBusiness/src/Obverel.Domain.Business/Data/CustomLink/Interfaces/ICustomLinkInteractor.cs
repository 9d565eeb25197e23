using Obverel.Domain.Business.Common.Interfaces;
namespace Obverel.Domain.Business.CustomLink.Interfaces;

/// <summary>
/// The interactor's operations: switching an entry on or off.
/// </summary>
public interface ICustomLinkInteractor : IActiveToggle
{
}

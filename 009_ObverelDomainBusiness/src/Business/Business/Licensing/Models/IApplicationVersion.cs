/*
 * A version name and numeric ID pair, with ToString redeclared on the contract.
 */
namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IApplicationVersion
{
    string VersionName { get; }
    int VersionId { get; }

    string ToString();
}

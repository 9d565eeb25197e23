/*
 * Supplies ReferenceDataColumn sets for a given initiating user; the exporters' template methods
 * take this same type.
 */
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using Obverel.Domain.Business.Users.Interfaces;
namespace Obverel.Domain.Business.EntityImports.Exporting.Interfaces;

public interface IReferenceDataProvider
{
    Task<IEnumerable<ReferenceDataColumn>> GetReferenceDataColumns(IUserIds initiatingUser);
}

/*
 * Declares a step that adds user and organization visibility tables to a SqlKata query for a
 * context user, changing the passed query since nothing is returned.
 */
using Obverel.Domain.Models.Visibility;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;

public interface IUserAndOrgVisibilityWrapper
{
    void AppendUserAndOrgVisibilityTablesToQuery(Query query, ContextUser contextUser);
}

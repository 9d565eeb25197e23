/*
 * Translates a TemplateFilter into SqlKata conditions, applying its Id to u.UserID and its Iid to
 * u.UserNbr through shared filter helpers.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Template;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository
{
    public static class TemplateRepositoryExtensions
    {
        public static Query AddFilters(this Query query, TemplateFilter filter)
        {
            return query
                .DefaultStringFilter(filter.Id, "u.UserID")
                .DefaultIntFilter(filter.Iid, "u.UserNbr");
        }
    }
}

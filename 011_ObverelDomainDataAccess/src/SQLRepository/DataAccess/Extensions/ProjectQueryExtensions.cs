/*
 * SQL Server select helpers that write raw expressions, inserting the given column and alias as
 * is.
 */
using Obverel.Domain.Models.Filters;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Projects;

public static class ProjectQueryExtensions
{
    public static Query SelectActualHours(this Query query, string columnName, string alias)
    {
        // Null counts as 0; a value of 1.5 becomes 36.
        return query.SelectRaw($"(ISNULL({columnName}, 0) * 24) AS {alias}");
    }

    public static Query SelectStatusAsBoolean(this Query query, string columnName, string alias)
    {
        // NULL yields 0.
        return query.SelectRaw($"CASE When {columnName} = 'Open' THEN 1 ELSE 0 END AS {alias}");
    }
}

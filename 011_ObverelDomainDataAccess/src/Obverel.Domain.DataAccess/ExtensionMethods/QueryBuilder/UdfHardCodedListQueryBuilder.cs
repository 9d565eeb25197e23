/*
 * Builds a select over one numbered user-defined list table for Users or Organizations, and can
 * append it to a query with UNION ALL. The number is the list's offset from firstListId plus one.
 * For "Users", listId 7 and firstListId 5 give table UsersUDef3, with columns UsersUDef3 AS Value,
 * UsersUDef3ID as Id, DisplayOrder and 7 as Udf.
 */
namespace Obverel.Domain.DataAccess.QueryBuilder;

using SqlKata;
using System.Collections.Generic;

public static class UdfHardCodedListQueryBuilder
{
    /// <summary>
    /// Both maps are keyed by entityFor, and any other key makes the indexer throw
    /// KeyNotFoundException. The maps differ only for Organizations, whose table and column
    /// prefixes differ.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> _tablePrefixes = new Dictionary<string, string>
    {
        { "Users", "UsersUDef" },
        { "Organizations", "OrganizationsUserDef" }
    };

    private static readonly IReadOnlyDictionary<string, string> _fieldsPrefixes = new Dictionary<string, string>
    {
        { "Users", "UsersUDef" },
        { "Organizations", "OrgUserDef" }
    };

    public static Query AddUdfListUnion(this Query query, string entityFor, int listId, int firstListId) 
        => query.UnionAll(GenerateUdfListQuery(entityFor, listId, firstListId));

    public static Query GenerateUdfListQuery(string entityFor, int listId, int firstListId)
        => new Query($"{_tablePrefixes[entityFor]}{(listId - firstListId) + 1}")
            .SelectRaw($"{listId} as Udf")
            .Select(
                $"{_fieldsPrefixes[entityFor]}{(listId - firstListId) + 1} AS Value",
                $"{_fieldsPrefixes[entityFor]}{(listId - firstListId) + 1}ID as Id",
                "DisplayOrder");
}

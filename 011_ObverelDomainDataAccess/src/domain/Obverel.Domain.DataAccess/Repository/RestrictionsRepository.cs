/*
 * Stores, reads and checks restriction rows that tie an item, such as an issue type, KB article or
 * task, to a group or organization. Most reads union the group and organization restriction views,
 * either as raw SQL or as SqlKata queries compiled to SQL with named bindings, and Dapper maps the
 * rows. Every query turns the entity type into its stored Item string through one shared static
 * dictionary. Writes insert into or delete from SharedWith, and deletes pass the initiating user
 * to an audit procedure. Search pages its rows and then decodes stored names per item type; access
 * checks try group membership first and fall back to the primary organization.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.QueryBuilder;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Restrictions;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository;

/// <summary>
/// Obverel.Domain.DataAccess repository to handle all
/// queries against Restrictions.
/// </summary>
public class RestrictionsRepository : DapperRepository, IRestrictionsRepository
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="RestrictionsRepository"/> class.
    /// </summary>
    /// <param name="connection">
    /// A representation of the connection to the database.
    /// </param>
    /// <param name="logger">
    /// An instance of an ILogger for RestrictionsRepository.
    /// </param>
    public RestrictionsRepository(IDbConnection connection, ILogger<RestrictionsRepository> logger)
        : base(connection, logger)
    { }

    /// <inheritdoc/>
    public async Task<IEnumerable<Models.SharedWith>?> GetRestrictionsByRestrictedEntity(RestrictedEntityType entityType, string id)
    {
        // The CTE merges group and organization restrictions with UNION ALL, so matching rows from
        // both views are all kept. The leading semicolon ends any earlier statement before WITH
        // begins.
        var sql = @"
                ;WITH Restrictions AS
                (
                    SELECT
                        [gr].[SharedWithID],
                        [gr].[Item],
                        [gr].[ItemID],
                        [gr].[WithWhom],
                        [gr].[WithWhomID]
                    FROM [vwGroupRestrictions] [gr]
                    UNION ALL
                    SELECT
                        [or].[SharedWithID],
                        [or].[Item],
                        [or].[ItemID],
                        [or].[WithWhom],
                        [or].[WithWhomID]
                    FROM [vwOrganizationRestrictions] [or]
                )
                SELECT *
                FROM [Restrictions] [r]
                WHERE
                    [r].[Item] = @EntityType
                    AND [r].[ItemID] = @EntityTypeId";

        // GetEntityTypeName gives string.Empty for a type missing from the dictionary instead of
        // throwing, so such a call still runs the query.
        IEnumerable<Models.SharedWith> restrictions = await _connection.QueryAsync<Models.SharedWith>(sql, new { EntityType = GetEntityTypeName(entityType), EntityTypeId = id });

        // ToList returns a materialized list, and the null-conditional keeps the nullable return
        // type.
        return restrictions?.ToList();
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<Restriction>> GetNamedRestrictionsByRestrictedEntity(RestrictedEntityType entityType, string id,
        CancellationToken cancellationToken = default)
    {
        // The Restrictions source comes from the WithAllRestrictions extension, and
        // IncludeEntityName supplies the item's name keyed on r.ItemId. WithWhomName falls back to
        // the raw WithWhomID when no name is stored.
        SqlResult q = Compile(new Query("Restrictions AS r")
            .WithAllRestrictions()
            .IncludeEntityName(entityType, "r.ItemId")
            .Select("r.{Item, ItemId, WithWhom, WithWhomID}")
            .SelectRaw("ISNULL(r.WithWhomName, r.WithWhomID) AS WithWhomName")
            .Where("r.Item", GetEntityTypeName(entityType))
            .Where("r.ItemID", id));

        // CommandDefinition carries the cancellation token into Dapper. Unlike Search, these rows
        // are returned without running DecodeNames.
        return await _connection.QueryAsync<Restriction>(
            new CommandDefinition(q.Sql, q.NamedBindings, cancellationToken: cancellationToken)
        );
    }

    /// <inheritdoc/>
    public async Task<Paged<Restriction>?> Search(RestrictionFilter filter,
      CancellationToken cancellationToken = default)
    {
        // This query matches GetNamedRestrictionsByRestrictedEntity except for two steps: the item
        // id passes through DefaultStringFilter on r.ItemID instead of an exact Where, and
        // AddPaging applies the filter's paging.
        SqlResult q = Compile(new Query("Restrictions AS r")
            .WithAllRestrictions()
            .IncludeEntityName(filter.EntityType, "r.ItemId")
            .Select("r.{Item, ItemId, WithWhom, WithWhomID }")
            .SelectRaw("ISNULL(r.WithWhomName, r.WithWhomID) AS WithWhomName")
            .Where("r.Item", GetEntityTypeName(filter.EntityType))
            .DefaultStringFilter(filter.EntityId, "r.ItemID")
            .AddPaging(filter));

        // Rows are read as PagedRestriction so the TotalItems column can be mapped. The selector
        // returns null for a row whose Item is null and passes every other row through unchanged.
        var queryResult = await _connection.QueryPagedResourceAsync<PagedRestriction, Restriction>(q,
          static (PagedRestriction? r) => r?.Item is null ? null : r, cancellationToken);

        // Names are decoded only after paging, so the counts and ordering come from the stored,
        // encoded values.
        return DecodeNames(queryResult);
    }

    /// <summary>
    /// Builds a new page with the same TotalItems and decodes each item in order, leaving the input
    /// page unchanged.
    /// </summary>
    private static Paged<Restriction> DecodeNames(Paged<Restriction> pagedRestrictions)
    {
        var paged = new Paged<Restriction>(pagedRestrictions.TotalItems);

        foreach (Restriction restriction in pagedRestrictions.Items)
        {
            paged.Items.Add(DecodeNames(restriction));
        }

        return paged;
    }

    /// <summary>
    /// Only these six properties are copied, so any other Restriction property keeps its default in
    /// the result. The item name and the with-whom name are each decoded by their own type.
    /// </summary>
    private static Restriction DecodeNames(Restriction restriction) => new()
    {
        Item = restriction.Item,
        ItemId = restriction.ItemId,
        ItemName = DecodeName(restriction.Item, restriction.ItemName),
        WithWhom = restriction.WithWhom,
        WithWhomId = restriction.WithWhomId,
        WithWhomName = DecodeName(restriction.WithWhom, restriction.WithWhomName),
    };

    /// <summary>
    /// The decoder is chosen by the lowercased type. For example, "SubType-1" becomes "subtype-1"
    /// and uses the doubled-apostrophe HTML decoder. "group" and "organization" each use their own
    /// decoder, while "issuehubtab" and any unlisted type come back unchanged. A null itemType
    /// throws in ToLowerInvariant.
    /// </summary>
    private static string DecodeName(string itemType, string encodedItemName) =>
      itemType.ToLowerInvariant() switch
      {
          "issuehubtab" => encodedItemName,
          "issuetype" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "kbarticle" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "kbcategory" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "subtype-1" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "subtype-2" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "subtype-3" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "subtype-4" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "task" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "taskgroup" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "customlinks" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "quickpick" => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedItemName),
          "group" => LegacyEncoding.DoubleApostropheAndGreaterThanLessThanSymbols.Decode(encodedItemName),
          "organization" => LegacyEncoding.HtmlOnlyEncoder.Decode(encodedItemName),
          _ => encodedItemName,
      };

    /// <inheritdoc/>
    public Task<IEnumerable<Models.GroupSharedWith>?> GetGroupRestrictionsByEntityType(RestrictedEntityType entityType)
    {
        // The Where conditions on the joined GRU columns drop rows that have no matching user, so
        // only rows joined to an active user whose RecordType is Group are returned.
        Query q = new Query("vwGroupRestrictions as GR")
            .Where("gr.Item", GetEntityTypeName(entityType))
            .Select("Gr.{ItemId}", "GRU.{UserId as SharedGroupId, UserNbr as SharedGroupNbr}")
            .LeftJoin("Users AS GRU", "GRU.UserId", "GR.WithWhomId")
            .Where("GRU.RecordType", "Group")
            .WhereFalse("GRU.Inactive");

        // The compiled SQL and its named bindings go to the base ExecuteQuery.
        SqlResult result = Compile(q);

        return this.ExecuteQuery<Models.GroupSharedWith>(result.Sql, result.NamedBindings);
    }

    /// <inheritdoc/>
    public Task<IEnumerable<Models.OrganizationSharedWith>?> GetOrganizationRestrictionRestrictionsByEntityType(RestrictedEntityType entityType)
    {
        // Because of the left join, a restriction whose WithWhomId matches no organization is
        // still returned, with a null OrganizationId.
        Query q = new Query("VwOrganizationRestrictions as or")
            .Where("or.Item", GetEntityTypeName(entityType))
            .Select("or.ItemId", "oro.OrganizationId")
            .LeftJoin("Organizations AS oro", "oro.OrganizationId", "or.WithWhomId");

        SqlResult result = Compile(q);

        return this.ExecuteQuery<Models.OrganizationSharedWith>(result.Sql, result.NamedBindings);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<Models.SharedWith>?> GetRestrictionsByRestrictedEntityType(RestrictedEntityType entityType)
    {
        // The same union as GetRestrictionsByRestrictedEntity, filtered by Item only, so it
        // returns every restriction for that entity type.
        var sql = @"
                ;WITH Restrictions AS
                (
                    SELECT
                        [gr].[SharedWithID],
                        [gr].[Item],
                        [gr].[ItemID],
                        [gr].[WithWhom],
                        [gr].[WithWhomID]
                    FROM [vwGroupRestrictions] [gr]
                    UNION ALL
                    SELECT
                        [or].[SharedWithID],
                        [or].[Item],
                        [or].[ItemID],
                        [or].[WithWhom],
                        [or].[WithWhomID]
                    FROM [vwOrganizationRestrictions] [or]
                )
                SELECT *
                FROM [Restrictions] [r]
                WHERE
                    [r].[Item] = @EntityType";

        IEnumerable<Models.SharedWith> restrictions = await ExecuteQuery<Models.SharedWith>(sql, new { EntityType = GetEntityTypeName(entityType) });

        return restrictions?.ToList();
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<Models.SharedWith>?> GetRestrictionsByRestrictedTo(RestrictedToType restrictedToType, string id)
    {
        // Dapper expands "IN @Items" into one parameter per value. With the twelve dictionary
        // values, only rows whose Item is a mapped entity type are returned.
        var sql = @"
                ;WITH Restrictions AS
                (
                    SELECT
                        [gr].[SharedWithID],
                        [gr].[Item],
                        [gr].[ItemID],
                        [gr].[WithWhom],
                        [gr].[WithWhomID]
                    FROM [vwGroupRestrictions] [gr]
                    UNION ALL
                    SELECT
                        [or].[SharedWithID],
                        [or].[Item],
                        [or].[ItemID],
                        [or].[WithWhom],
                        [or].[WithWhomID]
                    FROM [vwOrganizationRestrictions] [or]
                )
                SELECT *
                FROM [Restrictions] [r]
                WHERE
                    [r].[WithWhom] = @WithWhom
                    AND [r].[WithWhomID] = @WithWhomId
                    AND [r].[Item] IN @Items";

        // The enum member's name, from ToString, is the value matched against WithWhom.
        IEnumerable<Models.SharedWith> restrictions = await ExecuteQuery<Models.SharedWith>(sql,
            new
            {
                WithWhom = restrictedToType.ToString(),
                WithWhomId = id,
                Items = _restrictionItemDictionary.Values
            });

        return restrictions?.ToList();
    }

    /// <inheritdoc/>
    public async Task DeleteRestrictionsForRestrictedEntity(RestrictedEntityType entityType, string id,
        string initiatingUserId)
    {
        // OUTPUT collects the key of each deleted SharedWith row into the table variable, tagged
        // with the table name. The procedure then receives those keys together with the initiating
        // user. All of this must run as one batch, because the table variable exists only within
        // the batch.
        var sql = @"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;
                DELETE FROM [SharedWith]
                OUTPUT 'SharedWith' AS ChangedTable, [DELETED].[SharedWithID] AS RowKey INTO @rowKeysDeleted
                WHERE [Item] = @EntityType AND [ItemID] = @EntityId
                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted";

        await ExecuteNonQuery(sql, new
        {
            EntityType = GetEntityTypeName(entityType),
            EntityId = id,
            initiatingUserId
        });
    }

    /// <inheritdoc/>
    public async Task SaveRestrictions(RestrictedEntityType entityType, string entityId, RestrictedToType restrictedToType,
        IEnumerable<string> restrictedToIds, string initiatingUserId)
    {
        // Inserts run one at a time, each awaited before the next. An empty sequence inserts
        // nothing, a repeated id is inserted again, and an exception stops the loop after the rows
        // already written.
        foreach (var restrictedToId in restrictedToIds)
        {
            await SaveRestriction(entityType, entityId, restrictedToType, restrictedToId, initiatingUserId);
        }
    }

    /// <inheritdoc/>
    public async Task SaveRestriction(RestrictedEntityType entityType, string entityId, RestrictedToType restrictedToType,
        string restrictedToId, string initiatingUserId)
    {
        // ModifiedDate comes from the database server's GETDATE, not from the application clock.
        var sql = @"
                INSERT INTO [SharedWith] ([Item], [ItemID], [WithWhom], [WithWhomID], [ModifiedBy], [ModifiedDate])
                VALUES (@EntityType, @EntityId, @RestrictedToType, @RestrictedToId, @initiatingUserId, GETDATE());";

        await ExecuteNonQuery(sql, new
        {
            EntityType = GetEntityTypeName(entityType),
            EntityId = entityId,
            RestrictedToType = restrictedToType.ToString(),
            RestrictedToId = restrictedToId,
            initiatingUserId
        });
    }

    /// <inheritdoc/>
    public async Task<bool> DoesUserHaveAccessToRestrictedEntity(string userId, RestrictedEntityType entityType, string id)
    {
        // A true result from the group check skips the organization query entirely.
        var userHasAccess = await IsUserRestrictedByGroup(userId, entityType, id);
        if (!userHasAccess)
        {
            // Its possible that the user has access due to beloning to an organization
            userHasAccess = await IsUserRestrictedByOrganization(userId, entityType, id);
        }

        return userHasAccess;
    }

    private async Task<bool> IsUserRestrictedByGroup(string userId, RestrictedEntityType entityType, string entityTypeId)
    {
        // Counts restriction rows for the item whose WithWhomID is a group the user belongs to.
        // The join to Users also requires that the user row exists.
        var sql = @"
                SELECT COUNT(1)
                FROM [vwGroupRestrictions] [gr]
                INNER JOIN [GroupsMembers] [gm] ON [gm].[GroupID] = [gr].[WithWhomID]
                INNER JOIN [Users] [u] ON [gm].[UserID] = [u].[UserID]
                WHERE
                    [u].[UserID] = @UserId
                    AND [gr].[Item] = @EntityType
                    AND [gr].[ItemID] = @EntityTypeId";

        // Any count above zero means the user is reached through at least one group.
        var count = await this.ExecuteScalar<int>(sql, new { UserId = userId, EntityType = GetEntityTypeName(entityType), EntityTypeId = entityTypeId });

        return count > 0;
    }

    private async Task<bool> IsUserRestrictedByOrganization(string userId, RestrictedEntityType entityType, string entityTypeId)
    {
        // Only the user's PrimaryOrganizationId is matched, through the view's WithWhomIDConverted
        // column. Membership in any other organization does not grant access.
        var sql = @"
                SELECT COUNT(1)
                FROM [vwOrganizationRestrictions] [or]
                INNER JOIN [Users] [u] ON [or].[WithWhomIDConverted] = [u].[PrimaryOrganizationId]
                WHERE
                    [u].[UserID] = @UserId
                    AND [or].[Item] = @EntityType
                    AND [or].[ItemID] = @EntityTypeId";

        var count = await ExecuteScalar<int>(sql, new { UserId = userId, EntityType = GetEntityTypeName(entityType), EntityTypeId = entityTypeId });

        return count > 0;
    }

    /// <summary>
    /// Maps each entity type to the Item string stored in SharedWith. GetRestrictionsByRestrictedTo
    /// uses the values as its Item list, so adding an entry here also widens that query.
    /// </summary>
    private static readonly IDictionary<RestrictedEntityType, string> _restrictionItemDictionary = new Dictionary<RestrictedEntityType, string>
    {
        { RestrictedEntityType.IssueType, "IssueType" },
        { RestrictedEntityType.KBArticle, "KBArticle" },
        { RestrictedEntityType.KBCategory, "KBCategory" },
        { RestrictedEntityType.SubType1, "SubType-1" },
        { RestrictedEntityType.SubType2, "SubType-2" },
        { RestrictedEntityType.SubType3, "SubType-3" },
        { RestrictedEntityType.SubType4, "SubType-4" },
        { RestrictedEntityType.Task, "Task" },
        { RestrictedEntityType.TaskGroup, "TaskGroup" },
        { RestrictedEntityType.IssueHubTab, "IssueHubTab" },
        { RestrictedEntityType.CustomLinks, "CustomLinks" },
        { RestrictedEntityType.QuickPick, "QuickPick" },
    };

    /// <summary>
    /// A type with no entry yields string.Empty, which is bound as the Item value.
    /// </summary>
    internal static string GetEntityTypeName(RestrictedEntityType entityType) =>
        _restrictionItemDictionary.TryGetValue(entityType, out string name)
            ? name
            : string.Empty;

    /// <summary>
    /// Adds the TotalItems column that the paged query returns on each row, so
    /// QueryPagedResourceAsync can read the total alongside the restriction fields.
    /// </summary>
    private class PagedRestriction : Restriction, IPagedSql
    {
        public int TotalItems
        {
            get; set;
        }
    }
}

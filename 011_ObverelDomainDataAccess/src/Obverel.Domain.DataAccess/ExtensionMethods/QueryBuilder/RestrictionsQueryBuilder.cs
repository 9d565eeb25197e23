/*
 * Adds row-level restriction logic to SqlKata queries. AddRestrictions attaches a Restrictions CTE
 * that expands group and organization restrictions into one row per user. It joins that CTE to the
 * caller's rows by item id and keeps only the rows the given user may see. WithAllRestrictions
 * instead attaches a Restrictions CTE listing every group and organization share with a readable
 * name, and IncludeEntityName then joins a per-type lookup table to add an ItemName column.
 */
using Obverel.Domain.Models.Restrictions;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder;

public static class RestrictionsQueryBuilder
{
    /// <summary>
    /// This query passes all restrictions to the entityType condition to make sure the item I'm looking for is not restricted
    /// to the current user
    /// </summary>
    /// <param name="itemIdColumn">The ID of the item I'm looking for as a restricted item</param>
    /// <param name="userId">The current userId</param>
    public static Query AddRestrictions(this Query query, RestrictedEntityType entityType, string itemIdColumn, string userId)
    {
        // Group restrictions expand to one row per member user, and organization restrictions to
        // one row per user whose primary organization matches. The left joins keep a restriction
        // with no matching users as a row with a null UserId. Both halves filter on the enum name,
        // such as "Task". UnionAll keeps duplicates; the Distinct below removes repeated output
        // rows.
        var unionBothEntityRestrictions = new Query("vwGroupRestrictions AS gr")
        .Select("gr.ItemID", "u.UserId", "gr.WithWhomID")
        .LeftJoin("GroupsMembers AS gm", "gm.GroupId", "gr.WithWhomID")
        .LeftJoin("Users AS u", "gm.UserId", "u.UserId")
        .Where("gr.Item", entityType.ToString())
        .UnionAll(new Query("vwOrganizationRestrictions AS or")
            .Select("or.ItemID", "u.UserId", "or.WithWhomID")
            .LeftJoin("Users AS u", "u.PrimaryOrganizationId", "or.WithWhomIDConverted")
            .Where("or.Item", entityType.ToString()));

        // The item id is converted to text to match ItemId, and a null id becomes ''. Tracing the
        // filters: an item with no restriction rows joins nothing, leaves rs.UserId and
        // rs.WithWhomId null, and passes both groups. A row restricted to this user passes on
        // rs.UserId = userId. A row restricted only to other users fails the first group. A group
        // restriction with no members (UserId null, WithWhomId set) fails the second. The final
        // OrWhereRaw binds userId to ? and lets a row through when the function returns 1 for
        // CanAdministrate.
        return query
            .With(
                "Restrictions",
                unionBothEntityRestrictions)
            .LeftJoin("Restrictions AS rs", join => join.AsLeft()
                .WhereRaw("rs.ItemId = ISNULL(TRY_CONVERT(VARCHAR, " + itemIdColumn + "), '')"))
            .Distinct()
            .Where(q => q.WhereNull("rs.UserId")
                .OrWhere("rs.UserId", userId))
            .Where(q => q.WhereNotNull("rs.UserId")
                .OrWhereNull("rs.WithWhomId"))
            .OrWhereRaw("[dbo].[fnIsPermissionGrantedForUserID](?, 'CanAdministrate') = 1", userId);
    }

    /// <summary>
    /// This query passes both user and group restrictions with the name of the whomID
    /// </summary>
    public static Query WithAllRestrictions(this Query query)
        => query
            .With(
                "Restrictions",
                new Query("SharedWith AS gr")
                    .Select("gr.Item", "gr.ItemID", "gr.WithWhom", "gr.WithWhomID", "g.DisplayName AS WithWhomName")
                    .Join("Users AS g", "g.UserId", "gr.WithWhomID")
                    .Where("gr.WithWhom", "Group")
                    .UnionAll(
                        new Query("SharedWith AS or")
                            .Select("or.Item", "or.ItemID", "or.WithWhom", "or.WithWhomID", "o.OrganizationName AS WithWhomName")
                            .Join("Organizations AS o", q => q.WhereRaw("ISNULL(TRY_CONVERT(INT, [or].[WithWhomID]), 0) = o.OrganizationID"))
                            .Where("or.WithWhom", "Organization")));

    /// <summary>
    /// Must use after calling AddRestrictions or WithAllRestrictions
    /// </summary>
    private static Query IncludeEntityName(this Query query, string tableName, string idColumn, string displayNameColumn, string entityIdColumn)
        => query
            .Distinct()
            .LeftJoin(tableName + " AS nameTable", q => q.WhereRaw("Convert(varchar(50), nameTable." + idColumn + $") = {entityIdColumn}"))
            .Select($"nameTable.{displayNameColumn} AS ItemName");

    /// <summary>
    /// Must use after calling AddRestrictions or WithAllRestrictions
    /// </summary>
    public static Query IncludeEntityName(this Query query, RestrictedEntityType entityType, string entityIdColumn)
    {
        // Each case names the lookup table, its id column and its display-name column for one
        // entity type; for example, Task maps to Tasks.TaskId and Tasks.Task. The private overload
        // converts the id to varchar(50) to compare it with entityIdColumn. It uses a left join,
        // so rows with no matching entity keep a null ItemName.
        switch (entityType)
        {
            case RestrictedEntityType.IssueHubTab:
                return query.IncludeEntityName("IssueHubTabs", "Id", "DisplayName", entityIdColumn);
            case RestrictedEntityType.IssueType:
                return query.IncludeEntityName("IssueTypes", "IssueTypeId", "IssueType", entityIdColumn);
            case RestrictedEntityType.KBArticle:
                return query.IncludeEntityName("KbArticles", "ArticleNbr", "articleTitle", entityIdColumn);
            case RestrictedEntityType.KBCategory:
                return query.IncludeEntityName("KbCategories", "CategoryID", "Category", entityIdColumn);
            case RestrictedEntityType.SubType1:
                return query.IncludeEntityName("IssueSubTypes", "IssueSubTypeID", "IssueSubType", entityIdColumn);
            case RestrictedEntityType.SubType2:
                return query.IncludeEntityName("IssueSubTypes2", "IssueSubType2ID", "issueSubType2", entityIdColumn);
            case RestrictedEntityType.SubType3:
                return query.IncludeEntityName("IssueSubTypes3", "IssueSubType3ID", "IssueSubType3", entityIdColumn);
            case RestrictedEntityType.SubType4:
                return query.IncludeEntityName("IssueSubTypes4", "IssueSubType4ID", "IssueSubType4", entityIdColumn);
            case RestrictedEntityType.Task:
                return query.IncludeEntityName("Tasks", "TaskId", "Task", entityIdColumn);
            case RestrictedEntityType.TaskGroup:
                return query.IncludeEntityName("TaskGroups", "TaskGroupId", "TaskGroupDesc", entityIdColumn);
            case RestrictedEntityType.CustomLinks:
                return query.IncludeEntityName("MenuOptions", "MenuOptionId", "MenuLabel", entityIdColumn);
            case RestrictedEntityType.QuickPick:
                return query.IncludeEntityName("QuickPick", "QuickPickId", "QuickPickName", entityIdColumn);
            // Any other entity type returns the query unchanged, so it gains no ItemName column.
            default:
                return query;
        }
    }
}

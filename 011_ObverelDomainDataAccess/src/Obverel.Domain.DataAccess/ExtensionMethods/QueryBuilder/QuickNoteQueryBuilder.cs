/*
 * Builds SqlKata queries for quick-note shares and attachments without running them.
 * GetQuickNoteShareQuery merges user shares and group shares into one common table expression with
 * a shared column layout. AddFilters for QuickNoteShareFilter filters on that layout by bare
 * column name, so the two are used together. The other extension methods add filters to queries
 * that must already carry certain table aliases, such as AlreadySharedWithUsers,
 * AlreadySharedWithGroups, qna, or an alias the caller passes in. Each method returns the query
 * for further chaining.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.QuickNote;
using SqlKata;

namespace Obverel.Domain.DataAccess.QueryBuilder;

internal static class QuickNoteQueryBuilder
{
    /// <summary>
    /// Union rather than UnionAll drops rows that are identical in every column. Because the two
    /// branches differ in EntityType, only exact duplicates within one branch collapse.
    /// </summary>
    public static Query GetQuickNoteShareQuery()
    {
        var quickNoteUserShareQuery = GetQuickNoteUserShareQuery();
        var quickNoteGroupShareQuery = GetQuickNoteGroupShareQuery();

        return new Query()
            .With("QuickNoteShares", quickNoteUserShareQuery.Union(quickNoteGroupShareQuery))
            .From("QuickNoteShares")
            .Select(
                "Id",
                "QuickNoteId",
                "QuickNoteName",
                "ShareWithIid",
                "ShareWithName",
                "SharedBy",
                "SharedByName",
                "SharedDate",
                "EntityType",
                "QuickNoteOwnerId");
    }

    /// <summary>
    /// Returns one row per user share, tagged EntityType 1. The left joins keep a share even when
    /// its note or either user is missing, and leave the looked-up names and owner null. The
    /// shared-with user is matched on UserNbr, while the sharer is matched on UserID.
    /// </summary>
    private static Query GetQuickNoteUserShareQuery()
    {
        return new Query("QuickNoteUserShares AS QUS")
            .Select(
                "QUS.Id",
                "QUS.QuickNoteId",
                "QUN.Name AS QuickNoteName",
                "QUS.ShareWithIid",
                "USU.DisplayName AS ShareWithName",
                "QUS.ModifiedBy AS SharedBy",
                "UMU.DisplayName AS SharedByName",
                "QUN.OwnerId AS QuickNoteOwnerId",
                "QUS.ModifiedDate AS SharedDate")
            .SelectRaw("1 AS EntityType")
            .LeftJoin("QuickNotes AS QUN", "QUS.QuickNoteId", "QUN.Id")
            .LeftJoin("Users AS USU", "QUS.ShareWithIid", "USU.UserNbr")
            .LeftJoin("Users AS UMU", "QUS.ModifiedBy", "UMU.UserID");
    }

    /// <summary>
    /// Mirrors the user-share query column for column and in the same order, because UNION pairs
    /// columns by position. Rows here carry EntityType 2, and the shared-with name is also looked
    /// up in Users through UserNbr.
    /// </summary>
    private static Query GetQuickNoteGroupShareQuery()
    {
        return new Query("QuickNoteGroupShares AS QGS")
            .Select(
                "QGS.Id",
                "QGS.QuickNoteId",
                "QGN.Name AS QuickNoteName",
                "QGS.ShareWithIid",
                "GSU.DisplayName AS ShareWithName",
                "QGS.ModifiedBy AS SharedBy",
                "GMU.DisplayName AS SharedByName",
                "QGN.OwnerId AS QuickNoteOwnerId",
                "QGS.ModifiedDate AS SharedDate")
            .SelectRaw("2 AS EntityType")
            .LeftJoin("QuickNotes AS QGN", "QGS.QuickNoteId", "QGN.Id")
            .LeftJoin("Users AS GSU", "QGS.ShareWithIid", "GSU.UserNbr")
            .LeftJoin("Users AS GMU", "QGS.ModifiedBy", "GMU.UserID");
    }

    /// <summary>
    /// Filters on the ShareId column of an AlreadySharedWithUsers source, which the caller's query
    /// must define.
    /// </summary>
    public static Query AddShareFilters(this Query query, QuickNoteShareWithUserFilter filter)
    {
        return query.DefaultIntFilterOrNull(
            filter.ShareId,
            "AlreadySharedWithUsers.ShareId");
    }

    /// <summary>
    /// userAlias names the users table in the caller's query. The display-name value is passed with
    /// an HTML encoder and the UserID value is not. The combined filter keeps the same split for
    /// each column, matching either DisplayName or UserID.
    /// </summary>
    public static Query AddShareUserFilters(this Query query, QuickNoteShareWithUserFilter filter, string userAlias)
    {
        return query
            .DefaultStringFilter(
                filter.UserDisplayName,
                userAlias + ".DisplayName",
                LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
            .DefaultStringFilter(
                filter.UserId,
                userAlias + ".UserID")
            .MultiColumnOrStringFilter(
                filter.UserIdOrDisplayName,
                [new ColumnAndEncoder(userAlias + ".DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode),
                new ColumnAndEncoder(userAlias + ".UserID")]);
    }

    /// <summary>
    /// Same as the user variant, plus IsShared applied through NullBooleanFilter to
    /// AlreadySharedWithGroups.ShareWithIid.
    /// </summary>
    public static Query AddShareFilters(this Query query, QuickNoteShareWithGroupFilter filter)
    {
        return query.DefaultIntFilterOrNull(
            filter.ShareId,
            "AlreadySharedWithGroups.ShareId")
            .NullBooleanFilter(
                filter.IsShared,
                "AlreadySharedWithGroups.ShareWithIid");
    }

    /// <summary>
    /// Follows the pattern of AddShareUserFilters, with group values applied to the DisplayName and
    /// UserID columns of the alias given in groupAlias.
    /// </summary>
    public static Query AddShareGroupFilters(this Query query, QuickNoteShareWithGroupFilter filter, string groupAlias)
    {
        return query
            .DefaultStringFilter(
                filter.GroupDisplayName,
                groupAlias + ".DisplayName",
                LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
            .DefaultStringFilter(
                filter.GroupId,
                groupAlias + ".UserID")
            .MultiColumnOrStringFilter(
                filter.GroupIdOrDisplayName,
                [new ColumnAndEncoder(groupAlias + ".DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode),
                new ColumnAndEncoder(groupAlias + ".UserID")]);
    }

    /// <summary>
    /// Column names come from nameof, so each one is the bare property name, such as "QuickNoteId".
    /// These line up with the aliases selected by GetQuickNoteShareQuery. SharedDate uses the date
    /// filter, and EntityType takes 1 or 2 as produced by the share query.
    /// </summary>
    public static Query AddFilters(this Query queryDefinition, QuickNoteShareFilter filter)
    {
        return queryDefinition
            .DefaultIntFilter(filter.Id, nameof(filter.Id))
            .DefaultIntFilter(filter.QuickNoteId, nameof(filter.QuickNoteId))
            .DefaultStringFilter(filter.QuickNoteName, nameof(filter.QuickNoteName))
            .DefaultStringFilter(filter.QuickNoteOwnerId, nameof(filter.QuickNoteOwnerId))
            .DefaultIntFilter(filter.ShareWithIid, nameof(filter.ShareWithIid))
            .DefaultStringFilter(filter.ShareWithName, nameof(filter.ShareWithName))
            .DefaultStringFilter(filter.SharedBy, nameof(filter.SharedBy))
            .DefaultStringFilter(filter.SharedByName, nameof(filter.SharedByName))
            .DefaultDateFilter(filter.SharedDate, nameof(filter.SharedDate))
            .DefaultIntFilter(filter.EntityType, nameof(filter.EntityType));
    }

    /// <summary>
    /// Expects the attachment table to be aliased as qna in the caller's query. IsPrivate uses the
    /// boolean filter and CreatedDate the date filter.
    /// </summary>
    public static Query AddFilters(this Query query, QuickNoteAttachmentFilter filter)
    {
        return query
            .DefaultIntFilter(filter.Id, "qna.Id")
            .DefaultIntFilter(filter.QuickNoteId, "qna.QuickNoteId")
            .DefaultStringFilter(filter.OrigFileName, "qna.OrigFileName")
            .DefaultStringFilter(filter.CreatedBy, "qna.CreatedBy")
            .DefaultDateFilter(filter.CreatedDate, "qna.CreatedDate")
            .DefaultBooleanFilter(filter.IsPrivate, "qna.IsPrivate");
    }
}

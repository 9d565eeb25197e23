/*
 * Stores and reads incoming-mailbox settings in the IEM_MailboxParameters table. Each method
 * builds a SqlKata query, turns it into SQL text and named bindings with the inherited Compile,
 * and runs it through Dapper on the shared _connection. The active flag is kept inverted in an
 * Inactive column. Writes store !IsActive, and reads flip it back with 1 ^ Inactive. Search
 * combines GetBaseQuery with the paging and _sortMappings table, then reads the rows into the
 * private PagedViewIncomingEmailSettings type. Each row then passes through Transform before it is
 * returned as the public view type.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Common;
using Obverel.Domain.DataAccess.Repository.IncomingEmail.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Email.Incoming;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.IncomingEmail;

/// <summary>
/// The primary-constructor arguments go to DapperRepository, which supplies the _connection field
/// and the Compile helper used by every method below.
/// </summary>
public class IncomingEmailRepository(IDbConnection connection, ILogger<IncomingEmailRepository> logger)
    : DapperRepository(connection, logger), IIncomingEmailRepository
{
    #region Public Methods

    /// <summary>
    /// Returns the PasswordId stored for one mailbox. QuerySingleOrDefaultAsync gives null when no
    /// row matches and throws if more than one row has that MailboxId.
    /// </summary>
    public async Task<Guid?> GetPasswordIdForMailbox(int mailboxId)
    {
        var query = new Query("IEM_MailboxParameters AS i")
            .Select("PasswordId")
            .Where("i.MailboxId", mailboxId);

        var sql = Compile(query);
        return await _connection.QuerySingleOrDefaultAsync<Guid?>(sql.Sql, sql.NamedBindings);
    }

    /// <summary>
    /// Writes the new state, then reads it back from the database instead of echoing isActive. The
    /// result is whatever the row holds after the update.
    /// </summary>
    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        // Activity is stored negated, so isActive = true writes Inactive = false. ModifiedBy
        // records the caller on every status change.
        var updateMailboxQuery = new Query("IEM_MailboxParameters")
            .AsUpdate(new
            {
                Inactive = !isActive,
                ModifiedBy = initiatingUserId
            })
            .Where("MailboxID", id);

        var updateMailboxSql = Compile(updateMailboxQuery);
        // The affected-row count is discarded, so an id with no matching row raises no error here.
        await _connection.ExecuteAsync(updateMailboxSql.Sql, updateMailboxSql.NamedBindings);

        // XOR with 1 flips a 0/1 bit column: Inactive 1 gives 0 (inactive), Inactive 0 gives 1
        // (active).
        var getIsActiveQuery = new Query("IEM_MailboxParameters")
                .SelectRaw("1 ^ Inactive")
                .Where("MailboxID", id);

        var getIsActiveSql = Compile(getIsActiveQuery);
        // If no row matches, the scalar is empty and Dapper converts it to default(bool), so a
        // missing mailbox reads back as false.
        return await _connection.ExecuteScalarAsync<bool>(getIsActiveSql.Sql, getIsActiveSql.NamedBindings);
    }

    /// <summary>
    /// Filtering, joining and column aliasing all come from GetBaseQuery. AddPaging then adds the
    /// page window and the ordering chosen through _sortMappings.
    /// </summary>
    public async Task<Paged<ViewIncomingEmailSettings>?> Search(IncomingEmailSettingsFilter filter)
    {
        var sql = Compile(GetBaseQuery(filter).AddPaging(filter, _sortMappings));

        // Rows are read as PagedViewIncomingEmailSettings so they can carry TotalItems. Transform
        // then maps each one to the public view type or to null.
        return await _connection.QueryPagedResourceAsync<PagedViewIncomingEmailSettings, ViewIncomingEmailSettings>(sql, Transform);
    }
    /// <summary>
    /// Inserts one mailbox row and returns the new MailboxId.
    /// </summary>
    public async Task<int> Create(CreateIncomingEmailSettings incomingEmailSettings, string initiatingUserId)
    {
        // Property names of the anonymous object become column names. Where the model name differs
        // from the column (DeleteMail, DefaultIssueType, SubmitAs, CC…), it is renamed inline.
        // This list, the one in Update, and the aliases in GetBaseQuery must stay in step, or a
        // field will be written to one column and read from another.
        var createQuery = new Query("IEM_MailboxParameters")
            .AsInsert(new
            {
                Inactive = !incomingEmailSettings.IsActive,
                incomingEmailSettings.ServerType,
                incomingEmailSettings.MailServer,
                incomingEmailSettings.UserId,
                incomingEmailSettings.UseSsl,
                incomingEmailSettings.SslPort,
                incomingEmailSettings.PasswordId,
                incomingEmailSettings.DateMigratedToPop,
                incomingEmailSettings.DomainAddress,
                incomingEmailSettings.ExchangeVersion,
                incomingEmailSettings.ExchangeDiscoveryUrl,
                incomingEmailSettings.IsExchangeAutoDiscoveryEnabled,
                incomingEmailSettings.Office365ApplicationId,
                incomingEmailSettings.OAuthProviderId,
                incomingEmailSettings.LoopCount,
                incomingEmailSettings.LoopMinutes,
                DeleteMail = incomingEmailSettings.ShouldDeleteMailAfterProcessing,
                incomingEmailSettings.AttachmentsMaxSize,
                incomingEmailSettings.TreatToAddressAsCc,
                incomingEmailSettings.ShouldOnlyProcessReplies,
                DefaultIssueType = incomingEmailSettings.DefaultIssueTypeId,
                SetIssueTypeFromSubject = incomingEmailSettings.ShouldSetIssueTypeFromSubject,
                SetIssueTypeFromSubjectLike = incomingEmailSettings.ShouldSetIssueTypeFromSubjectLike,
                incomingEmailSettings.DefaultClass,
                incomingEmailSettings.DefaultAssignedTo,
                ReOpenOnNote = incomingEmailSettings.ShouldReopenOnNote,
                SetQuickPickFromSubject = incomingEmailSettings.ShouldSetQuickPickFromSubject,
                SetQuickPickFromSubjectLike = incomingEmailSettings.ShouldSetQuickPickFromSubjectLike,
                incomingEmailSettings.DefaultQuickPickId,
                ExistingUsersOnly = incomingEmailSettings.IsExistingUsersOnly,
                SubmitAs = incomingEmailSettings.SubmitAsUserId,
                TemplateUser = incomingEmailSettings.TemplateUserId,
                DefaultOrg = incomingEmailSettings.DefaultOrganizationId,
                DefaultLocation = incomingEmailSettings.DefaultLocationId,
                DetermineDomain = incomingEmailSettings.ShouldDetermineDomain,
                incomingEmailSettings.EmailCredentials,
                incomingEmailSettings.ShouldEnforceIssueVisibilityRestrictions,
                AddCCList = incomingEmailSettings.ShouldAddCcList,
                incomingEmailSettings.CcUserMappingType,
                CCTemplateUser = incomingEmailSettings.CcTemplateUserId,
                CCDefaultLocation = incomingEmailSettings.CcDefaultLocationId,
                CCDefaultOrganization = incomingEmailSettings.CcDefaultOrganizationId,
                CCDetermineOrganizationFromDomain = incomingEmailSettings.ShouldDetermineCcOrganizationFromDomain,
                CCSendNewUserEmail = incomingEmailSettings.ShouldSendNewCcUserEmail,
                NotifyUser = incomingEmailSettings.NotifyUserId,
                incomingEmailSettings.ReturnAddress,
                incomingEmailSettings.ReturnAddressName,
                ModifiedBy = initiatingUserId
            }, true);

        // The true passed to AsInsert asks SqlKata to append a statement that returns the
        // generated identity. ExecuteScalarAsync<int> reads that value as the new id.
        var sql = Compile(createQuery);
        return await _connection.ExecuteScalarAsync<int>(sql.Sql, sql.NamedBindings);
    }

    /// <summary>
    /// Overwrites every stored setting of the mailbox named by incomingEmailSettings.Id with the
    /// given values. The one exception is MailSenderIdentifierType, which is read by Search but
    /// never written here.
    /// </summary>
    public async Task Update(UpdateIncomingEmailSettings incomingEmailSettings, string initiatingUserId)
    {
        // Uses the same column mapping as Create, so a field added to one method should be added
        // to the other.
        var updateQuery = new Query("IEM_MailboxParameters")
            .AsUpdate(new
            {
                Inactive = !incomingEmailSettings.IsActive,
                incomingEmailSettings.ServerType,
                incomingEmailSettings.MailServer,
                incomingEmailSettings.UserId,
                incomingEmailSettings.UseSsl,
                incomingEmailSettings.SslPort,
                incomingEmailSettings.PasswordId,
                incomingEmailSettings.DateMigratedToPop,
                incomingEmailSettings.DomainAddress,
                incomingEmailSettings.ExchangeVersion,
                incomingEmailSettings.ExchangeDiscoveryUrl,
                incomingEmailSettings.IsExchangeAutoDiscoveryEnabled,
                incomingEmailSettings.Office365ApplicationId,
                incomingEmailSettings.OAuthProviderId,
                incomingEmailSettings.LoopCount,
                incomingEmailSettings.LoopMinutes,
                DeleteMail = incomingEmailSettings.ShouldDeleteMailAfterProcessing,
                incomingEmailSettings.AttachmentsMaxSize,
                incomingEmailSettings.TreatToAddressAsCc,
                incomingEmailSettings.ShouldOnlyProcessReplies,
                DefaultIssueType = incomingEmailSettings.DefaultIssueTypeId,
                SetIssueTypeFromSubject = incomingEmailSettings.ShouldSetIssueTypeFromSubject,
                SetIssueTypeFromSubjectLike = incomingEmailSettings.ShouldSetIssueTypeFromSubjectLike,
                incomingEmailSettings.DefaultClass,
                incomingEmailSettings.DefaultAssignedTo,
                ReOpenOnNote = incomingEmailSettings.ShouldReopenOnNote,
                SetQuickPickFromSubject = incomingEmailSettings.ShouldSetQuickPickFromSubject,
                SetQuickPickFromSubjectLike = incomingEmailSettings.ShouldSetQuickPickFromSubjectLike,
                incomingEmailSettings.DefaultQuickPickId,
                ExistingUsersOnly = incomingEmailSettings.IsExistingUsersOnly,
                SubmitAs = incomingEmailSettings.SubmitAsUserId,
                TemplateUser = incomingEmailSettings.TemplateUserId,
                DefaultOrg = incomingEmailSettings.DefaultOrganizationId,
                DefaultLocation = incomingEmailSettings.DefaultLocationId,
                DetermineDomain = incomingEmailSettings.ShouldDetermineDomain,
                incomingEmailSettings.EmailCredentials,
                incomingEmailSettings.ShouldEnforceIssueVisibilityRestrictions,
                AddCCList = incomingEmailSettings.ShouldAddCcList,
                incomingEmailSettings.CcUserMappingType,
                CCTemplateUser = incomingEmailSettings.CcTemplateUserId,
                CCDefaultLocation = incomingEmailSettings.CcDefaultLocationId,
                CCDefaultOrganization = incomingEmailSettings.CcDefaultOrganizationId,
                CCDetermineOrganizationFromDomain = incomingEmailSettings.ShouldDetermineCcOrganizationFromDomain,
                CCSendNewUserEmail = incomingEmailSettings.ShouldSendNewCcUserEmail,
                NotifyUser = incomingEmailSettings.NotifyUserId,
                incomingEmailSettings.ReturnAddress,
                incomingEmailSettings.ReturnAddressName,
                ModifiedBy = initiatingUserId
            })
            .Where("MailboxId", incomingEmailSettings.Id);

        // No row count is checked, so an Id that matches no mailbox completes silently.
        var sql = Compile(updateQuery);
        await _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Builds the unpaged search query: the columns the view model expects, under its property
    /// names, plus one WHERE condition per filter field.
    /// </summary>
    private static Query GetBaseQuery(IncomingEmailSettingsFilter filter)
    {
        // This is an inner join on ModifiedBy, so a mailbox whose ModifiedBy matches no Users row
        // never appears in search results. The "i.{A, B AS C}" strings use SqlKata's brace syntax
        // to expand into several qualified columns in one call.
        return new Query("IEM_MailboxParameters AS i")
            .Join("Users AS mbu", "mbu.UserId", "i.ModifiedBy", "=", "inner join")
            .Select(
                "i.{MailboxId AS Id, ServerType, MailServer, UserId, UseSSL, PasswordId, DateMigratedToPop}"
            )
            .SelectRaw("NULLIF(i.SSLPort, '') AS SSLPort")
            .SelectRaw("1 ^ i.Inactive AS IsActive")
            .Select("i.{DomainAddress, ExchangeVersion, ExchangeDiscoveryUrl, IsExchangeAutoDiscoveryEnabled}")
            .Select("i.Office365ApplicationId", "i.MailSenderIdentifierType")
            .Select("i.OAuthProviderId")
            .Select("i.{LoopCount, LoopMinutes, DeleteMail AS ShouldDeleteMailAfterProcessing, TreatToAddressAsCc}")
            .SelectRaw("TRY_PARSE(i.AttachmentsMaxSize AS INT) AS AttachmentsMaxSize")
            .Select("i.{ShouldOnlyProcessReplies, DefaultIssueType AS DefaultIssueTypeId, SetIssueTypeFromSubject AS ShouldSetIssueTypeFromSubject, SetIssueTypeFromSubjectLike AS ShouldSetIssueTypeFromSubjectLike}")
            .Select("i.{DefaultClass, DefaultAssignedTo, ReOpenOnNote AS ShouldReopenOnNote, SetQuickPickFromSubject AS ShouldSetQuickPickFromSubject, SetQuickPickFromSubjectLike AS ShouldSetQuickPickFromSubjectLike, DefaultQuickPickId}")
            .Select("i.{ExistingUsersOnly AS IsExistingUsersOnly, SubmitAs AS SubmitAsUserId, TemplateUser AS TemplateUserId, DefaultOrg AS DefaultOrganizationId}")
            .Select("i.{DefaultLocation AS DefaultLocationId, DetermineDomain AS ShouldDetermineDomain, EmailCredentials, ShouldEnforceIssueVisibilityRestrictions}")
            .Select("i.{AddCCList AS ShouldAddCcList, CCUserMappingType, CCTemplateUser AS CcTemplateUserId, CCDefaultLocation AS CcDefaultLocationId}")
            .Select("i.{CCDefaultOrganization AS CcDefaultOrganizationId, CCDetermineOrganizationFromDomain AS ShouldDetermineCcOrganizationFromDomain}")
            .Select("i.{CCSendNewUserEmail AS ShouldSendNewCcUserEmail, NotifyUser AS NotifyUserId, ReturnAddress, ReturnAddressName}")
            .ReferencedEntitySelect("mbu", "DisplayName", "UserId", "ModifiedBy")
            .DefaultIntFilter(filter.Id, "i.MailboxId")
            .DefaultInverseBooleanFilter(filter.IsActive, "i.Inactive")
            .DefaultStringFilter(filter.ServerType, "i.ServerType")
            .DefaultStringFilter(filter.MailServer, "i.MailServer")
            .DefaultStringFilter(filter.UserId, "i.UserId")
            .DefaultBooleanFilter(filter.UseSsl, "i.UseSSL")
            .DefaultIntFilter(filter.SslPort, "i.SSLPort")
            .DefaultGuidFilter(filter.PasswordId, "i.PasswordId")
            .DefaultDateFilter(filter.DateMigratedToPop, "i.DateMigratedToPop")
            .DefaultStringFilter(filter.DomainAddress, "i.DomainAddress")
            .DefaultStringFilter(filter.ExchangeVersion, "i.ExchangeVersion")
            .DefaultStringFilter(filter.ExchangeDiscoveryUrl, "i.ExchangeDiscoveryUrl")
            .DefaultBooleanFilter(filter.IsExchangeAutoDiscoveryEnabled, "i.IsExchangeAutoDiscoveryEnabled")
            .DefaultGuidFilter(filter.Office365ApplicationId, "i.Office365ApplicationId")
            .DefaultGuidFilter(filter.OAuthProviderId, "i.OAuthProviderId")
            .DefaultIntFilter(filter.LoopCount, "i.LoopCount")
            .DefaultIntFilter(filter.LoopMinutes, "i.LoopMinutes")
            .DefaultBooleanFilter(filter.ShouldDeleteMailAfterProcessing, "i.DeleteMail")
            .DefaultIntFilter(filter.AttachmentsMaxSize, "i.AttachmentsMaxSize")
            .DefaultBooleanFilter(filter.TreatToAddressAsCc, "i.TreatToAddressAsCc")
            .DefaultBooleanFilter(filter.ShouldOnlyProcessReplies, "i.ShouldOnlyProcessReplies")
            .DefaultIntFilter(filter.DefaultIssueTypeId, "i.DefaultIssueType")
            .DefaultBooleanFilter(filter.ShouldSetIssueTypeFromSubject, "i.SetIssueTypeFromSubject")
            .DefaultBooleanFilter(filter.ShouldSetIssueTypeFromSubjectLike, "i.SetIssueTypeFromSubjectLike")
            .DefaultIntFilter(filter.DefaultClass, "i.DefaultClass")
            .DefaultStringFilter(filter.DefaultAssignedTo, "i.DefaultAssignedTo")
            .DefaultBooleanFilter(filter.ShouldReopenOnNote, "i.ReOpenOnNote")
            .DefaultBooleanFilter(filter.ShouldSetQuickPickFromSubject, "i.SetQuickPickFromSubject")
            .DefaultBooleanFilter(filter.ShouldSetQuickPickFromSubjectLike, "i.SetQuickPickFromSubjectLike")
            .DefaultIntFilter(filter.DefaultQuickPickId, "i.DefaultQuickPickId")
            .DefaultBooleanFilter(filter.IsExistingUsersOnly, "i.ExistingUsersOnly")
            .DefaultStringFilter(filter.SubmitAsUserId, "i.SubmitAs")
            .DefaultStringFilter(filter.TemplateUserId, "i.TemplateUser")
            .DefaultIntFilter(filter.DefaultOrganizationId, "i.DefaultOrg")
            .DefaultStringFilter(filter.DefaultLocationId, "i.DefaultLocation")
            .DefaultBooleanFilter(filter.ShouldDetermineDomain, "i.DetermineDomain")
            .DefaultBooleanFilter(filter.EmailCredentials, "i.EmailCredentials")
            .DefaultBooleanFilter(filter.ShouldEnforceIssueVisibilityRestrictions, "i.ShouldEnforceIssueVisibilityRestrictions")
            .DefaultBooleanFilter(filter.ShouldAddCcList, "i.AddCCList")
            .DefaultEnumFilter(filter.CcUserMappingType, "i.CCUserMappingType")
            .DefaultStringFilter(filter.CcTemplateUserId, "i.CCTemplateUser")
            .DefaultStringFilter(filter.CcDefaultLocationId, "i.CCDefaultLocation")
            .DefaultIntFilter(filter.CcDefaultOrganizationId, "i.CCDefaultOrganization")
            .DefaultBooleanFilter(filter.ShouldDetermineCcOrganizationFromDomain, "i.CCDetermineOrganizationFromDomain")
            .DefaultBooleanFilter(filter.ShouldSendNewCcUserEmail, "i.CCSendNewUserEmail")
            .DefaultStringFilter(filter.NotifyUserId, "i.NotifyUser")
            .DefaultStringFilter(filter.ReturnAddress, "i.ReturnAddress")
            .DefaultStringFilter(filter.ReturnAddressName, "i.ReturnAddressName")
            .AddReferencedEntityStringFilter(filter.ModifiedBy, "mbu.UserId", "mbu.UserNbr",
                "mbu.DisplayName", LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode);
    }

    /// <summary>
    /// Maps a paged row to the public view, treating a null row or one with Id 0 as no result.
    /// </summary>
    private static ViewIncomingEmailSettings? Transform(PagedViewIncomingEmailSettings? settings)
    {
        // Anything else is returned as the same object, typed as its base class.
        return settings == null || settings.Id == 0 ? null : settings;
    }

    #endregion

    #region Private Static Fields

    /// <summary>
    /// Translates each supported sort option into the SQL expression AddPaging orders by. Options
    /// missing from this table have no column to sort on here. IsActive sorts by the computed 1 ^
    /// i.Inactive, so active rows order as 1. ModifiedBy sorts by the user id, not the display
    /// name.
    /// </summary>
    private static readonly IDictionary<IncomingEmailSettingsSortOptions, string> _sortMappings = new Dictionary<IncomingEmailSettingsSortOptions, string>
    {
        { IncomingEmailSettingsSortOptions.Id, "i.MailboxId" },
        { IncomingEmailSettingsSortOptions.IsActive, "1 ^ i.Inactive" },
        { IncomingEmailSettingsSortOptions.ModifiedBy, "mbu.UserId" },
        { IncomingEmailSettingsSortOptions.ShouldDeleteMailAfterProcessing, "i.DeleteMail" },
        { IncomingEmailSettingsSortOptions.DefaultIssueType, "i.DefaultIssueType" },
        { IncomingEmailSettingsSortOptions.ShouldSetIssueTypeFromSubject, "i.SetIssueTypeFromSubject" },
        { IncomingEmailSettingsSortOptions.ShouldSetIssueTypeFromSubjectLike, "i.SetIssueTypeFromSubjectLike" },
        { IncomingEmailSettingsSortOptions.ShouldSetQuickPickFromSubject, "i.SetQuickPickFromSubject" },
        { IncomingEmailSettingsSortOptions.ShouldSetQuickPickFromSubjectLike, "i.SetQuickPickFromSubjectLike" },
        { IncomingEmailSettingsSortOptions.SubmitAsUserId, "i.SubmitAs" },
        { IncomingEmailSettingsSortOptions.TemplateUserId, "i.TemplateUser" },
        { IncomingEmailSettingsSortOptions.DefaultOrganizationId, "i.DefaultOrg" },
        { IncomingEmailSettingsSortOptions.DefaultLocationId, "i.DefaultLocation" },
        { IncomingEmailSettingsSortOptions.ShouldDetermineDomain, "i.DetermineDomain" },
        { IncomingEmailSettingsSortOptions.ShouldAddCcList, "i.AddCCList" },
        { IncomingEmailSettingsSortOptions.CcTemplateUserId, "i.CCTemplateUser" },
        { IncomingEmailSettingsSortOptions.CcDefaultLocationId, "i.CCDefaultLocation" },
        { IncomingEmailSettingsSortOptions.CcDefaultOrganizationId, "i.CCDefaultOrganization" },
        { IncomingEmailSettingsSortOptions.ShouldDetermineCcOrganizationFromDomain, "i.CCDetermineOrganizationFromDomain" },
        { IncomingEmailSettingsSortOptions.ShouldSendNewCcUserEmail, "i.CCSendNewUserEmail" },
        { IncomingEmailSettingsSortOptions.NotifyUserId, "i.NotifyUser" }
    };

    #endregion

    /// <summary>
    /// Exists only so a search row can carry the TotalItems value that the IPagedSql paging
    /// contract needs, on top of the normal view fields.
    /// </summary>
    private class PagedViewIncomingEmailSettings : ViewIncomingEmailSettings, IPagedSql
    {
        #region Public Properties

        /// <summary>
        /// Filled from the query results alongside each row's settings, and used by the paging
        /// helper to build the Paged result.
        /// </summary>
        public int TotalItems { get; set; }

        #endregion
    }
}

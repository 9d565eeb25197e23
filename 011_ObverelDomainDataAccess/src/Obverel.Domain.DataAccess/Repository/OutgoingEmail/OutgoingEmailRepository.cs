/*
 * Handles the outgoing mail server settings and the mail queue. Settings are read through a
 * filtered, paged SqlKata query over OutgoingMailServerParameters, and they are created or changed
 * by column-mapped insert and update statements. The queue side goes through stored procedures.
 * One generates calendar reminder messages, and another retrieves and marks a batch under a
 * processing session id, with subjects and bodies decoded on the way out. A third records SMTP
 * result codes passed in as a table-valued parameter. Old rows in EmailLogTemp are removed by a
 * direct DELETE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.OutgoingEmail;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Email.Outgoing;
using SqlKata;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.OutgoingEmail;

public class OutgoingEmailRepository(IDbConnection connection, ILogger<OutgoingEmailRepository> logger) : DapperRepository(connection, logger), IOutgoingEmailRepository
{
	public Task<Paged<ViewOutgoingEmailSettings>> Search(OutgoingEmailSettingsFilter filter)
	{
		// Paging is added on top of the filtered base query before it is compiled. Transform maps
		// rows with Id 0 to null items.
		var compiledQuery = Compile(GetBaseQuery(filter).AddPaging(filter));
		return _connection.QueryPagedResourceAsync<PagedViewOutgoingEmailSettings, ViewOutgoingEmailSettings>(compiledQuery, Transform);
	}

	public async Task<int> Create(CreateOutgoingEmailSettings outgoingEmailSettings, string initiatingUserId)
	{
		// Properties listed without a name map to columns of the same name; only the first five
		// are renamed to the table's column names. The true argument makes SqlKata append a select
		// of the last inserted id, so the scalar read returns the new MailServerID. PasswordId is
		// not written here; UpdatePasswordId sets it separately.
		var query = Compile(new Query("OutgoingMailServerParameters")
			.AsInsert(new
			{
				MailServer = outgoingEmailSettings.Server,
				MailServerUserID = outgoingEmailSettings.UserId,
				MailSenderEmailAddress = outgoingEmailSettings.SenderEmailAddress,
				MailSenderFromName = outgoingEmailSettings.SenderFromName,
				MailSenderIdentifierType = outgoingEmailSettings.SenderIdentifierType,
				outgoingEmailSettings.Port,
				outgoingEmailSettings.IsTlsEnabled,
				outgoingEmailSettings.IsActive,
				outgoingEmailSettings.ServerType,
				outgoingEmailSettings.OAuthProviderId,
				outgoingEmailSettings.Office365ApplicationId,
				outgoingEmailSettings.AttachmentLinkMode,
				outgoingEmailSettings.DaysAttachmentsRemainUnauthenticated,
				outgoingEmailSettings.DaysToRetainAfterProcessed,
				outgoingEmailSettings.UnauthenticatedAttachmentStartDate,
				outgoingEmailSettings.AttachmentLinkModeSelectableForEmailIssue,
				ModifiedBy = initiatingUserId,
			}, true));

		return await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings);
	}

	public async Task Update(UpdateOutgoingEmailSettings outgoingEmailSettings, string initiatingUserId)
	{
		// This writes the same columns as Create to the row whose MailServerID equals Id. An Id
		// with no matching row updates nothing and raises no error, since the affected count is
		// ignored.
		var query = Compile(new Query("OutgoingMailServerParameters")
			.AsUpdate(new
			{
				MailServer = outgoingEmailSettings.Server,
				MailServerUserID = outgoingEmailSettings.UserId,
				MailSenderEmailAddress = outgoingEmailSettings.SenderEmailAddress,
				MailSenderFromName = outgoingEmailSettings.SenderFromName,
				MailSenderIdentifierType = outgoingEmailSettings.SenderIdentifierType,
				outgoingEmailSettings.Port,
				outgoingEmailSettings.IsTlsEnabled,
				outgoingEmailSettings.IsActive,
				outgoingEmailSettings.ServerType,
				outgoingEmailSettings.OAuthProviderId,
				outgoingEmailSettings.Office365ApplicationId,
				outgoingEmailSettings.AttachmentLinkMode,
				outgoingEmailSettings.DaysAttachmentsRemainUnauthenticated,
				outgoingEmailSettings.DaysToRetainAfterProcessed,
				outgoingEmailSettings.UnauthenticatedAttachmentStartDate,
				outgoingEmailSettings.AttachmentLinkModeSelectableForEmailIssue,
				ModifiedBy = initiatingUserId,
			})
			.Where("MailServerID", outgoingEmailSettings.Id));

		await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
	}

	public async Task UpdatePasswordId(int mailboxId, Guid passwordId, string initiatingUserId)
	{
		// Changes only the password reference and ModifiedBy, leaving every other setting as it
		// was; mailboxId is matched against MailServerID.
		var query = Compile(new Query("OutgoingMailServerParameters")
			.AsUpdate(new
			{
				PasswordId = passwordId,
				ModifiedBy = initiatingUserId,
			})
			.Where("MailServerID", mailboxId));

		await _connection.ExecuteAsync(query.Sql, query.NamedBindings);
	}

	public async Task GenerateCalendarEventReminderEmails()
	{
		// No CommandType is given, so Dapper sends the procedure name as command text, which SQL
		// Server runs as a procedure call because it is the whole batch.
		await _connection.ExecuteAsync("spGenerateCalendarEventNotifications");
	}

	public async Task<IEnumerable<EmailMessage>> RetrieveOutgoingEmailsToBeSent(Guid processingSessionId, int countOfMessagesToProcessPerIteration, string mailSenderMailAddress, string mailSenderFromName, bool useHtmlEmail)
	{
		var messages = await _connection.QueryAsync<EmailMessage>(
			"spRetrieveAndMarkMailToBeSent",
			new
			{
				ProcessingSessionId = processingSessionId,
				CountOfMessagesToProcessPerIteration = countOfMessagesToProcessPerIteration,
				MailSenderMailAddress = mailSenderMailAddress,
				MailSenderFromName = mailSenderFromName,
				UseHtmlEmail = useHtmlEmail,
			},
			commandType: CommandType.StoredProcedure);

		// Select is deferred, so DecodeHtml runs on each message only as the caller enumerates the
		// result.
		return messages.Select(DecodeHtml);
	}

	/// <summary>
	/// Decodes only Subject and Body, modifying the passed instance in place and returning that
	/// same instance.
	/// </summary>
	public EmailMessage DecodeHtml(EmailMessage emailMessage)
	{
		emailMessage.Subject = StringAsDoubledApostropheHtml.Decode(emailMessage.Subject);
		emailMessage.Body = StringAsDoubledApostropheHtml.Decode(emailMessage.Body);
		return emailMessage;
	}

	public async Task<ViewOutgoingEmailSettings> RetrieveOutgoingMailServer()
	{
		// Returns the first item of the first page from a search with a default filter, or null
		// when the page is empty.
		return (await Search(new OutgoingEmailSettingsFilter())).Items.FirstOrDefault();
	}

	public async Task UpdateReturnCodesInDatabase(IEnumerable<SentEmailResult> sentEmailReturnCodes)
	{
		// The DataTable is disposed once the procedure call completes. Its two columns are sent by
		// position as the OrderedSmallIntValueTable table type, so their order and types must
		// match that type.
		using (var dataTable = CreateReturnCodeDataTable())
		{
			PopulateStatusCodesDataTable(dataTable, sentEmailReturnCodes);
			await _connection.ExecuteAsync(
				"spUpdateSendMailWithStatusCode",
				new { ReturnCodes = dataTable.AsTableValuedParameter("OrderedSmallIntValueTable") },
				commandType: CommandType.StoredProcedure);
		}
	}

	private static void PopulateStatusCodesDataTable(DataTable dataTable, IEnumerable<SentEmailResult> sentEmailReturnCodes)
	{
		foreach (var sentEmailResult in sentEmailReturnCodes)
		{
			// Adds one row per result, in input order: MessageId goes to ID and
			// SmtpOperationResultCode to SmallIntValue. The values must convert to int and short.
			dataTable.Rows.Add(sentEmailResult.MessageId, sentEmailResult.SmtpOperationResultCode);
		}
	}

	private static DataTable CreateReturnCodeDataTable()
	{
		return new DataTable
		{
			Columns =
			{
				{ "ID", typeof(int) },
				{ "SmallIntValue", typeof(short) }
			}
		};
	}

	public Task RemoveProcessedMessagesPastDaysToRetain(int numberOfDaysToRetain)
	{
		// DATEDIFF with d counts calendar-day boundaries crossed, not elapsed 24-hour periods.
		// With 7 days to retain, a row mailed on the 1st still stays on the 8th (7 is not greater
		// than 7) and is deleted from the 9th (8 boundaries). A row with a null MailedDate gives a
		// null difference, fails the comparison, and is kept.
		return _connection.ExecuteAsync(
			"DELETE FROM [EmailLogTemp] WHERE DATEDIFF(d, [MailedDate], GETDATE()) > @NumberOfDaysToRetainAfterMailed",
			new { NumberOfDaysToRetainAfterMailed = numberOfDaysToRetain });
	}

	private static ViewOutgoingEmailSettings Transform(PagedViewOutgoingEmailSettings emailSettings)
	{
		if (emailSettings.Id != 0)
		{
			return emailSettings;
		}
		return null;
	}

	/// <summary>
	/// The join to Users is a left join, so settings whose ModifiedBy has no matching user still
	/// appear. The ModifiedBy filter gets three user columns and an encoder for comparing its text.
	/// </summary>
	private static Query GetBaseQuery(OutgoingEmailSettingsFilter filter)
	{
		return new Query("OutgoingMailServerParameters AS o")
			.Select("o.MailServerID AS Id")
			.Select("o.MailServer AS Server")
			.Select("o.MailServerUserID AS UserId")
			.Select("o.MailSenderEmailAddress AS SenderEmailAddress")
			.Select("o.MailSenderFromName AS SenderFromName")
			.Select("o.MailSenderIdentifierType AS SenderIdentifierType")
			.Select("o.PasswordId")
			.Select("o.Port")
			.Select("o.IsTlsEnabled")
			.Select("o.IsActive")
			.Select("o.ServerType")
			.Select("o.OAuthProviderId")
			.Select("o.Office365ApplicationId")
			.Select("o.AttachmentLinkMode")
			.Select("o.DaysAttachmentsRemainUnauthenticated")
			.Select("o.DaysToRetainAfterProcessed")
			.Select("o.UnauthenticatedAttachmentStartDate")
			.Select("o.AttachmentLinkModeSelectableForEmailIssue")
			.DefaultIntFilter(filter.Id, "o.MailServerID")
			.DefaultStringFilter(filter.Server, "o.MailServer")
			.DefaultStringFilter(filter.UserId, "o.MailServerUserID")
			.DefaultGuidFilter(filter.PasswordId, "o.PasswordId")
			.DefaultStringFilter(filter.SenderEmailAddress, "o.MailSenderEmailAddress")
			.DefaultStringFilter(filter.SenderFromName, "o.MailSenderFromName")
			.DefaultEnumFilter(filter.SenderIdentifierType, "o.MailSenderIdentifierType")
			.DefaultIntFilter(filter.Port, "o.Port")
			.DefaultBooleanFilter(filter.IsTlsEnabled, "o.IsTlsEnabled")
			.DefaultBooleanFilter(filter.IsActive, "o.IsActive")
			.DefaultStringFilter(filter.ServerType, "o.ServerType")
			.DefaultGuidFilter(filter.OAuthProviderId, "o.OAuthProviderId")
			.DefaultGuidFilter(filter.Office365ApplicationId, "o.Office365ApplicationId")
			.DefaultIntFilter(filter.DaysToRetainAfterProcessed, "o.DaysToRetainAfterProcessed")
			.DefaultEnumFilter(filter.AttachmentLinkMode, "o.AttachmentLinkMode")
			.DefaultIntFilter(filter.DaysAttachmentsRemainUnauthenticated, "o.DaysAttachmentsRemainUnauthenticated")
			.DefaultDateFilter(filter.UnauthenticatedAttachmentStartDate, "o.UnauthenticatedAttachmentStartDate")
			.DefaultEnumFilter(filter.AttachmentLinkModeSelectableForEmailIssue, "o.AttachmentLinkModeSelectableForEmailIssue")
			.ReferencedEntitySelect("modified", "DisplayName", "UserId", "ModifiedBy")
			.LeftJoin("Users AS modified", "modified.UserId", "o.ModifiedBy")
			.AddReferencedEntityStringFilter(filter.ModifiedBy, "modified.UserId", "modified.UserIid", "modified.DisplayName", HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode);
	}

	/// <summary>
	/// This is the row type read by Search; it adds the TotalItems property that IPagedSql
	/// requires.
	/// </summary>
	private class PagedViewOutgoingEmailSettings : ViewOutgoingEmailSettings, IPagedSql
	{
		public int TotalItems { get; set; }
	}
}

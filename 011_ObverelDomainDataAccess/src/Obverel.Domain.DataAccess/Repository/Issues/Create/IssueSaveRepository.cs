/*
 * Validates and inserts a new issue row, then supports follow-up writes for that issue: changing
 * its substatus, adding an IssuesTimeOpen row, and recomputing its worked hours from its notes.
 * Each method builds a SqlKata query, turns it into SQL plus named bindings through the inherited
 * Compile, and runs it with Dapper on the injected connection. SaveIssueData checks required
 * fields first, stamps assignment dates, then reads the DatabaseID parameter before the insert. It
 * throws if that parameter is missing, so nothing is written.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Issues.Create;

public class IssueSaveRepository(IDbConnection connection, ILogger<IssueSaveRepository> logger)
	: DapperRepository(connection, logger),
		IIssueSaveRepository
{
	public async Task SetSubstatus(int issueNumber, int newSubstatusId, string initiatingUserId)
	{
		var statement = Compile(
			new Query("Issues")
				.Where("Issues.IssueNbr", issueNumber)
				.AsUpdate(new { SubstatusIid = newSubstatusId })
		);

		await _connection.ExecuteAsync(statement.Sql, statement.NamedBindings);
	}

	public async Task<int> SaveIssueData(CreateIssue issueData)
	{
		CheckRequiredFieldsForNull(issueData);

		// A user counts as assigned only when it has an Iid. In that case the date is replaced
		// with the current time. With no user, or a user without an Iid, the caller's date is
		// kept.
		issueData.AssignedDate = UpdateDateIfUserAssigned(issueData.AssignedTo, issueData.AssignedDate);
		issueData.NextActionedToDate = UpdateDateIfUserAssigned(issueData.NextActionedTo, issueData.NextActionedToDate);

		// The value is stored in the Comments column of the new row. A missing or empty value
		// stops the save before anything is written.
		var databaseId = await GetDatabaseId();
		if (databaseId.IsNullOrEmpty())
		{
			throw new ArgumentNullException(nameof(databaseId));
		}

		// Optional lookup ids fall back to 0 and custom fields to empty strings. EnteredByIid uses
		// SubmittedBy when it has an Iid and otherwise the requesting user. The true argument asks
		// SqlKata to return the generated id.
		var statement = Compile(
			new Query("Issues")
				.AsInsert(
					new
					{
						Subject = issueData.Subject,
						IssueTypeIid = issueData.IssueTypeIid,
						SubType1Iid = issueData.SubType1Iid ?? 0,
						PriorityIid = issueData.PriorityIid ?? 0,
						SolutionIid = issueData.SolutionIid ?? 0,
						ConfigItemIid = issueData.ConfigItemIid ?? 0,
						LocationIid = issueData.LocationIid ?? 0,
						PrimaryLocation = true,
						EnteredByIid = issueData.SubmittedBy?.Iid ?? issueData.RequestingUser.Iid,
						RequestedByIid = issueData.RequestingUser.Iid,
						AssignedTo = issueData.AssignedTo?.Iid,
						AssignedDate = issueData.AssignedDate,
						Comments = databaseId,
						TargetDate = issueData.TargetDate,
						RequiredByDate = issueData.RequiredByDate,
						ProjectIid = issueData.ProjectIid ?? 0,
						SubStatusIid = issueData.SubStatusIid ?? 0,
						NextActionedTo = issueData.NextActionedTo?.Iid,
						NextActionedToDate = issueData.NextActionedToDate,
						OrganizationIid = issueData.OrganizationIid,
						Submitted = issueData.SubmittedDate ?? DateTime.Now,
						ResponsibleDepartmentIid = issueData.ResponsibleDepartmentIid ?? 0,
						SubType2Iid = issueData.SubType2Iid ?? 0,
						SubType3Iid = issueData.SubType3Iid ?? 0,
						SubType4Iid = issueData.SubType4Iid ?? 0,
						SuppressNotifications = issueData.ShouldSuppressEmailNotifications,
						ClassIid = issueData.ClassIid ?? 0,
						RequestingUserID = issueData.RequestingUser.Id,
						CustomRecordField1 = issueData.CustomRecordField1 ?? string.Empty,
						CustomRecordField2 = issueData.CustomRecordField2 ?? string.Empty,
						CustomRecordField3 = issueData.CustomRecordField3 ?? string.Empty,
						CustomRecordField4 = issueData.CustomRecordField4 ?? string.Empty,
						CustomRecordField5 = issueData.CustomRecordField5 ?? string.Empty,
						ProductVersion = string.Empty,
						TradingPartnerProcess = 0,
						SubmissionMethod = SubmissionMethod.API
					},
					true
				)
		);

		// The scalar read is the new issue's identity, which callers can pass to
		// InsertIssuesTimeOpen and UpdateHoursOnIssue.
		return await _connection.ExecuteScalarAsync<int>(statement.Sql, statement.NamedBindings);
	}

	public async Task InsertIssuesTimeOpen(int issueIid)
	{
		var statement = Compile(new Query("IssuesTimeOpen").AsInsert(new { IssueIid = issueIid }));

		await _connection.ExecuteAsync(statement.Sql, statement.NamedBindings);
	}

	public async Task UpdateHoursOnIssue(int issueIid)
	{
		// Each NoteTime is converted to float before summing. With no matching notes SUM gives
		// NULL, so totalHours is null and HoursWorked is written as null.
		var totalHoursQuery = Compile(
			new Query("Notes")
				.SelectRaw("SUM(CONVERT(float, NoteTime)) AS TotalHours")
				.Where("IssueNbr", issueIid)
		);
		var totalHours = await _connection.ExecuteScalarAsync<double?>(
			totalHoursQuery.Sql,
			totalHoursQuery.NamedBindings
		);

		// This overwrites HoursWorked with the fresh total rather than adding to it, so running it
		// twice gives the same result.
		var updateQuery = Compile(
			new Query("Issues").AsUpdate(new { HoursWorked = totalHours }).Where("IssueNbr", issueIid)
		);

		await _connection.ExecuteAsync(updateQuery.Sql, updateQuery.NamedBindings);
	}

	private static DateTime? UpdateDateIfUserAssigned(ReferencedEntityStringId? user, DateTime? currentDate)
	{
		return user is not null && user.Iid.HasValue ? DateTime.Now : currentDate;
	}

	private static void CheckRequiredFieldsForNull(CreateIssue issueData)
	{
		// Zero is rejected along with null, so 0 cannot stand in for a real organization or user.
		// The null check on RequestingUser must come before its Iid is read. IssueTypeIid is
		// rejected when it is zero or negative.
		if (issueData.OrganizationIid is null or 0)
		{
			throw new ArgumentNullException("OrganizationIid", "Tried to insert an issue without an organization");
		}

		if (issueData.RequestingUser == null)
		{
			throw new ArgumentNullException("RequestingUser", "Tried to insert an issue without a requesting user");
		}

		if (issueData.RequestingUser.Iid is null or 0)
		{
			throw new ArgumentNullException("Iid", "Tried to insert an issue without a requesting user Iid");
		}

		if (issueData.Subject.IsNullOrEmpty())
		{
			throw new ArgumentNullException("Subject", "Tried to insert an issue without a subject");
		}

		if (issueData.IssueTypeIid <= 0)
		{
			throw new ArgumentNullException("IssueTypeIid", "Tried to insert an issue without an issue type");
		}
	}

	private async Task<string?> GetDatabaseId()
	{
		// This reads one ParameterValue row. QueryFirstOrDefaultAsync yields null when no row
		// matches, which SaveIssueData turns into an exception.
		var statement = Compile(new Query("Parameters").Select("ParameterValue").Where("Parameter", "DatabaseID"));

		return await _connection.QueryFirstOrDefaultAsync<string>(statement.Sql, statement.NamedBindings);
	}
}

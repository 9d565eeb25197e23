/*
 * Applies a quick pick template to a new issue built from an incoming email. Merge returns a plain
 * clone when there is no template. Otherwise it builds the subject, an HTML description, the
 * assignee and the next-action user from the original issue and the template, then clones the
 * issue with those values. Template ids replace the issue's values only when they are positive. A
 * template user is applied only if the license check grants that user the matching permission.
 */
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.Encoding;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using static Obverel.Services.Email.Common.ExtensionMethods.LoggerExtensions;

namespace Obverel.Services.Email.Incoming.MessageProcessor.QuickPickMerge;

public class QuickPickMerger : IQuickPickMerger
{
	private const string _messageSubjectPrefix = "<b>Email Subject:</b><br />";
	private const string _messageSubjectSuffix = "<br />";
	private const string _emailDescriptionPrefix = "<br /><br /><b>Email Body:</b><br />";
	/// <summary>
	/// Matched against the template's AssignedToIid to mean the issue's submitter.
	/// </summary>
	private const int _submittedByAssignmentToken = -1;
	private readonly IUserRepository _userRepository;
	private readonly ILogger<QuickPickMerger> _logger;
	private readonly IParametersRepository _parametersRepository;
	private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
	private readonly IUserIdsFactory _userIdsFactory;

	public QuickPickMerger(
		IUserRepository userRepository,
		IParametersRepository parametersRepository,
		ILogger<QuickPickMerger> logger,
		IApplicationLicenseInteractor applicationLicenseInteractor,
		IUserIdsFactory userIdsFactory)
	{
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		_logger.LogEntry();

		_userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
		_parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
		_applicationLicenseInteractor = applicationLicenseInteractor;
		_userIdsFactory = userIdsFactory;

		_logger.LogExit();
	}

	/// <summary>
	/// Reads the configured issue label on each call, so a label "Ticket" yields "&lt;br
	/// /&gt;&lt;b&gt;Ticket Template Description:&lt;/b&gt;&lt;br /&gt;".
	/// </summary>
	private async Task<string> GenerateQuickPickDescriptionPrefix()
	{
		var issueLabel = await _parametersRepository.GetIssueLabel();

		return "<br /><b>" + issueLabel + " Template Description:</b><br />";
	}

	private static NewIssue GenerateUpdatedIssue(
		NewIssue issue,
		string? subject,
		string? description,
		IUserIds? assignedTo,
		IUserIds? nextActionedTo,
		QuickPick quickPick)
	{
		// SubStatus, Class, Priority, Location and Organization fall back to the issue's value
		// when the template value is not positive. Issue type and the four subtypes fall to 0
		// instead. Severity and the quick pick id are copied as they are. For example, template
		// PriorityId 0 with issue PriorityId 3 keeps 3, but template SubType1Id 0 gives 0.
		return issue.CloneWith(
			newSubStatusId: quickPick.SubStatusId > 0 ? quickPick.SubStatusId : issue.SubStatusId,
			newClassId: quickPick.ClassId > 0 ? quickPick.ClassId : issue.ClassId,
			newSubject: subject,
			newDescription: description,
			newQuickPickId: quickPick.Id,
			newSeverityId: quickPick.SeverityId,
			newIssueTypeId: quickPick.IssueTypeId > 0 ? quickPick.IssueTypeId : 0,
			newSubType1Id: quickPick.SubType1Id > 0 ? quickPick.SubType1Id : 0,
			newSubType2Id: quickPick.SubType2Id > 0 ? quickPick.SubType2Id : 0,
			newSubType3Id: quickPick.SubType3Id > 0 ? quickPick.SubType3Id : 0,
			newSubType4Id: quickPick.SubType4Id > 0 ? quickPick.SubType4Id : 0,
			newAssignedTo: new Optional<IUserIds>(assignedTo),
			newPriorityId: quickPick.PriorityId > 0 ? quickPick.PriorityId : issue.PriorityId,
			newNextActionedTo: new Optional<IUserIds>(nextActionedTo),
			newOrganizationId: (quickPick.OrganizationId is not null && quickPick.OrganizationId > 0) ? quickPick.OrganizationId.Value : issue.OrganizationId,
			newLocationIid: quickPick.LocationIid > 0 ? quickPick.LocationIid : issue.LocationIid);
	}

	/// <summary>
	/// With template description "D", template subject set, email body "B" and email subject "M",
	/// the result is the email-subject heading with "M", then the template heading with "D", then
	/// the email-body heading with "B". The email subject is kept here because GenerateSubject
	/// replaces it.
	/// </summary>
	private async Task<string?> GenerateDescription(NewIssue issue, QuickPick quickPick, string messageSubject)
	{
		var description = issue.Description;

		if (!string.IsNullOrEmpty(quickPick.Description))
		{
			description = await GenerateQuickPickDescriptionPrefix() + quickPick.Description + _emailDescriptionPrefix + description;
		}

		if (!string.IsNullOrEmpty(quickPick.Subject))
		{
			description = _messageSubjectPrefix + messageSubject + _messageSubjectSuffix + description;
		}

		return description;
	}

	private static string? GenerateSubject(NewIssue issue, QuickPick quickPick)
	{
		// A template subject replaces the email's subject after legacy HTML decoding.
		if (!string.IsNullOrEmpty(quickPick.Subject))
		{
			return LegacyEncoding.StringAsDoubledApostropheHtml.Decode(quickPick.Subject!);
		}
		return issue.Subject;
	}

	private Task<IUserIds?> GenerateAssignedToId(NewIssue issue, QuickPick quickPick)
	{
		var assignedTo = issue.AssignedTo;

		// A null or zero template assignee leaves the issue's assignee unchanged.
		if (quickPick.AssignedToIid is { } qpid && qpid != 0)
		{
			// If assigned to is filled in, we need to generate a user ID to set as assigned to
			// -1 is the code for 'Submitted By'
			int? actualUserId = qpid.Equals(_submittedByAssignmentToken) ? issue.SubmittedBy.Iid : qpid;

			// A submitter Iid that is null or 0 also keeps the existing assignee.
			if (actualUserId is {} actualUserIdValue && actualUserIdValue != 0)
			{
				var user = _userIdsFactory.Create(actualUserIdValue);

				// A user without the CanBeAssignedATicket permission is ignored without any error.
				if (_applicationLicenseInteractor.DoesUserHavePermission(user.Id, LicensingPermissions.UserPermissions.CanBeAssignedATicket))
				{
					assignedTo = user;
				}
			}
		}

		// The work is synchronous, and the result is only wrapped in a completed task.
		return Task.FromResult(assignedTo);
	}

	private Task<IUserIds?> GenerateNextAction(NewIssue issue, QuickPick quickPick)
	{
		var nextAction = issue.NextActionedTo;

		// A null or zero template value keeps the issue's next-action user. There is no submitter
		// sentinel here.
		if (quickPick.NextActionedToIid is { } qpid && qpid != 0)
		{
			var user = _userIdsFactory.Create(quickPick.NextActionedToIid!.Value);

			// A user who lacks CanHaveNextAction leaves the existing value in place.
			if (_applicationLicenseInteractor.DoesUserHavePermission(user.Id, LicensingPermissions.UserPermissions.CanHaveNextAction))
			{
				nextAction = user;
			}
		}

		return Task.FromResult(nextAction);
	}

	/// <summary>
	/// Throws if issue is null. A null quickPick gives an unchanged clone.
	/// </summary>
	public async Task<NewIssue> Merge(NewIssue issue, QuickPick? quickPick, string messageSubject)
	{
		_logger.LogEntry();
		_logger.LogIncomingValues(new { issue, quickPick, messageSubject });

		if (issue == null)
			throw new ArgumentNullException(nameof(issue));

		NewIssue newIssue;

		if (quickPick == null)
		{
			newIssue = issue.CloneWith();
		}
		else
		{
			// Each generator reads the original issue rather than another generator's output, so
			// the order of these steps does not change the result.
			var subject = GenerateSubject(issue, quickPick);
			var description = await GenerateDescription(issue, quickPick, messageSubject);
			var assignedToId = await GenerateAssignedToId(issue, quickPick);
			var nextAction = await GenerateNextAction(issue, quickPick);

			newIssue = GenerateUpdatedIssue(
				issue,
				subject,
				description,
				assignedToId,
				nextAction,
				quickPick);
		}

		_logger.LogOutgoingValues(new { newIssue });
		_logger.LogExit();

		return newIssue;
	}
}

/*
 * Holds the values to apply to an issue: nullable identifiers, assignee and next-action users,
 * user-defined field pairs, and a close flag that defaults to false.
 */
using Obverel.Domain.Business.Users.Interfaces;
using System.Collections.Generic;

namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

public class FieldsToUpdate
{
	public int? SubStatusId { get; set; }
	public int? PriorityId { get; set; }
	public IUserIds? AssignedTo { get; set; }
	public IUserIds? NextActionedTo { get; set; }
	public IEnumerable<KeyValuePair<int, string>>? UserDefinedFields { get; set; }
	public bool ShouldCloseIssue { get; set; }
	public int? LocationIid { get; set; }
}

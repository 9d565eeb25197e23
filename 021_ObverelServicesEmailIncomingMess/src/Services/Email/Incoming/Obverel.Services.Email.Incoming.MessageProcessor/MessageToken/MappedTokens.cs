/*
 * Mirrors the issue fields a message can change, but each one is wrapped in Optional, unlike the
 * plain nullable values of FieldsToUpdate. The user-defined fields are int and string pairs.
 */
using Obverel.Domain.Business.Users.Interfaces;
using System.Collections.Generic;

namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;

internal class MappedTokens
{
	public Optional<int?> NewSubStatusId { get; set; }
	public Optional<int?> NewPriorityId { get; set; }
	public Optional<IUserIds?> NewAssignedTo { get; set; }
	public Optional<IUserIds?> NewNextActionedTo { get; set; }
	public Optional<IEnumerable<KeyValuePair<int, string>>> NewUserDefinedFields { get; set; }
	public Optional<bool> NewShouldClose { get; set; }
	public Optional<int?> NewLocationIid { get; set; }
}

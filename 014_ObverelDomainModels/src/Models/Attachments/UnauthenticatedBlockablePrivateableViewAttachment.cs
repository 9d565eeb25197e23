/*
 * Blockable private attachment view that adds a Guid, UnauthenticatedAccessId.
 */
using System;

namespace Obverel.Domain.Models.Attachments;

public class UnauthenticatedBlockablePrivateableViewAttachment : BlockablePrivateableViewAttachment
{
    public Guid UnauthenticatedAccessId { get; set; }
}

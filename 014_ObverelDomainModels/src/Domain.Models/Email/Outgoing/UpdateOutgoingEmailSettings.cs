/*
 * Create settings plus an Id and an optional password Guid reference.
 */
using System;

namespace Obverel.Domain.Models.Email.Outgoing
{
    public class UpdateOutgoingEmailSettings : CreateOutgoingEmailSettings {
        public int Id { get; set; }
        public Guid? PasswordId { get; set; } = null;
    }
}

/*
 * Create settings plus an integer Id that identifies which record is being updated.
 */
namespace Obverel.Domain.Models.Email.Incoming
{
    public class UpdateIncomingEmailSettings : CreateIncomingEmailSettings {
        public int Id { get; set; }
    }
}

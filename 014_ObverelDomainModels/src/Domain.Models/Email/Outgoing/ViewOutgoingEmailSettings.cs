/*
 * Update settings extended with a ModifiedBy entity reference.
 */
namespace Obverel.Domain.Models.Email.Outgoing
{
    public class ViewOutgoingEmailSettings: UpdateOutgoingEmailSettings {
        public ReferencedEntityStringId ModifiedBy { get; set; }
    }
}

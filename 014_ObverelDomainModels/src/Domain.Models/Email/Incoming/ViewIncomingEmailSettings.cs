/*
 * Extends the update shape with a ModifiedBy entity reference.
 */
namespace Obverel.Domain.Models.Email.Incoming
{
    public class ViewIncomingEmailSettings: UpdateIncomingEmailSettings {
        public ReferencedEntityStringId ModifiedBy { get; set; }
    }
}

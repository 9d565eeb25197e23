/*
 * Pairs a field name with a flag saying whether it is active.
 */
namespace Obverel.Domain.DataAccess.Models.Users;

public class MobileSessionProperty
{
    public bool Active { get; set; }

    public string FieldName { get; set; }
}

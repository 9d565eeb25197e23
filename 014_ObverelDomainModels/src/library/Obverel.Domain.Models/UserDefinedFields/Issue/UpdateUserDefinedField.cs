/*
 * Update request for a user-defined field: the base fields plus Id, with Iid as a read-only alias
 * of Id.
 */
#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue
{
    public class UpdateUserDefinedField : UserDefinedFieldBase
    {
        public int Iid => Id;
        public int Id { get; set; }
    }
}

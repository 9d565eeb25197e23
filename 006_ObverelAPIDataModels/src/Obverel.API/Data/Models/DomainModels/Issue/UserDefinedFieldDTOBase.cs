/*
 * Pairs a user-defined field's ID with its value as text, under an empty contract namespace.
 */
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class UserDefinedFieldDTOBase : DTOBase
    {
        [DataMember]
        public int UserDefinedFieldID { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}

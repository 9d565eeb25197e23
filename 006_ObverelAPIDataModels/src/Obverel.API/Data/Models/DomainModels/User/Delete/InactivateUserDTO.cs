/*
 * Names the user to inactivate; validation rejects a null, empty or over-50-character UserID.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// The empty namespace leaves data-contract element names unqualified.
    /// </summary>
    [DataContract(Namespace = "")]
    public class InactivateUserDTO: DTOBase
    {
        /// <summary>
        /// UserID Required -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        [Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
        [MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
        public string UserID { get; set; }
    }
}

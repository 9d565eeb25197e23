/*
 * Carries a user update: the inherited fields plus a user ID and a user number that must lie
 * between 1 and 2147483647, so an omitted number (0) fails. A buddy class adds required checks on
 * ModifiedBy and ModifiedDate, and the static constructor wires it in once.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    [MetadataType(typeof(UpdateUserDTOMetadata))]
    public class UpdateUserDTO : UserDTOPropertiesBase
    {
        static UpdateUserDTO()
        {
            var thisType = typeof(UpdateUserDTO);
            var buddyType = typeof(UpdateUserDTOMetadata);
            // Registering the provider makes TypeDescriptor-based validation see the buddy class's
            // attributes on this type. The static constructor runs before the first instance
            // exists, so every instance being validated is covered.
            TypeDescriptor.AddProviderTransparent(
                new AssociatedMetadataTypeTypeDescriptionProvider(thisType, buddyType), thisType);
        }

        #region Public Properties

        /// <summary>
        /// UserID Required -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        [MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
        public string UserID { get; set; }

        /// <summary>
        /// UserNumber
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = "EntityPropertyIsNullOrEmpty")]
        [Range(typeof(int), "1", "2147483647", ErrorMessage = "EntityPropertyIsInvalid")]
        public int UserNumber { get; set; }

        #endregion
    }

    /// <summary>
    /// Only its attributes are used. Its property names must match those on UpdateUserDTO for the
    /// attributes to apply.
    /// </summary>
    internal sealed class UpdateUserDTOMetadata : DTOBase
    {
        #region Constructors

        private UpdateUserDTOMetadata()
        { }

        #endregion //Constructors
        
        [Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
        public string ModifiedBy { get; set; }

        [Required(AllowEmptyStrings = false, ErrorMessage = "EntityPropertyIsNullOrEmpty")]
        public DateTime? ModifiedDate { get; set; }
    }
}

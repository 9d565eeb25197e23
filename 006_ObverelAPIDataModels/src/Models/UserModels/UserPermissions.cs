/*
 * Holds validation rules for a user ID and a plain entity that carries a user's permission value.
 */
using Obverel.API.Data.Models.Infrastructure;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Xml.Schema;
using System.Xml.XPath;
using System.ComponentModel.DataAnnotations;
using System.Resources;

namespace Obverel.API.Data.Models.Models.UserModels
{
    public class UserMetadata
    {
        /// <summary>
        /// AllowEmptyStrings = false rejects null, empty and whitespace-only IDs, and StringLength
        /// caps accepted IDs at 50 characters.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "Please enter a User ID.")]
        [StringLength(50, ErrorMessage = "'User ID' must be 50 characters or fewer in length.")]
        public string UserID;
    }

    public class UserPermissions : Entity
    {
        public int ID { get; set; }
        public string UserID { get; set; }
        public long Permissions { get; set; }
        public string ModifiedBy { get; set; }
    }
}

using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
	[DataContract(Namespace = "")]
	public class CreateUserDTO : UserDTOPropertiesBase
	{
		#region Constant fields

		private const int _maxLengthForPropertyUserid = 50;
		private const int _maxLengthForPropertyPassword = 150;

		#endregion //Constant fields

        #region Public Properties

        /// <summary>
        /// UserID Required -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
		[MaxLength(50, ErrorMessage = "EntityPropertyIsInvalid")]
		public string UserID { get; set; }

		/// <summary>
		/// Password Nullable -- MS_SQL SQL Data Type: NVARCHAR(150)
		/// </summary>
		[DataMember]
		[MaxLength(150, ErrorMessage = "EntityPropertyIsInvalid")]
		public string Password { get; set; }

		#endregion
	}
}

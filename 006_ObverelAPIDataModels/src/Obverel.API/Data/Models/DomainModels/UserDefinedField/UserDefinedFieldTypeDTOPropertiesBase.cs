using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class UserDefinedFieldTypeDTOPropertiesBase : UserDefinedFieldTypeDTOBase
    {
        #region Public Properties

        /// <summary>
        /// UserDefinedKeyID Required -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int UserDefinedKeyID { get; set; }

        /// <summary>
        /// DisplayName Nullable -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// IsPrivate Required -- MS_SQL SQL Data Type: BIT
        /// </summary>
        [DataMember]
        public bool IsPrivate { get; set; }

        /// <summary>
        /// TextDisplayWidth Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? TextDisplayWidth { get; set; }

        /// <summary>
        /// ReferenceNumber Nullable -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int? ReferenceNumber { get; set; }

        #endregion
    }
}

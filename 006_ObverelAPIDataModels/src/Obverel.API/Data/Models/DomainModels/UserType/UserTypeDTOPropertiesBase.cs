using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Properties of a user type exposed by the API.
    /// </summary>
    [DataContract(Namespace = "")]
    public class UserTypeDTOPropertiesBase : UserTypeDTOBase
    {
        [DataMember]
        public int UserTypeID { get; set; }

        [DataMember]
        public string UserTypeName { get; set; }
    }
}

/*
 * Empty data-contract base that UserDefinedFieldTypeDTOPropertiesBase derives from.
 */
using System.Runtime.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class UserDefinedFieldTypeDTOBase: DTOBase
    {
    }
}

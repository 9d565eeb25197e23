/*
 * Empty base for UserDTOPropertiesBase, adding only a data contract over DTOBase.
 */
using System.Runtime.Serialization;
using Obverel.Domain.Models;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
	public class UserDTOBase: DTOBase
    {}
}

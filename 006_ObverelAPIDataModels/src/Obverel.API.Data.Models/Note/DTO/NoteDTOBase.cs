#region UsingDirectives
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.DTO.Base;
#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class NoteDTOBase : DTOBase
    {
    }
}

/*
 * Empty data-contract root; ProjectDTOPropertiesBase adds the project fields.
 */
#region UsingDirectives

using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Runtime.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ProjectDTOBase : DTOBase
    {
    }
}

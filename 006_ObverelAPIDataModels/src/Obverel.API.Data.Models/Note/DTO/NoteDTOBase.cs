/*
 * Empty data-contract root that every note DTO here reaches through NoteDTOPropertiesBase.
 */
#region UsingDirectives
using System.Runtime.Serialization;
#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class NoteDTOBase : DTOBase
    {
    }
}

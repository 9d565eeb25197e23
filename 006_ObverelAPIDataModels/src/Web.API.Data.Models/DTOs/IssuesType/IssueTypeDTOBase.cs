namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data Transfer Object to be used as the base for all Issue Type DTOs
    /// </summary>
    [DataContract(Namespace = "")]
    public class IssueTypeDTOBase : DTOBase
    {
    }
}

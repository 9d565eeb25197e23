namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data Transfer Object to be used as the base for all Location DTOs
    /// </summary>
    [DataContract(Namespace = "")]
    public class LocationDTOBase : DTOBase
    {
    }
}

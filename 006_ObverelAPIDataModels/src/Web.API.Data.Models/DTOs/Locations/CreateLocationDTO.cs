namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Attributes;

    /// <summary>
    /// Data Transfer Object used to Create a Location
    /// </summary>
    [DataContract(Namespace = "")]
    public class CreateLocationDTO : LocationDTOPropertiesBase
    {
        /// <summary>
        /// Gets or sets the LocationID
        /// Has a max length of 25.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForLocationIdProperty, "LocationID", "CreateLocationDTO")]
        public string LocationID { get; set; }
    }
}

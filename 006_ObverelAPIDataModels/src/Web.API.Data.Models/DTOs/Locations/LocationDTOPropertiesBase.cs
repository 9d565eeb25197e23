namespace Obverel.DataModels.DTOs
{
    using System.Runtime.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Attributes;

    /// <summary>
    /// Data Transfer Object to be used as the base for Location DTOs
    /// </summary>
    [DataContract(Namespace = "")]
    public class LocationDTOPropertiesBase : LocationDTOBase
    {
        public const int MaximumLengthForLocationIdProperty = 25;
        public const int MaximumLengthForLocationNameProperty= 50;
        public const int MaximumLengthForLocationAddress1Property= 50;
        public const int MaximumLengthForLocationAddress2Property= 50;
        public const int MaximumLengthForLocationCityProperty= 50;
        public const int MaximumLengthForLocationStateProperty= 50;
        public const int MaximumLengthForLocationZipProperty= 50;
        public const int MaximumLengthForLocationCountryProperty= 50;
        public const int MaximumLengthForLocationPhoneProperty= 50;
        public const int MaximumLengthForLocationPhone2Property= 50;
        public const int MaximumLengthForLocationFaxProperty= 50;
        public const int MaximumLengthForLocationEmailProperty= 100;
        public const int MaximumLengthForLocationContactPersonProperty = 50;

        public const int MaximumLengthForUserDefined1Property = 50;
        public const int MaximumLengthForUserDefined2Property = 50;
        public const int MaximumLengthForUserDefined3Property = 50;

        /// <summary>
        /// Gets or sets the Name of the Location
        /// Has a max length of 50.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "LocationName", "LocationDTOPropertiesBase")]
        public string LocationName { get; set; }

        /// <summary>
        /// Gets or sets the Address1
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Address1", "LocationDTOPropertiesBase")]
        public string Address1 { get; set; }

        /// <summary>
        /// Gets or sets the Address2
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Address2", "LocationDTOPropertiesBase")]
        public string Address2 { get; set; }

        /// <summary>
        /// Gets or sets the City
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "City", "LocationDTOPropertiesBase")]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the State
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "State", "LocationDTOPropertiesBase")]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the Zip
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Zip", "LocationDTOPropertiesBase")]
        public string Zip { get; set; }

        /// <summary>
        /// Gets or sets the Country
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Country", "LocationDTOPropertiesBase")]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the Phone
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Phone", "LocationDTOPropertiesBase")]
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the Phone2
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Phone2", "LocationDTOPropertiesBase")]
        public string Phone2 { get; set; }

        /// <summary>
        /// Gets or sets the Fax
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "Fax", "LocationDTOPropertiesBase")]
        public string Fax { get; set; }

        /// <summary>
        /// Gets or sets the Email
        /// Has a max length of 100 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(100, "Email", "LocationDTOPropertiesBase")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the Contact Person
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "ContactPerson", "LocationDTOPropertiesBase")]
        public string ContactPerson { get; set; }

        /// <summary>
        /// Gets or sets the Region ID
        /// </summary>
        [DataMember]
        public int? RegionID { get; set; }

        /// <summary>
        /// Gets or sets the UserDefined1
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "UserDefined1", "LocationDTOPropertiesBase")]
        public string UserDefined1 { get; set; }

        /// <summary>
        /// Gets or sets the UserDefined2
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "UserDefined2", "LocationDTOPropertiesBase")]
        public string UserDefined2 { get; set; }

        /// <summary>
        /// Gets or sets the UserDefined3
        /// Has a max length of 50 and optional.
        /// </summary>
        [DataMember]
        [CustomMaxLength(50, "UserDefined3", "LocationDTOPropertiesBase")]
        public string UserDefined3 { get; set; }

        /// <summary>
        /// Gets or sets the Organization id
        /// </summary>
        [DataMember]
        public int? OrganizationID { get; set; }

        /// <summary>
        /// Gets or sets the IsActive
        /// Default for property is set to true.
        /// </summary>
        [DataMember]
        public bool? IsActive { get; set; } = true;
    }
}

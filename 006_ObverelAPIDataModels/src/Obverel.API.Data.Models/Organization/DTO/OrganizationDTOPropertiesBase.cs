/*
 * Holds the organization fields that ReadOrganizationDTO builds on, with a length limit on each
 * free-text field. Every string setter trims surrounding whitespace as the value is stored. As a
 * result, whether a serializer or a caller fills the object, only trimmed text reaches the backing
 * fields, and any check that reads a property sees the trimmed text. Only OrganizationName carries
 * CustomRequired. The numeric IDs, dates and the internal flag have no setter logic.
 */
#region UsingDirectives

using System;
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using System.ComponentModel.DataAnnotations;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class OrganizationDTOPropertiesBase : OrganizationDTOBase
    {
        #region Constants

        /// <summary>
        /// Each constant is the limit handed to CustomMaxLength on its property, and the constants
        /// are public so they can be read outside the class. The names do not always match the
        /// properties word for word: MaximumLengthForTelephoneNumberProperty goes with Phone,
        /// MaximumLengthForZipCodeProperty with Zip, and MaximumLengthForNotesProperty with Note.
        /// </summary>
        public const int MaximumLengthForOrganizationNameProperty = 100;
        public const int MaximumLengthForSiteTitleProperty = 500;
        public const int MaximumLengthForContactPersonProperty = 50;
        public const int MaximumLengthForOrganizationEmailAddressProperty = 50;
        public const int MaximumLengthForTelephoneNumberProperty = 50;
        public const int MaximumLengthForAddress1Property = 50;
        public const int MaximumLengthForAddress2Property = 50;
        public const int MaximumLengthForCityProperty = 50;
        public const int MaximumLengthForStateProperty = 20;
        public const int MaximumLengthForZipCodeProperty = 20;
        public const int MaximumLengthForWebAddressProperty = 1000;
        public const int MaximumLengthForEmailFromNameProperty = 50;
        public const int MaximumLengthForEmailFromAddressProperty = 50;
        public const int MaximumLengthForOrganizationUserDefinedField1Property = 200;
        public const int MaximumLengthForOrganizationUserDefinedField2Property = 200;
        public const int MaximumLengthForOrganizationUserDefinedField3Property = 200;
        public const int MaximumLengthForOrganizationUserDefinedField4Property = 200;
        public const int MaximumLengthForOrganizationUserDefinedField5Property = 200;
        public const int MaximumLengthForNotesProperty = 1000;
        public const int MaximumLengthForTitleLogoLeftLinkProperty = 500;
        public const int MaximumLengthForTitleLogoRightLinkProperty = 500;
        public const int MaximumLengthForBillingReferenceProperty = 50;
        #endregion

        #region BackingFields

        /// <summary>
        /// These fields exist so each setter can trim before storing. The getters return what was
        /// stored, unchanged.
        /// </summary>
        private string _organizationName;
        private string _address1;
        private string _address2;
        private string _city;
        private string _state; 
        private string _zip;
        private string _phone;
        private string _webAddress;
        private string _userDefined1;
        private string _userDefined2;
        private string _userDefined3;
        private string _userDefined4;
        private string _userDefined5;
        private string _note;
        private string _contactPerson;
        private string _email;
        private string _billingReference;
        private string _titleLogoLeftLink;
        private string _titleLogoRightLink;
        private string _siteTitle;
        private string _emailFromName;
        private string _emailFromAddress;

        #endregion        

        #region Properties

        /// <summary>
        /// CustomRequired is given AllowEmptyStrings = false and ShouldAllowOnlyWhitespace = false.
        /// Because the setter trims first, a value of three spaces is already stored as an empty
        /// string before any such check reads it.
        /// </summary>
        [DataMember]
        [CustomRequired(nameof(OrganizationName), nameof(OrganizationDTOPropertiesBase), AllowEmptyStrings = false, ShouldAllowOnlyWhitespace = false)]
        [CustomMaxLength(MaximumLengthForOrganizationNameProperty, nameof(OrganizationName), nameof(OrganizationDTOPropertiesBase))]
        public string OrganizationName
        {
            get => _organizationName;
            // Null stays null through ?.Trim(), while "  Acme Ltd  " is stored as "Acme Ltd". A
            // 102-character input with one space at each end is stored as 100 characters, which
            // fits MaximumLengthForOrganizationNameProperty.
            set => _organizationName = value?.Trim();
        }

        /// <summary>
        /// Address, city, state, zip and phone follow the same pattern: optional, trimmed on set,
        /// and limited by their constant. A whitespace-only value becomes an empty string.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForAddress1Property, nameof(Address1), nameof(OrganizationDTOPropertiesBase))]
        public string Address1
        {
            get => _address1;
            set => _address1 = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForAddress2Property, nameof(Address2), nameof(OrganizationDTOPropertiesBase))]
        public string Address2
        {
            get => _address2;
            set => _address2 = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForCityProperty, nameof(City), nameof(OrganizationDTOPropertiesBase))]
        public string City
        {
            get => _city;
            set => _city = value?.Trim();
        }

        /// <summary>
        /// State and Zip share the shortest limit here, 20 characters.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForStateProperty, nameof(State), nameof(OrganizationDTOPropertiesBase))]
        public string State
        {
            get => _state;
            set => _state = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForZipCodeProperty, nameof(Zip), nameof(OrganizationDTOPropertiesBase))]
        public string Zip
        {
            get => _zip;
            set => _zip = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForTelephoneNumberProperty, nameof(Phone), nameof(OrganizationDTOPropertiesBase))]
        public string Phone
        {
            get => _phone;
            set => _phone = value?.Trim();
        }

        /// <summary>
        /// WebAddress allows 1000 characters, which together with Note is the longest limit in this
        /// type.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForWebAddressProperty, nameof(WebAddress), nameof(OrganizationDTOPropertiesBase))]
        public string WebAddress
        {
            get => _webAddress;
            set => _webAddress = value?.Trim();
        }

        /// <summary>
        /// A plain bool, so it is false when not supplied.
        /// </summary>
        [DataMember]
        public bool IsInternalOnly {get; set;}

        /// <summary>
        /// The five UserDefined text slots each allow 200 characters and are trimmed like the other
        /// strings.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForOrganizationUserDefinedField1Property, nameof(UserDefined1), nameof(OrganizationDTOPropertiesBase))]
        public string UserDefined1
        {
            get => _userDefined1;
            set => _userDefined1 = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForOrganizationUserDefinedField2Property, nameof(UserDefined2), nameof(OrganizationDTOPropertiesBase))]
        public string UserDefined2
        {
            get => _userDefined2;
            set => _userDefined2 = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForOrganizationUserDefinedField3Property, nameof(UserDefined3), nameof(OrganizationDTOPropertiesBase))]
        public string UserDefined3
        {
            get => _userDefined3;
            set => _userDefined3 = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForOrganizationUserDefinedField4Property, nameof(UserDefined4), nameof(OrganizationDTOPropertiesBase))]
        public string UserDefined4
        {
            get => _userDefined4;
            set => _userDefined4 = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForOrganizationUserDefinedField5Property, nameof(UserDefined5), nameof(OrganizationDTOPropertiesBase))]
        public string UserDefined5
        {
            get => _userDefined5;
            set => _userDefined5 = value?.Trim();
        }

        /// <summary>
        /// The numbered ID and date slots are nullable, so an unset slot stays null rather than
        /// becoming 0 or DateTime.MinValue.
        /// </summary>
        [DataMember]
        public int? UserDefinedID1 {get; set;}

        [DataMember]
        public int? UserDefinedID2 {get; set;}

        [DataMember]
        public int? UserDefinedID3 {get; set;}

        [DataMember]
        public int? UserDefinedID4 {get; set;}

        [DataMember]
        public int? UserDefinedID5 {get; set;}

        [DataMember]
        public DateTime? UserDefinedDate1 {get; set;}

        [DataMember]
        public DateTime? UserDefinedDate2 {get; set;}

        [DataMember]
        [CustomMaxLength(MaximumLengthForNotesProperty, nameof(Note), nameof(OrganizationDTOPropertiesBase))]
        public string Note
        {
            get => _note;
            set => _note = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForContactPersonProperty, nameof(ContactPerson), nameof(OrganizationDTOPropertiesBase))]
        public string ContactPerson
        {
            get => _contactPerson;
            set => _contactPerson = value?.Trim();
        }

        /// <summary>
        /// Email has only a length limit. Unlike EmailFromAddress it has no EmailAddress attribute,
        /// so its format is not checked by this type.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForOrganizationEmailAddressProperty, nameof(Email), nameof(OrganizationDTOPropertiesBase))]
        public string Email
        {
            get => _email;
            set => _email = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForBillingReferenceProperty, nameof(BillingReference), nameof(OrganizationDTOPropertiesBase))]
        public string BillingReference
        {
            get => _billingReference;
            set => _billingReference = value?.Trim();
        }

        /// <summary>
        /// The two logo links and SiteTitle each allow 500 characters.
        /// </summary>
        [DataMember]
        [CustomMaxLength(MaximumLengthForTitleLogoLeftLinkProperty, nameof(TitleLogoLeftLink), nameof(OrganizationDTOPropertiesBase))]
        public string TitleLogoLeftLink
        {
            get => _titleLogoLeftLink;
            set => _titleLogoLeftLink = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForTitleLogoRightLinkProperty, nameof(TitleLogoRightLink), nameof(OrganizationDTOPropertiesBase))]
        public string TitleLogoRightLink
        {
            get => _titleLogoRightLink;
            set => _titleLogoRightLink = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForSiteTitleProperty, nameof(SiteTitle), nameof(OrganizationDTOPropertiesBase))]
        public string SiteTitle
        {
            get => _siteTitle;
            set => _siteTitle = value?.Trim();
        }

        [DataMember]
        [CustomMaxLength(MaximumLengthForEmailFromNameProperty, nameof(EmailFromName), nameof(OrganizationDTOPropertiesBase))]
        public string EmailFromName
        {
            get => _emailFromName;
            set => _emailFromName = value?.Trim();
        }

        [DataMember]
        [EmailAddress]
        [CustomMaxLength(MaximumLengthForEmailFromAddressProperty, nameof(EmailFromAddress), nameof(OrganizationDTOPropertiesBase))]
        public string EmailFromAddress
        {
            get => _emailFromAddress;
            set => _emailFromAddress = value?.Trim();
        }

        #endregion
    }
}

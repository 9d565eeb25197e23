/*
 * Carries an organization as read back: OrganizationID, creation and modification stamps,
 * ObveRelUser and two key/value lists, added to the trimmed, length-limited fields inherited from
 * OrganizationDTOPropertiesBase. ID forwards to OrganizationID for IEntityCommon callers. ID is
 * excluded from both serializers, so the number is written once, as OrganizationID.
 */
#region UsingDirectives

using System;
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Collections.Generic;
using System.Xml.Serialization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ReadOrganizationDTO : OrganizationDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {
        #region Back Fields

        /// <summary>
        /// The lists start empty for objects made with new. DataContractSerializer does not run
        /// field initializers, so a deserialized object lacking the element can hold null here, and
        /// the setters also accept null.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region Members from IEntityCommon

        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            // Reading or setting ID goes straight to OrganizationID; there is no separate storage.
            get => OrganizationID;
            set => OrganizationID = value;
        }

        #endregion

        #region ExtendableData Properties

        /// <summary>
        /// The XmlArray settings matter only to XmlSerializer, which writes each entry as an Item
        /// element inside ExtensionData.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray(ElementName = "ExtensionData")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData
        {
            get => _extensionData;
            set => _extensionData = value;
        }


        #endregion

        #region MetaData Properties
        
        [DataMember(IsRequired = false)]
        [XmlArray(ElementName = "Metadata")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get => _metadata;
            set => _metadata = value;
        }

        #endregion

        #region Properties

        [DataMember]
        public int OrganizationID {get; set;}

        /// <summary>
        /// Unlike the inherited string fields, these audit strings have no setter logic, so they
        /// are stored untrimmed and without length limits.
        /// </summary>
        [DataMember]
        public string CreatedBy {get; set;}

        [DataMember]
        public DateTime? CreatedDate {get; set;}

        [DataMember]
        public string ModifiedBy {get; set;}

        [DataMember]
        public DateTime? ModifiedDate {get; set;}

        [DataMember]
        public string ObveRelUser {get; set;}

        #endregion
    }
}

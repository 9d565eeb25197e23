/*
 * A data-transfer shape for a user type that adds an ID alias, an extension-data list and a
 * metadata list to the inherited properties. ID only reads and writes UserTypeID and is excluded
 * from serialization, so the key appears once in the output. Both lists start empty and are
 * written as arrays of Item elements under their own names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.Domain.Common;
using Obverel.DataModels.DTOs;

using ObveRel.Common;
using ObveRel.Common.Interfaces;

namespace Obverel.API.Data.Models.Models {
    public class ReadUserTypeDTO : UserTypeDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject {
        #region Constructors

        public ReadUserTypeDTO() {}

        #endregion Constructors
        #region Implementing Interfaces

        /// <summary>
        /// This is an alias, not separate storage. For example, setting ID to 5 sets UserTypeID to
        /// 5, and reading ID returns whatever UserTypeID holds.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID {
            get => UserTypeID;
            set => UserTypeID = value;
        }

        #region IExtendableDataObject

        /// <summary>
        /// The setter stores whatever it is given, including null, which replaces the initial empty
        /// list.
        /// </summary>
        [DataMember]
        [XmlArray(ElementName = "ExtensionData")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData {
            get => _extensionData;
            set => _extensionData = value;
        }

        /// <summary>
        /// Starting with an empty list means a new instance hands out a usable list until a caller
        /// assigns something else.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        #endregion IExtendableDataObject


        #region IMetadataDataObject

        /// <summary>
        /// This is a separate list from ExtensionData, with the same element type and the same XML
        /// item naming.
        /// </summary>
        [DataMember]
        [XmlArray(ElementName = "Metadata")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata {
            get => _metadata;
            set => _metadata = value;
        }

        /// <summary>
        /// Starting with an empty list means a new instance hands out a usable list until a caller
        /// assigns something else.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();
        #endregion IMetadataDataObject

        #endregion
    }
}

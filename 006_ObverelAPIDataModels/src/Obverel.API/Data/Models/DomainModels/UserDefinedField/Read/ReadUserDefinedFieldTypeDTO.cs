/*
 * Returns one user-defined field type: the inherited key, display name, privacy flag, width and
 * reference number, plus its UserDefinedFieldID and two key/value lists. ID is an alias for
 * UserDefinedFieldID that no serializer writes, so the value appears once in output.
 */
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ReadUserDefinedFieldTypeDTO : UserDefinedFieldTypeDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {
        /// <summary>
        /// Excluded from both data-contract and XML output. Reads and writes go straight to
        /// UserDefinedFieldID, so setting ID to 7 makes UserDefinedFieldID 7.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            get { return UserDefinedFieldID; }
            set { UserDefinedFieldID = value; }
        }

        /// <summary>
        /// UserDefinedFieldID Required -- MS_SQL SQL Data Type: INT (primary key)
        /// </summary>
        [DataMember]
        public int UserDefinedFieldID { get; set; }

        /// <summary>
        /// Starts empty, so a new instance serializes an empty ExtensionData list.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        [DataMember]
        [XmlArray(ElementName = "ExtensionData")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData
        {
            get { return _extensionData; }
            set { _extensionData = value; }
        }

        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        [DataMember]
        [XmlArray(ElementName = "Metadata")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get { return _metadata; }
            set { _metadata = value; }
        }
    }
}

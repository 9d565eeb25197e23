/*
 * Returns a user's inherited fields together with the user ID, user number, photo text and two
 * key/value lists for extension data and metadata. Its own properties carry no validation
 * attributes. UserPhoto is written only by the data-contract serializer, because Json.NET and
 * XmlSerializer are told to skip it.
 */
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ReadUserDTO : UserDTOPropertiesBase, IExtendableDataObject, IMetadataDataObject
    {
        /// <summary>
        /// Starts empty, so a new instance serializes an empty list. Assigning null through the
        /// setter makes the getter return null.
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

        /// <summary>
        /// XmlSerializer writes a Metadata element holding one Item element per pair, mirroring
        /// ExtensionData.
        /// </summary>
        [DataMember]
        [XmlArray(ElementName = "Metadata")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get { return _metadata; }
            set { _metadata = value; }
        }

        #region Public Properties

        /// <summary>
        /// UserID Required -- MS_SQL SQL Data Type: NVARCHAR(50)
        /// </summary>
        [DataMember]
        public string UserID { get; set; }

        /// <summary>
        /// UserNumber Required -- MS_SQL SQL Data Type: INT
        /// </summary>
        [DataMember]
        public int UserNumber { get; set; }

        /// <summary>
        /// UserPhoto Nullable -- MS_SQL SQL Data Type: NVARCHAR(MAX)
        /// </summary>
        [DataMember]
        [JsonIgnore]
        [XmlIgnore]
        public string UserPhoto { get; set; }

        #endregion
    }
}

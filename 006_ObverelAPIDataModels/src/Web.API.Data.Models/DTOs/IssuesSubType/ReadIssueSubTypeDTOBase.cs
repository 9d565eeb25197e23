namespace Obverel.DataModels.DTOs
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using ObveRel.Common;
    using ObveRel.Common.Interfaces;

    /// <summary>
    /// Data Transfer Object used to Read or a IssueSubType
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadIssueSubTypeDTOBase : IssueSubTypeDTOPropertiesBase, IExtendableDataObject, IMetadataDataObject
    {
        /// <summary>
        ///  Gets or sets the items to be included in extended properties.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();
        [DataMember]
        [XmlArray(ElementName = "ExtensionData")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData
        {
            get
            {
                return _extensionData;
            }
            set { _extensionData = value; }
        }

        /// <summary>
        ///  Gets or sets the any metadata for this IssueSubType DTO.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();
        [DataMember]
        [XmlArray(ElementName = "Metadata")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get
            {
                return _metadata;
            }
            set { _metadata = value; }
        }
    }
}

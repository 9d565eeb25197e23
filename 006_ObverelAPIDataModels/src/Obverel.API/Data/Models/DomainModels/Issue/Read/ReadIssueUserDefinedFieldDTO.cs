/*
 * Carries one issue's user-defined field value for reading. It adds the issue number and display
 * name, plus two key/value lists for extension data and metadata, and both lists start empty.
 */
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obverel.DataModels.DTOs
{
    public class ReadIssueUserDefinedFieldDTO : IssueUserDefinedFieldDTOBase, IExtendableDataObject, IMetadataDataObject
    {
        /// <summary>
        /// Starts as an empty list, so callers can add items without a null check unless a null is
        /// assigned through the setter.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        /// <summary>
        /// XmlSerializer writes this as an ExtensionData element holding one Item element per pair.
        /// </summary>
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

        [DataMember]
        public int IssueNumber { get; set; }

        [DataMember]
        public string DisplayName { get; set; }
    }
}

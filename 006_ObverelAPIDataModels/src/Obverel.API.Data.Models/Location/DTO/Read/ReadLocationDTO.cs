/*
 * Carries a location as it is read back: the LocationID plus two open-ended key/value lists, added
 * to the location fields inherited from LocationDTOPropertiesBase. The DataContract attributes
 * shape output from DataContractSerializer. The XmlArray attributes name the lists only for
 * XmlSerializer, which writes each entry as an Item element.
 */
#region Using Directives

using Obverel.API.Data.Models.Infrastructure.Interfaces;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ReadLocationDTO : LocationDTOPropertiesBase, IExtendableDataObject, IMetadataDataObject
    {
        #region Properties

        [DataMember]
        public string LocationID {get; set;}

        #endregion

        #region ExtendableData Properties

        /// <summary>
        /// An instance made with new starts with an empty list. DataContractSerializer does not run
        /// property initializers, so a deserialized instance that lacks this element holds null
        /// here.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray(ElementName = "ExtensionData")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData { get; set; } = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region MetaData Properties
        
        /// <summary>
        /// Same entry type as ExtensionData but kept as a separate collection, serialized under the
        /// name Metadata.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray(ElementName = "Metadata")]
        [XmlArrayItem(ElementName = "Item", Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata { get; set; } = new List<CustomKeyValuePairDataElement>();

        #endregion
    }
}

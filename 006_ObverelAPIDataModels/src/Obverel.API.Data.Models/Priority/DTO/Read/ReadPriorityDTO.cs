/*
 * Carries a priority as read back: PriorityID plus two key/value lists, added to the inherited
 * priority fields. ID forwards to PriorityID for IEntityCommon callers and is hidden from both
 * serializers, so the number appears once.
 */
#region UsingDirectives

using System.Collections.Generic;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ReadPriorityDTO : PriorityDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {
        #region Backing Fields
        /// <summary>
        /// The lists start empty only for objects made with new. Either setter can replace its
        /// list, including with null.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region IEntityCommon Implementation

        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            // Setting ID or PriorityID changes the same stored value.
            get => PriorityID;
            set => PriorityID = value;
        }
        #endregion

        #region ExtendableData Properties

        /// <summary>
        /// XmlArray and XmlArrayItem affect only XmlSerializer output, where entries appear as Item
        /// elements under ExtensionData. DataContractSerializer ignores them.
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
        public int PriorityID {get; set;}
        
        #endregion
    }
}

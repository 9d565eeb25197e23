/*
 * Menu item DTO used on reads. It adds an ID alias for MenuItemID and two lists of key-value
 * elements, extension data and metadata, which serialize through both the data contract serializer
 * and the XML serializer.
 */
#region Using Directives

using System.Collections.Generic;
using System.Xml.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

#endregion

namespace Obverel.DataModels.DTOs
{
    public class ReadMenuItemDTO : MenuItemDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {
        #region Backing Fields

        /// <summary>
        /// Both lists start empty rather than null, so callers can add items without a null check.
        /// The setters can still replace them, null included.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region IEntityCommon Implementation

        /// <summary>
        /// ID is left out of both serializations because it only mirrors MenuItemID, which is
        /// already written. Reading or setting either one works on the same stored value.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            get => MenuItemID;
            set => MenuItemID = value;
        }

        #endregion
                
        #region ExtendableData Properties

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
    }
}

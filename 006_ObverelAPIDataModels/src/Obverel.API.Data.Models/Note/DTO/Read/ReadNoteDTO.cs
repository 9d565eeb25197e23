/*
 * Carries a note as read back: NoteID and IssueNumber, creation and modification stamps, the
 * inherited note fields, and two key/value lists. ID forwards to NoteID, so code that works
 * through IEntityCommon reads and writes the same number. ID is hidden from both serializers, so
 * the value is emitted once, as NoteID.
 */
#region UsingDirectives

using System.Runtime.Serialization;
using Obverel.API.Data.Models.Infrastructure.Attributes;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class ReadNoteDTO : NoteDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {
        #region BackingFields

        /// <summary>
        /// The backing lists start empty only for instances made with new. The setters store
        /// whatever list is passed in, including null.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion
        
        #region IEntityCommon Implementation

        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            // Setting ID to 42 stores 42 in NoteID; there is no separate storage, so the two can
            // never differ.
            get => NoteID;
            set => NoteID = value;
        }

        #endregion

        #region ExtendableData Properties

        /// <summary>
        /// The XmlArray settings apply only to XmlSerializer, which writes each entry as an Item
        /// element inside ExtensionData. DataContractSerializer uses the DataMember name instead.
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
        public int NoteID { get; set; }

        [DataMember]
        public int IssueNumber { get; set; }

        /// <summary>
        /// With IsNullable set, XmlSerializer writes an unset date as a nil element, so the element
        /// is present even when the value is null.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? CreatedDate { get; set; }

        [DataMember]
        [XmlElement(IsNullable = true)]
        public string CreatedBy { get; set; }

        [DataMember]
        [XmlElement(IsNullable = true)]
        public string ModifiedBy { get; set; }
        
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? ModifiedDate { get; set; }

        #endregion
    }
}

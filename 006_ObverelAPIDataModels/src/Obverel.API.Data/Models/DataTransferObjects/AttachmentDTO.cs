using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obverel.DataModels;
using Obverel.Resources.Globalization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Base Class for all DTOs that hold attachment/file data
    /// </summary>
    [DataContract(Namespace = "")]
    public class AttachmentDTOBase : DTOBase
    {
        // NOTE: There are no specializations or additional properties required, but this class does exist (1) for conceptual completeness, and (2) to hold DataContract and perhaps a few future properties.
    }

    /// <summary>
    /// Base Class for Attachment Data Transfer Objects (DTOs) that hold the attachment properties
    /// </summary>
    [DataContract(Namespace = "")]
    public class AttachmentDTOPropertiesBase : AttachmentDTOBase
    {
        /// <summary>
        /// The Issue Number (AKA: ID) that the attachment belongs to
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("IssueNumber"))]
        public int IssueNumber { get; set; }

        /// <summary>
        /// The Filename that is associated with the stored content
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("FileName"), IsNullable = true)]
        public string FileName { get; set; }

        /// <summary>
        /// Gets/Sets the login name of the person that created the attachment
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("CreatedBy"), Namespace = "")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets/Sets the date when the this record was 'Created' (meaning, initially created in the live system).
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("CreatedDate"), IsNullable = true)]
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets/Sets the size of the file being uploaded (in bytes)
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("FileSizeInBytes"), IsNullable = true)]
        public int? FileSizeInBytes { get; set; }

        /// <summary>
        /// An array of bytes holding the File Content being uploaded
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("FileContent"), IsNullable = true)]
        public byte[] FileContent { get; set; }
    }

    /// <summary>
    /// Data Transfer Object (DTO) class for creating / writing Attachment data to the system.
    /// </summary>
    [DataContract(Namespace = "")]
    public class CreateAttachmentDTO : AttachmentDTOPropertiesBase 
    {
        // NOTE: There are no specializations or additional properties required, but this class does exist (1) for conceptual completeness, and (2) to hold DataContract and perhaps a few future properties.
    }

    /// <summary>
    /// Data Transfer Object (DTO) class for incoming delete actions of all Attachments
    /// </summary>
    [DataContract(Namespace = "")]
    public class DeleteAttachmentDTO : AttachmentDTOBase
    {
        /// <summary>
        /// The Attachment ID of the attachment to be deleted.
        /// </summary>
        [DataMember]
        public int AttachmentID { get; set; }
    }

    /// <summary>
    /// The class that should be used for retrieving attachments from the system.
    /// </summary>
    [DataContract(Name = ("ReadAttachmentDTO"), Namespace = "")]
    public class ReadAttachmentDTO : AttachmentDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {

        #region Instance Fields

        /// <summary>
        /// The virtual member that backs the ExtensionData property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        /// <summary>
        /// The virtual member that backs the Metadata property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets/Sets the Attachment ID of the Attachment being specified.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID { get { return this.AttachmentID; } set { this.AttachmentID = value; } }

        /// <summary>
        /// Represents a generic container for loosely-typed values that may be added or removed as needed by the system and business process for a given entity. 
        /// </summary>
        [DataMember]
        [XmlArray(ElementName = ("ExtensionData"))]
        [XmlArrayItem(ElementName = ("Item"), Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData
        {
            get
            {
                return this._extensionData;
            }
            set
            {
                this._extensionData = value;
            }
        }

        /// <summary>
        /// Holds a collection of <see cref="CustomKeyValuePairDataElement" /> instances that contain user-driven data representing metadata specific to this object.
        /// </summary>
        /// <value>A <see cref="List{T}" /> of type <see cref="CustomKeyValuePairDataElement" />.</value>
        [DataMember]
        [XmlArray(ElementName = ("Metadata"))]
        [XmlArrayItem(ElementName = ("Item"), Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get
            {
                return this._metadata;
            }
            set
            {
                this._metadata = value;
            }
        }

        /// <summary>
        /// Gets/Sets the Attachment ID of the attachment being retrieved.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = ("AttachmentID"))]
        public int AttachmentID { get; set; }

        /// <summary>
        /// Gets/Sets the name of the file on the file system that is backing the association record.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public string StorageFileName { get; set; }

        #endregion
    }

    /// <summary>
    /// Data Transfer Object (DTO) class for Read/Get/Retrieve requests of all Attachments Associated to Issues
    /// </summary>
    [DataContract(Name = ("ReadAttachmentsForIssueNumberCompressedDTO"), Namespace = "")]
    [JsonObject]
    public class ReadAttachmentsForIssueNumberCompressedDTO : IExtendableDataObject, IMetadataDataObject
    {

        #region Instance Fields

        /// <summary>
        /// The virtual member that backs the ExtensionData property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _extensionData = new List<CustomKeyValuePairDataElement>();

        /// <summary>
        /// The virtual member that backs the Metadata property.
        /// </summary>
        private List<CustomKeyValuePairDataElement> _metadata = new List<CustomKeyValuePairDataElement>();

        #endregion

        #region Instance Properties

        /// <summary>
        /// Represents a generic container for loosely-typed values that may be added or removed as needed by the system and business process for a given entity. 
        /// </summary>
        [DataMember]
        [XmlArray(ElementName = ("ExtensionData"))]
        [XmlArrayItem(ElementName = ("Item"), Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> ExtensionData
        {
            get
            {
                return this._extensionData;
            }
            set
            {
                this._extensionData = value;
            }
        }

        /// <summary>
        /// Holds a collection of <see cref="CustomKeyValuePairDataElement" /> instances that contain user-driven data representing metadata specific to this object.
        /// </summary>
        /// <value>A <see cref="List{T}" /> of type <see cref="CustomKeyValuePairDataElement" />.</value>
        [DataMember]
        [XmlArray(ElementName = ("Metadata"))]
        [XmlArrayItem(ElementName = ("Item"), Type = typeof(CustomKeyValuePairDataElement))]
        public virtual List<CustomKeyValuePairDataElement> Metadata
        {
            get
            {
                return this._metadata;
            }
            set
            {
                this._metadata = value;
            }
        }

        /// <summary>
        /// Property holding the query results from operations that are collection-oriented, as with this search command.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = ("QueryResults"))]
        [XmlElement(ElementName = ("QueryResults"), IsNullable = true)]
        public QueryResultsContainer<ReadAttachmentDTO> QueryResults { get; set; }


        /// <summary>
        /// Property that contains the compressed file content of the associated attachments.
        /// </summary>
        /// <value>The byte array contianing the compressed (ZIP) file that includes the attachments' file content.</value>
        [DataMember]
        [JsonProperty(PropertyName = ("CompressedAttachmentsContent"))]
        [XmlElement(ElementName = ("CompressedAttachmentsContent"), IsNullable = true)]
        public byte[] CompressedAttachmentsContent { get; set; }

        #endregion

        #region Instance Constructors

        /// <summary>
        /// Constructor for a new empty instance of a ReadAttachmentsForIssueNumberCompressedDTO, for support for serialization, etc.
        /// </summary>
        public ReadAttachmentsForIssueNumberCompressedDTO()
        {
            // no-op
        }

        /// <summary>
        /// Constructor default for a new instance of a ReadAttachmentsForIssueNumberCompressedDTO, accepting the applicable objects to initialize the instace properties.
        /// </summary>
        /// <param name="queryResults">A container object holding the results of the query, as per the paging requested.</param>
        /// <param name="compressedAttachmentsContent">A Byte Array holding the compressed binary contents of the attachments that are applicable with the query/request.</param>
        public ReadAttachmentsForIssueNumberCompressedDTO(QueryResultsContainer<ReadAttachmentDTO> queryResults, byte[] compressedAttachmentsContent)
        {
            this.QueryResults = queryResults;
            this.CompressedAttachmentsContent = compressedAttachmentsContent;
        }

        #endregion

    } // End of Class
} // End of Namespace

namespace Obverel.DataModels.DTOs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;
    using ObveRel.Common;
    using ObveRel.Common.Interfaces;

    /// <summary>
    /// Data Transfer Object used to Read an Issue
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadIssueDTO : IssueDTOPropertiesBase, IEntityCommon, IExtendableDataObject, IMetadataDataObject
    {
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            get { return this.IssueNumber; }
            set { this.IssueNumber = value; }
        }

        /// <summary>
        /// Gets or sets issue number.
        /// </summary>
        [DataMember]
        public int IssueNumber { get; set; }

        /// <summary>
        /// Gets or sets issue solution.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string IssueSolution { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets closed by.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string ClosedBy { get; set; }

        /// <summary>
        /// Gets or sets closed date.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? ClosedDate { get; set; }

        /// <summary>
        /// Gets or sets submitted date.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? SubmittedDate { get; set; }

        /// <summary>
        /// Gets or sets cause ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? CauseID { get; set; }

        /// <summary>
        /// Gets or sets severity ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? SeverityID { get; set; }

        /// <summary>
        /// Gets or sets SLAID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? Slaid { get; set; }

        /// <summary>
        /// Gets or sets response time.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? ResponseTime { get; set; }

        /// <summary>
        /// Gets or sets SLA compliance status.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SLAComplianceStatus { get; set; }
                
        /// <summary>
        /// Gets or sets a value indicating whether issue is first call resolution.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public bool? IsFirstCallResolution { get; set; }

        /// <summary>
        ///  Gets or sets the notes to be read for an Issue.
        /// </summary>
        [DataMember]
        [XmlArray("Notes")]
        [XmlArrayItem("Note", typeof(ReadNoteDTO))]
        public List<ReadNoteDTO> Notes { get; set; }

        /// <summary>
        ///  Gets or sets the user-defined fields to be read for an Issue.
        /// </summary>
        [DataMember]
        [XmlArray("UserDefinedFields")]
        [XmlArrayItem("UserDefinedField", typeof(ReadIssueUserDefinedFieldDTO))]
        public List<ReadIssueUserDefinedFieldDTO> UserDefinedFields { get; set; }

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
        ///  Gets or sets the any metadata for this Issue DTO.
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

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadIssueDTO"/> class.
        /// </summary>
        public ReadIssueDTO()
        {
            this.Notes = new List<ReadNoteDTO>();
            this.UserDefinedFields = new List<ReadIssueUserDefinedFieldDTO>();
        }
    }
}

namespace Obverel.DataModels.DTOs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Data Transfer Object used to create an Issue
    /// </summary>
    [DataContract(Namespace = "")]
    public class CreateIssueDTO : IssueDTOPropertiesBase
    {
        /// <summary>
        ///  Gets or sets a true or false value indicating whether to suppress emails for the create operation.
        /// </summary>
        [DataMember]
        public bool ShouldSuppressEmailForCreateOperation { get; set; }

        /// <summary>
        ///  Gets or sets the notes to be created along with the created Issue.
        /// </summary>
        [DataMember]
        [XmlArray("Notes")]
        [XmlArrayItem("Note", typeof(CreateNoteWithIssueDTO))]
        public List<CreateNoteWithIssueDTO> Notes { get; set; }

        /// <summary>
        ///  Gets or sets the user-defined fields to be created along with the created Issue.
        /// </summary>
        [DataMember]
        [XmlArray("UserDefinedFields")]
        [XmlArrayItem("UserDefinedField", typeof(CreateIssueUserDefinedFieldDTO))]
        public List<CreateIssueUserDefinedFieldDTO> UserDefinedFields { get; set; }

        /// <summary>
        ///  Gets or sets the date the Issue was submitted. This is an optional property which will set to today's date when not specified.
        /// </summary>
        [DataMember]
        public DateTime? SubmittedDate { get; set; }

        /// <summary>
        ///  Gets or sets a name for who is entering the issue, This is an optional property which will be set from associated public access settings.
        /// </summary>
        [DataMember]
        public string EnteredBy { get; set; }

        /// <summary>
        ///  Gets or sets the severity ID. This is an optional property which will be set from associated public access settings.
        /// </summary>
        [DataMember]
        public int? SeverityID { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateIssueDTO"/> class.
        /// Used internally for serialization operations.
        /// </summary>
        public CreateIssueDTO()
        {
            // Both lists start empty, so callers can add notes and user-defined fields without a
            // null check. An empty list means nothing extra is created with the issue.
            Notes = new List<CreateNoteWithIssueDTO>();
            // DataContractSerializer does not run this constructor, so after data-contract
            // deserialization either list is null when its element is missing. XmlSerializer does
            // run it.
            UserDefinedFields = new List<CreateIssueUserDefinedFieldDTO>();
        }
    }
}

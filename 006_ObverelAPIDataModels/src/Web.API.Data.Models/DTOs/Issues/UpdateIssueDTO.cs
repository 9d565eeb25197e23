namespace Obverel.DataModels.DTOs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;

    /// <summary>
    /// Data Transfer Object to be used with the Update operation for an Issue
    /// </summary>
    [DataContract(Namespace = "")]
    public class UpdateIssueDTO : IssueDTOPropertiesBase, IEntityCommon
    {
        /// <summary>
        /// ID is an alias for IssueNumber that IEntityCommon requires. It is excluded from both
        /// data-contract and XML serialization, so only IssueNumber travels on the wire and no
        /// second, conflicting identifier can arrive.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        public int ID
        {
            get { return this.IssueNumber; }
            // Both accessors go through IssueNumber, so ID and IssueNumber can never hold
            // different values.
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
        public string IssueSolution { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets closed by.
        /// </summary>
        [DataMember]
        public string ClosedBy { get; set; }

        /// <summary>
        /// Gets or sets closed date.
        /// </summary>
        [DataMember]
        public DateTime? ClosedDate { get; set; }

        /// <summary>
        /// Gets or sets cause ID.
        /// </summary>
        [DataMember]
        public int? CauseID { get; set; }

        /// <summary>
        ///  Gets or sets a true or false value indicating whether to suppress emails for the update operation.
        /// </summary>
        [DataMember]
        public bool ShouldSuppressEmailForUpdateOperation { get; set; }

        /// <summary>
        ///  Gets or sets the user-defined fields to be updated along with the Issue.
        /// </summary>
        [DataMember]
        [XmlArray("UserDefinedFields")]
        [XmlArrayItem("UserDefinedField", typeof(UpdateIssueUserDefinedFieldDTO))]
        public List<UpdateIssueUserDefinedFieldDTO> UserDefinedFields { get; set; }

        /// <summary>
        ///  Gets or sets the severity ID. This is an optional property which will be set from associated public access settings.
        /// </summary>
        [DataMember]
        public int? SeverityID { get; set; }

        /// <summary>
        ///  Gets or sets the response time. This is an optional property which will be set from associated public access settings or set when updating a Status.
        /// </summary>
        [DataMember]
        public DateTime? ResponseTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether issue is first call resolution.
        /// </summary>
        [DataMember]
        public bool? IsFirstCallResolution { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateIssueDTO"/> class.
        /// Used internally for serialization operations.
        /// </summary>
        public UpdateIssueDTO()
        {
            // The list starts empty, so an update touches no user-defined fields unless some are
            // added. DataContractSerializer skips this constructor, so the list is null when
            // deserialized without a UserDefinedFields element.
            UserDefinedFields = new List<UpdateIssueUserDefinedFieldDTO>();
        }
    }
}

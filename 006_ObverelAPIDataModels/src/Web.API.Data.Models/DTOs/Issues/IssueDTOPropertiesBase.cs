namespace Obverel.DataModels.DTOs
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Data Transfer Object to be used as the base for all Issue DTOs
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class IssueDTOPropertiesBase : IssueDTOBase
    {
        /// <summary>
        /// Gets or sets subject.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether description is RTF.
        /// </summary>
        [DataMember]
        public bool IsDescriptionRichText { get; set; }

        /// <summary>
        /// Gets or sets issue type ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? IssueTypeID { get; set; }

        /// <summary>
        /// Gets or sets issue sub type ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? IssueSubTypeID { get; set; }

        /// <summary>
        /// Gets or sets issue sub type 2 ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? IssueSubType2ID { get; set; }

        /// <summary>
        /// Gets or sets issue sub type 3 ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? IssueSubType3ID { get; set; }

        /// <summary>
        /// Gets or sets issue sub type 4 ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? IssueSubType4ID { get; set; }

        /// <summary>
        /// Gets or sets priority ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? PriorityID { get; set; }

        /// <summary>
        /// Gets or sets issue asset number.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? AssetNumber { get; set; }

        /// <summary>
        /// Gets or sets location ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string LocationID { get; set; }

        /// <summary>
        /// Gets or sets submitted by.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SubmittedBy { get; set; }

        /// <summary>
        /// Gets or sets assigned to.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string AssignedTo { get; set; }

        /// <summary>
        /// Gets or sets target date.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? TargetDate { get; set; }

        /// <summary>
        /// Gets or sets required by date.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public DateTime? RequiredByDate { get; set; }

        /// <summary>
        /// Gets or sets next action to.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string NextActionTo { get; set; }

        /// <summary>
        /// Gets or sets sub status ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? SubStatusID { get; set; }

        /// <summary>
        /// Gets or sets project ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? ProjectID { get; set; }

        /// <summary>
        /// Gets or sets organization ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? OrganizationID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether should never send e-mail for issue.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public bool? ShouldNeverSendEmailForIssue { get; set; }

        /// <summary>
        /// Gets or sets class ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? ClassID { get; set; }

        /// <summary>
        /// Gets or sets department ID.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public int? DepartmentID { get; set; }

        /// <summary>
        /// Gets or sets special function 1.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SpecialFunction1 { get; set; }

        /// <summary>
        /// Gets or sets special function 2.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SpecialFunction2 { get; set; }

        /// <summary>
        /// Gets or sets special function 3.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SpecialFunction3 { get; set; }

        /// <summary>
        /// Gets or sets special function 4.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SpecialFunction4 { get; set; }

        /// <summary>
        /// Gets or sets special function 5.
        /// </summary>
        [DataMember]
        [XmlElement(IsNullable = true)]
        public string SpecialFunction5 { get; set; }
    }
}

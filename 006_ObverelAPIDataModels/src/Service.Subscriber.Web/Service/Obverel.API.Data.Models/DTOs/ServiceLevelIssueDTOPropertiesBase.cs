/*
 * Abstract base carrying the serializable fields of a service level issue, shared by the read DTO
 * and other derived types. Required fields are plain value types. Optional ones are nullable and
 * flagged IsNullable, so XmlSerializer emits a nil element instead of dropping them.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class ServiceLevelIssue. This class cannot be instantiated.
	/// </summary> 
	[DataContract(Namespace = "")]
	public abstract class ServiceLevelIssueDTOPropertiesBase : ServiceLevelIssueDTOBase
	{
		//Properties - Public Getters / Setters
		[DataMember]
		public int IssueNumber { get; set; }

		[DataMember]
		public int SeverityID { get; set; }

		/// <summary>
		/// Nullable, so an issue can carry no agreement reference. A null is serialized as a nil
		/// element.
		/// </summary>
		[DataMember]
        [XmlElement(IsNullable = true)]
		public int? ServiceLevelAgreementID { get; set; }

		/// <summary>
		/// A DateTime here, while the term type's ResponseTime is an int?, so values can't be
		/// copied between them directly.
		/// </summary>
		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? ResponseTime { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public bool? IsFirstCallResolution { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? RemindResponseSentDate { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? FinalResponseSentDate { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? FinalResolveSentDate { get; set; }

		/// <summary>
		/// A nullable double, so it can hold both fractional values and no value at all.
		/// </summary>
		[DataMember]
        [XmlElement(IsNullable = true)]
		public double? ResponseTimeInMinutes { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? ServiceLevelIssueCreatedDate { get; set; }
	}
}

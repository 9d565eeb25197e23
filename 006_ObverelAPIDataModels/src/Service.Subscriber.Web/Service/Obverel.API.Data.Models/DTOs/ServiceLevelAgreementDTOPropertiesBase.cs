/*
 * Abstract base holding the serializable fields of a service level agreement, so each derived DTO
 * shares them. Every property is a DataMember, and the nullable ones are marked IsNullable so
 * XmlSerializer writes them as nil elements when empty.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class ServiceLevelAgreement. This class cannot be instantiated.
	/// </summary> 
	[DataContract(Namespace = "")]
	public abstract class ServiceLevelAgreementDTOPropertiesBase : ServiceLevelAgreementDTOBase
	{
		//Properties - Public Getters / Setters
		[DataMember]
		public int ServiceLevelAgreementID { get; set; }

		[DataMember]
		public int ServiceLevelID { get; set; }

		[DataMember]
		public string ClientType { get; set; }

		[DataMember]
		public int ClientID { get; set; }

		/// <summary>
		/// When null, XmlSerializer writes this as an element marked xsi:nil instead of leaving it
		/// out.
		/// </summary>
		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? ServiceStartDate { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public DateTime? ServiceEndDate { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public int? DefaultSeverityID { get; set; }
	}
}

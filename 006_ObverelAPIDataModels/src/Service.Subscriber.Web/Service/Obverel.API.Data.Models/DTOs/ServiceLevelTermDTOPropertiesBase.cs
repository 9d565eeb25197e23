/*
 * Abstract base holding the serializable fields of a service level term, pairing a service level
 * ID with a severity ID. The optional timing and coverage values are nullable ints marked
 * IsNullable, so XmlSerializer writes a nil element when they are unset.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class ServiceLevelTerm. This class cannot be instantiated.
	/// </summary> 
	[DataContract(Namespace = "")]
	public abstract class ServiceLevelTermDTOPropertiesBase : ServiceLevelTermDTOBase
	{
		//Properties - Public Getters / Setters
		[DataMember]
		public int ServiceLevelTermID { get; set; }

		[DataMember]
		public int ServiceLevelID { get; set; }

		[DataMember]
		public int SeverityID { get; set; }

		/// <summary>
		/// An int?, unlike the DateTime? ResponseTime on the issue type, so mapping between the two
		/// needs a conversion.
		/// </summary>
		[DataMember]
        [XmlElement(IsNullable = true)]
		public int? ResponseTime { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public int? ResolutionTime { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public int? CoverageStartDay { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public int? CoverageEndDay { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public string Comment { get; set; }

		/// <summary>
		/// A non-nullable bool, so it is always serialized and is false when never set.
		/// </summary>
		[DataMember]
		public bool CanUseSystemOffDates { get; set; }
	}
}

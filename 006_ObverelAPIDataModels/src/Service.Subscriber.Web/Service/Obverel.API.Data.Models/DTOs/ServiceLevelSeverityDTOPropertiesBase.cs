using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class ServiceLevelSeverity. This class cannot be instantiated.
	/// </summary> 
	[DataContract(Namespace = "")]
	public abstract class ServiceLevelSeverityDTOPropertiesBase : ServiceLevelSeverityDTOBase
	{
		//Properties - Public Getters / Setters
		[DataMember]
		public int SeverityID { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public string Severity { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public string SeverityDescription { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public double? DisplayOrder { get; set; }
	}
}

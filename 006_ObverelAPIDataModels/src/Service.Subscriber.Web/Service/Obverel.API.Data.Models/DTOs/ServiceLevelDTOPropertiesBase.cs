using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class ServiceLevel. This class cannot be instantiated.
	/// </summary> 
	[DataContract(Namespace = "")]
	public abstract class ServiceLevelDTOPropertiesBase : ServiceLevelDTOBase
	{
		//Properties - Public Getters / Setters
		[DataMember]
		public int ServiceLevelID { get; set; }

		[DataMember]
		public string ServiceLevel { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public double? DisplayOrder { get; set; }

		[DataMember]
        [XmlElement(IsNullable = true)]
		public string Comment { get; set; }

		[DataMember]
		public bool IsActive { get; set; }
	}
}

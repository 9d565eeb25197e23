using System.Data.Common;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class SubStatus.
	/// </summary> 
	[DataContract(Namespace = "")]
    public class SubStatusDTOPropertiesBase : SubStatusDTOBase
	{
		/// <summary>
		/// Gets or sets the name of the SubStatus to read.
		/// </summary>
		/// <value>Name of the SubStatus to read.</value>
		[DataMember]
		public string SubStatusName { get; set; }

		/// <summary>
		/// Gets or sets the display order of the SubStatus to read.
		/// </summary>
		/// <value>Display order of the SubStatus to read.</value>
		[DataMember]
		public double? DisplayOrder { get; set; }
	}
}

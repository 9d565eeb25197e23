using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Obverel.DataModels.DTOs
{
	/// <summary>
    /// Base Data Transfer Object class ServiceLevelAgreement.
	/// </summary> 
	[DataContract(Namespace = "")]
    public class ServiceLevelAgreementDTOBase : DTOBase
	{
	}
}

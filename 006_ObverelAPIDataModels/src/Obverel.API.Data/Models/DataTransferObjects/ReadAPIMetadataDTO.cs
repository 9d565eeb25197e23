using System;
using System.Runtime.Serialization;
using Obverel.Domain.Models;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// DTO container class for reading API metadata
    /// </summary>
    [DataContract(Namespace = "")]
    public class ReadAPIMetadataDTO
    {
        /// <summary>
        /// The DataMember holding the UTC date
        /// </summary>
        [DataMember]
        public DateTime UtcDate { get; set; }

        /// <summary>
        /// The DataMember holding the API version
        /// </summary>
        [DataMember]
        public string APIVersion { get; set; }
    }
}

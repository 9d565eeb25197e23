/*
 * Carries the fields for updating a location: the inherited location fields plus the LocationID
 * that picks the location, tagged with a 25-character CustomMaxLength limit.
 */
#region Using Directives

using Obverel.API.Data.Models.Infrastructure.Attributes;
using System.Runtime.Serialization;

#endregion

namespace Obverel.DataModels.DTOs
{
    [DataContract(Namespace = "")]
    public class UpdateLocationDTO : LocationDTOPropertiesBase
    {
        #region Properties

        [DataMember]
        [CustomMaxLength(25, nameof(LocationID), nameof(UpdateLocationDTO))]
        public string LocationID { get; set; }

        #endregion
    }
}

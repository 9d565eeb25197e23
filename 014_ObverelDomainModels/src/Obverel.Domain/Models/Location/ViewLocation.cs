/*
 * Extends UpdateLocation with a display name and creation and modification audit fields.
 */
using System;

namespace Obverel.Domain.Models.Location
{
    public class ViewLocation : UpdateLocation
    {
        public string DisplayName { get; set; }
        public string ModifiedBy { get; set; }
        public int? ModifiedByUserNumber { get; set; }
        /// <summary>
        /// Non-nullable here, though Location keeps ModifiedDate nullable.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
        public string CreatedBy { get; set; }
        public int? CreatedByUserNumber { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}

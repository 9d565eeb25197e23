/*
 * Describes a location row keyed by a string ID that the caller chooses. It holds address, contact
 * and three free-form user fields, plus optional region and organization numbers.
 */
using Obverel.API.Data.Models.Infrastructure;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Obverel.API.Data.Models.Models.LocationModels
{
    using System;

    public class Location : Entity
    {
        /// <summary>
        /// String key; the mapping does not generate it, so it must be set before the entity is
        /// added.
        /// </summary>
        public string LocationID { get; set; }
        public string LocationName { get; set; }
        public string LocationAddress1 { get; set; }
        public string LocationAddress2 { get; set; }
        public string LocationCity { get; set; }
        public string LocationState { get; set; }
        public string LocationZip { get; set; }
        public string LocationCountry { get; set; }
        public string LocationPhone { get; set; }
        public string LocationPhone2 { get; set; }
        public string LocationFax { get; set; }
        public string LocationEmail { get; set; }
        public string LocationContactPerson { get; set; }
        public Nullable<int> RegionID { get; set; }
        public string UserDef1 { get; set; }
        public string UserDef2 { get; set; }
        public string UserDef3 { get; set; }
        /// <summary>
        /// Nullable integer; nothing in this class ties it to an organization object.
        /// </summary>
        public Nullable<int> OrganizationID { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }

        public Location()
        {
            // Stamps local construction time; EF overwrites it with the stored value when it loads
            // rows.
            this.CreatedDate = DateTime.Now;
        }
    }
}

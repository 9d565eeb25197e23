/*
 * Lets location searches be narrowed column by column, with a typed filter for each field of
 * Location. Int ids and user numbers get int filters, text gets string filters and dates get date
 * filters. User-defined fields get a sequence of location UDF filters.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Location
{
    public class LocationFilter : FilterBase<LocationSortOptions>
    {
        public IntFilter Iid { get; set; }
        public StringFilter Id { get; set; }
        public StringFilter Name { get; set; }
        public StringFilter Address1 { get; set; }
        public StringFilter Address2 { get; set; }
        public StringFilter City { get; set; }
        public StringFilter State { get; set; }
        public StringFilter Zip { get; set; }
        public StringFilter Country { get; set; }
        public StringFilter Phone { get; set; }
        public StringFilter Phone2 { get; set; }
        public StringFilter Fax { get; set; }
        public StringFilter Email { get; set; }
        public StringFilter ContactPerson { get; set; }
        public IntFilter RegionId { get; set; }
        public IntFilter OrganizationId { get; set; }
        public StringFilter CreatedBy { get; set; }
        public IntFilter CreatedByUserNumber { get; set; }
        public DateFilter CreatedDate { get; set; }
        public StringFilter ModifiedBy { get; set; }
        public IntFilter ModifiedByUserNumber { get; set; }
        public DateFilter ModifiedDate { get; set; }
        /// <summary>
        /// Starts as an empty list, so enumerating Udfs on a fresh filter needs no null check; any
        /// sequence can be assigned in its place.
        /// </summary>
        public IEnumerable<ILocationUdfFilter> Udfs { get; set; } = new List<ILocationUdfFilter>();
    }
}

/*
 * Holds one location record as public fields: identifiers, address and contact details, optional
 * region and organization links, audit data, and its user-defined field values.
 */
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Location
{
    public class Location
    {
        /// <summary>
        /// Iid is an int and Id a string; the record keeps both.
        /// </summary>
        public int Iid;
        public string Id;
        public string Name;
        public string Address1;
        public string Address2;
        public string City;
        public string State;
        public string Zip;
        public string Country;
        public string Phone;
        public string Phone2;
        public string Fax;
        public string Email;
        public string ContactPerson;
        public int? RegionId;
        public int? OrganizationId;
        public string CreatedBy;
        public int? CreatedByUserNumber;
        public DateTime CreatedDate;
        public string ModifiedBy;
        public int? ModifiedByUserNumber;
        public DateTime? ModifiedDate;
        /// <summary>
        /// Udf is the only property here and has no initial value, so it is null until set.
        /// </summary>
        public IEnumerable<UserDefinedFieldValue> Udf { get; set; }
    }
}

/*
 * Entity for one row of the OrganizationsUserDef5 table: an integer key, an optional text value, a
 * nullable numeric display order, and ModifiedBy. Column rules are set in
 * OrganizationsUserDef5Configuration.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Attributes;

namespace Obverel.API.Data.Models.Models {
    public class OrganizationsUserDef5 : Entity {
        public int OrgUserDef5ID { get; set; }

        public String OrgUserDef5 { get; set; }

        public double? DisplayOrder { get; set; }

        public String ModifiedBy { get; set; }
    }
}

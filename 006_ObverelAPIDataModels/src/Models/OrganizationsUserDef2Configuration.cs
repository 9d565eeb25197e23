/*
 * Maps OrganizationsUserDef2 to the OrganizationsUserDef2 table in a chosen schema (dbo by
 * default), with OrgUserDef2ID as an integer key. The text value is optional and capped at 50
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class OrganizationsUserDef2Configuration : EntityTypeConfiguration<OrganizationsUserDef2> {
        public OrganizationsUserDef2Configuration() : this("dbo") {}

        public OrganizationsUserDef2Configuration(string schema = "dbo") {
            ToTable($"{schema}.OrganizationsUserDef2");

            //Primary Key
            this.HasKeyIntegerID(x => x.OrgUserDef2ID);

            //Common Fields
            Property(x => x.OrgUserDef2).HasColumnName("OrgUserDef2").IsOptional().HasMaxLength(50);
            // DisplayOrder accepts null.
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            // ModifiedBy is required, unlike the two columns above, so a row cannot be saved
            // without it.
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsRequired();
        }
    }
}

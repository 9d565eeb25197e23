/*
 * Maps OrganizationsUserDef1 to the OrganizationsUserDef1 table in a chosen schema (dbo by
 * default), with OrgUserDef1ID as an integer key. The text value is optional and capped at 50
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class OrganizationsUserDef1Configuration : EntityTypeConfiguration<OrganizationsUserDef1> {
        public OrganizationsUserDef1Configuration() : this("dbo") {}

        public OrganizationsUserDef1Configuration(string schema = "dbo") {
            ToTable($"{schema}.OrganizationsUserDef1");

            // Primary key
            this.HasKeyIntegerID(x => x.OrgUserDef1ID);

            // Common properties
            Property(x => x.OrgUserDef1).HasColumnName("OrgUserDef1").IsOptional().HasMaxLength(50);
            // DisplayOrder may be null.
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            // ModifiedBy is the only required column here, so it must be set before saving a row.
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsRequired();
        }
    }
}

/*
 * Maps OrganizationsUserDef4 to the OrganizationsUserDef4 table in a chosen schema (dbo by
 * default), with OrgUserDef4ID as an integer key. The text value is optional and capped at 50
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class OrganizationsUserDef4Configuration : EntityTypeConfiguration<OrganizationsUserDef4> {
        public OrganizationsUserDef4Configuration() : this("dbo") {}

        public OrganizationsUserDef4Configuration(string schema = "dbo") {
            ToTable($"{schema}.OrganizationsUserDef4");

            //Primary Key
            this.HasKeyIntegerID(x => x.OrgUserDef4ID);

            //Common Fields
            Property(x => x.OrgUserDef4).HasColumnName("OrgUserDef4").IsOptional().HasMaxLength(50);
            // DisplayOrder accepts null.
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            // ModifiedBy is required, unlike the two columns above, so a row cannot be saved
            // without it.
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsRequired();
        }
    }
}

/*
 * Maps OrganizationsUserDef3 to the OrganizationsUserDef3 table in a chosen schema (dbo by
 * default), with OrgUserDef3ID as an integer key. The text value is optional and capped at 50
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class OrganizationsUserDef3Configuration : EntityTypeConfiguration<OrganizationsUserDef3> {
        public OrganizationsUserDef3Configuration() : this("dbo") {}

        public OrganizationsUserDef3Configuration(string schema = "dbo") {
            ToTable($"{schema}.OrganizationsUserDef3");

            //Primary Key
            this.HasKeyIntegerID(x => x.OrgUserDef3ID);

            //Common Fields
            Property(x => x.OrgUserDef3).HasColumnName("OrgUserDef3").IsOptional().HasMaxLength(50);
            // DisplayOrder accepts null.
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            // ModifiedBy is required, unlike the two columns above, so a row cannot be saved
            // without it.
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsRequired();
        }
    }
}

/*
 * Maps OrganizationsUserDef5 to the OrganizationsUserDef5 table in a chosen schema (dbo by
 * default), with OrgUserDef5ID as an integer key. The text value is optional and capped at 50
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class OrganizationsUserDef5Configuration : EntityTypeConfiguration<OrganizationsUserDef5> {
        public OrganizationsUserDef5Configuration() : this("dbo") {}

        public OrganizationsUserDef5Configuration(string schema = "dbo") {
            ToTable($"{schema}.OrganizationsUserDef5");

            //Primary Key
            this.HasKeyIntegerID(x => x.OrgUserDef5ID);

            //Common Fields
            Property(x => x.OrgUserDef5).HasColumnName("OrgUserDef5").IsOptional().HasMaxLength(50);
            // DisplayOrder accepts null.
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            // ModifiedBy is required, unlike the two columns above, so a row cannot be saved
            // without it.
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsRequired();
        }
    }
}

/*
 * Maps the Organization entity to the Organizations table in a schema that defaults to dbo. The
 * key is an identity integer, and only the key, OrganizationName and InternalIssues are required.
 * String lengths vary by field: 20 for State and Zip, and 50 for names, addresses, contacts and
 * user columns. OrgEmail allows 100, the five OrgUDef text fields 200, logos, links and SiteTitle
 * 500, and WebAddress and Note 1000.
 */
using System.Data.Entity.ModelConfiguration;

namespace Obverel.API.Data.Models.Models.OrganizationModels
{
    internal class OrganizationConfiguration : EntityTypeConfiguration<Organization>
    {
        /// <summary>
        /// Parameterless construction resolves to this overload, so the default registration uses
        /// dbo.
        /// </summary>
        public OrganizationConfiguration() : this("dbo") { }
        public OrganizationConfiguration(string schema = "dbo")
        {
            // Schema and table are joined with a dot, which EF6 splits into schema and table, by
            // default dbo and Organizations.
            ToTable(schema + ".Organizations");
            HasKey(x => x.OrganizationID);

            // The database numbers new organizations; a key set before insert is not sent, and the
            // generated value is read back after saving.
            Property(x => x.OrganizationID).HasColumnName("OrganizationID").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // A null name fails EF validation on save, and names over 50 characters fail the
            // length check.
            Property(x => x.OrganizationName).HasColumnName("OrganizationName").IsRequired().HasMaxLength(50);
            Property(x => x.Address1).HasColumnName("Address1").IsOptional().HasMaxLength(50);
            Property(x => x.Address2).HasColumnName("Address2").IsOptional().HasMaxLength(50);
            Property(x => x.City).HasColumnName("City").IsOptional().HasMaxLength(50);
            Property(x => x.State).HasColumnName("State").IsOptional().HasMaxLength(20);
            Property(x => x.Zip).HasColumnName("Zip").IsOptional().HasMaxLength(20);
            Property(x => x.Phone).HasColumnName("Phone").IsOptional().HasMaxLength(50);
            Property(x => x.WebAddress).HasColumnName("WebAddress").IsOptional().HasMaxLength(1000);
            // Required without a length limit, so only a null value is rejected.
            Property(x => x.InternalIssues).HasColumnName("InternalIssues").IsRequired();
            Property(x => x.OrgUDef1).HasColumnName("OrgUDef1").IsOptional().HasMaxLength(200);
            Property(x => x.OrgUDef2).HasColumnName("OrgUDef2").IsOptional().HasMaxLength(200);
            Property(x => x.OrgUDef3).HasColumnName("OrgUDef3").IsOptional().HasMaxLength(200);
            Property(x => x.OrgUDef4).HasColumnName("OrgUDef4").IsOptional().HasMaxLength(200);
            Property(x => x.OrgUDef5).HasColumnName("OrgUDef5").IsOptional().HasMaxLength(200);
            // The five OrgUDefID columns are mapped without length limits, unlike the OrgUDef text
            // columns at 200 characters.
            Property(x => x.OrgUDefID1).HasColumnName("OrgUDefID1").IsOptional();
            Property(x => x.OrgUDefID2).HasColumnName("OrgUDefID2").IsOptional();
            Property(x => x.OrgUDefID3).HasColumnName("OrgUDefID3").IsOptional();
            Property(x => x.OrgUDefID4).HasColumnName("OrgUDefID4").IsOptional();
            Property(x => x.OrgUDefID5).HasColumnName("OrgUDefID5").IsOptional();
            Property(x => x.OrgUDefDate1).HasColumnName("OrgUDefDate1").IsOptional();
            Property(x => x.OrgUDefDate2).HasColumnName("OrgUDefDate2").IsOptional();
            Property(x => x.Note).HasColumnName("Note").IsOptional().HasMaxLength(1000);
            Property(x => x.OrgContactPerson).HasColumnName("OrgContactPerson").IsOptional().HasMaxLength(50);
            Property(x => x.OrgEmail).HasColumnName("OrgEmail").IsOptional().HasMaxLength(100);
            Property(x => x.BillingReference).HasColumnName("BillingReference").IsOptional().HasMaxLength(50);
            // The logo, link and SiteTitle columns share a 500-character limit.
            Property(x => x.TitleBarLogo).HasColumnName("TitleBarLogo").IsOptional().HasMaxLength(500);
            Property(x => x.TitleBarLogoLink).HasColumnName("TitleBarLogoLink").IsOptional().HasMaxLength(500);
            Property(x => x.LeftMenuLogo).HasColumnName("LeftMenuLogo").IsOptional().HasMaxLength(500);
            Property(x => x.LeftMenuLogoLink).HasColumnName("LeftMenuLogoLink").IsOptional().HasMaxLength(500);
            Property(x => x.SiteTitle).HasColumnName("SiteTitle").IsOptional().HasMaxLength(500);
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            Property(x => x.EmailFromName).HasColumnName("EmailFromName").IsOptional().HasMaxLength(50);
            Property(x => x.EmailFromAddress).HasColumnName("EmailFromAddress").IsOptional().HasMaxLength(50);
            // ObveRelUser is also a serialized member of UpdateOrganizationDTO, and this mapping
            // caps it at 50 characters.
            Property(x => x.ObveRelUser).HasColumnName("ObveRelUser").IsOptional().HasMaxLength(50);
            Property(x => x.SecondaryContactUser).HasColumnName("SecondaryContactUser").IsOptional().HasMaxLength(50);
            Property(x => x.TertiaryContactUser).HasColumnName("TertiaryContactUser").IsOptional().HasMaxLength(50);
        }
    }
}

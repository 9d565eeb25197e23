/*
 * Maps Location to the Locations table in the given schema, which defaults to dbo, and makes every
 * column except the key optional. String limits are 50 characters, except LocationID at 25 and
 * LocationEmail at 100. RegionID and OrganizationID are mapped as plain nullable integers without
 * any relationship.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using Obverel.API.Data.Models.Models.LocationModels;

namespace Obverel.API.Data.Models.Models.LocationModels
{
    internal class LocationConfiguration : EntityTypeConfiguration<Location>
    {
        /// <summary>
        /// Parameterless construction resolves to this overload and fixes the schema to dbo.
        /// </summary>
        public LocationConfiguration() : this("dbo") { }
        public LocationConfiguration(string schema = "dbo")
        {
            //Table & Column Mappings
            ToTable(schema + ".Locations");
            this.HasKey(x => x.LocationID);
            // DatabaseGeneratedOption.None means EF sends whatever key the caller set; a null ID
            // fails the required check and one longer than 25 characters fails the length check.
            Property(x => x.LocationID).HasColumnName("LocationID").IsRequired().HasMaxLength(25).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.LocationName).HasColumnName("LocationName").IsOptional().HasMaxLength(50);
            Property(x => x.LocationAddress1).HasColumnName("LocationAddress1").IsOptional().HasMaxLength(50);
            Property(x => x.LocationAddress2).HasColumnName("LocationAddress2").IsOptional().HasMaxLength(50);
            Property(x => x.LocationCity).HasColumnName("LocationCity").IsOptional().HasMaxLength(50);
            Property(x => x.LocationState).HasColumnName("LocationState").IsOptional().HasMaxLength(50);
            Property(x => x.LocationZip).HasColumnName("LocationZip").IsOptional().HasMaxLength(50);
            Property(x => x.LocationCountry).HasColumnName("LocationCountry").IsOptional().HasMaxLength(50);
            Property(x => x.LocationPhone).HasColumnName("LocationPhone").IsOptional().HasMaxLength(50);
            Property(x => x.LocationPhone2).HasColumnName("LocationPhone2").IsOptional().HasMaxLength(50);
            Property(x => x.LocationFax).HasColumnName("LocationFax").IsOptional().HasMaxLength(50);
            // Email gets 100 characters, double the limit of the other text columns.
            Property(x => x.LocationEmail).HasColumnName("LocationEmail").IsOptional().HasMaxLength(100);
            Property(x => x.LocationContactPerson).HasColumnName("LocationContactPerson").IsOptional().HasMaxLength(50);
            Property(x => x.RegionID).HasColumnName("RegionID").IsOptional();
            Property(x => x.UserDef1).HasColumnName("UserDef1").IsOptional().HasMaxLength(50);
            Property(x => x.UserDef2).HasColumnName("UserDef2").IsOptional().HasMaxLength(50);
            Property(x => x.UserDef3).HasColumnName("UserDef3").IsOptional().HasMaxLength(50);
            // Stored as a bare integer; this mapping declares no link to the Organizations table.
            Property(x => x.OrganizationID).HasColumnName("OrganizationID").IsOptional();
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            // Optional column, though the entity constructor fills it for new objects.
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
        }
    }
}

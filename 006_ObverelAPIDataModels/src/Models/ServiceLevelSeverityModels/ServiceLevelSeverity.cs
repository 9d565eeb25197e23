/*
 * Maps service-level severity rows to an Entity Framework entity and configures their table.
 * ServiceLevelSeverity exposes each column as a property, and ID aliases the SeverityID key.
 * ServiceLevelSeverityConfiguration supplies the table name, identity key, required name and
 * column lengths to the model builder.
 */
using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Xml.Serialization;

namespace Obverel.API.Data.Models.Models.ServiceLevelSeverityModels
{
    [MetadataTypeAttribute(typeof(ServiceLevelSeverityMetadata))]
    [CustomEntityIdPropertyName("SeverityID")]
    public class ServiceLevelSeverity : Entity, IEntityCommon
    {
        /// <summary>
        /// Excluded from the mapping; it only forwards to SeverityID, so setting ID changes the
        /// key.
        /// </summary>
        [NotMapped]
        public int ID { get { return SeverityID; } set { SeverityID = value; } }

        public int SeverityID { get; set; }
        public string Severity { get; set; }
        /// <summary>
        /// A nullable double lets a row have no order at all, and a value such as 1.5 can sit
        /// between 1 and 2.
        /// </summary>
        public double? DisplayOrder { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string SeverityDescription { get; set; }

        public ServiceLevelSeverity()
        {
        }
    }
    
    public class ServiceLevelSeverityMetadata
    {
    }

    internal class ServiceLevelSeverityConfiguration : EntityTypeConfiguration<ServiceLevelSeverity>
    {
        public ServiceLevelSeverityConfiguration() : this("dbo") { }

        public ServiceLevelSeverityConfiguration(string schema = "dbo")
        {
            // The schema is put in front of the table name; with the default "dbo" the table is
            // dbo.ServiceLevelSeverities.
            ToTable(schema + ".ServiceLevelSeverities");
            HasKey(x => x.SeverityID);

            Property(x => x.SeverityID).HasColumnName("SeverityID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Severity is the one required text column, limited to 50 characters;
            // SeverityDescription below allows 256 and may be null.
            Property(x => x.Severity).HasColumnName("Severity").IsRequired().HasMaxLength(50);
            Property(x => x.DisplayOrder).HasColumnName("DisplayOrder").IsOptional();
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            Property(x => x.SeverityDescription).HasColumnName("SeverityDescription").IsOptional().HasMaxLength(256);
        }
    }
}

/*
 * Maps a service-level agreement row to an Entity Framework entity and describes its table in a
 * fluent configuration. ServiceLevelAgreement carries each column as a plain property, with ID
 * forwarding to the SLAID key. ServiceLevelAgreementConfiguration gives the model builder the
 * table name, the key, identity generation, nullability and string lengths.
 */
using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Xml.Serialization;

namespace Obverel.API.Data.Models.Models.ServiceLevelAgreementModels
{
    [MetadataTypeAttribute(typeof(ServiceLevelAgreementMetadata))]
    [CustomEntityIdPropertyName("SLAID")]
    public class ServiceLevelAgreement : Entity, IEntityCommon
    {
        /// <summary>
        /// NotMapped stops EF from looking for an ID column; reads and writes pass straight through
        /// to SLAID, so both names always hold one value.
        /// </summary>
        [NotMapped]
        public int ID { get { return SLAID; } set { SLAID = value; } }

        public int SLAID { get; set; }
        /// <summary>
        /// SLID, ClientID and DefaultSeverityID are stored as bare integers; the configuration
        /// below declares no relationship or foreign key for them.
        /// </summary>
        public int SLID { get; set; }
        public string ClientType { get; set; }
        public int ClientID { get; set; }
        public DateTime? ServiceStartDate { get; set; }
        public DateTime? ServiceEndDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? DefaultSeverityID { get; set; }

        public ServiceLevelAgreement()
        {
        }
    }
    
    public class ServiceLevelAgreementMetadata
    {
    }

    internal class ServiceLevelAgreementConfiguration : EntityTypeConfiguration<ServiceLevelAgreement>
    {
        public ServiceLevelAgreementConfiguration() : this("dbo") { }

        /// <summary>
        /// Both constructors reach this body, and the parameterless one passes "dbo". A caller may
        /// give another schema, so "sales" yields the table sales.ServiceLevelAgreements.
        /// </summary>
        public ServiceLevelAgreementConfiguration(string schema = "dbo")
        {
            ToTable(schema + ".ServiceLevelAgreements");
            HasKey(x => x.SLAID);

            // Identity means the database assigns SLAID on insert, so a value set on a new entity
            // is not written.
            Property(x => x.SLAID).HasColumnName("SLAID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.SLID).HasColumnName("SLID").IsRequired();
            Property(x => x.ClientType).HasColumnName("ClientType").IsRequired().HasMaxLength(50);
            Property(x => x.ClientID).HasColumnName("ClientID").IsRequired();
            Property(x => x.ServiceStartDate).HasColumnName("ServiceStartDate").IsOptional();
            Property(x => x.ServiceEndDate).HasColumnName("ServiceEndDate").IsOptional();
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            Property(x => x.DefaultSeverityID).HasColumnName("DefaultSeverityID").IsOptional();
        }
    }
}

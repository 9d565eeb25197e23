/*
 * Maps service-level term rows to an Entity Framework entity and configures their table. Each
 * ServiceLevelTerm row holds an SLID and a SeverityID, optional response and resolution times, a
 * coverage window of times and days, a comment and audit fields. ServiceLevelTermConfiguration
 * gives the model builder the table name, identity key, nullability and lengths. The entity
 * constructor sets the one non-null flag before any save.
 */
using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Xml.Serialization;

namespace Obverel.API.Data.Models.Models.ServiceLevelTermModels
{
    [MetadataTypeAttribute(typeof(ServiceLevelTermMetadata))]
    [CustomEntityIdPropertyName("SLTermsID")]
    public class ServiceLevelTerm : Entity, IEntityCommon
    {
        /// <summary>
        /// Not mapped; gets and sets SLTermsID directly.
        /// </summary>
        [NotMapped]
        public int ID { get { return SLTermsID; } set { SLTermsID = value; } }

        public int SLTermsID { get; set; }
        /// <summary>
        /// SLID and SeverityID are required integer columns, with no relationship declared in this
        /// configuration.
        /// </summary>
        public int SLID { get; set; }
        public int SeverityID { get; set; }
        public int? ResponseTime { get; set; }
        public int? ResolutionTime { get; set; }
        /// <summary>
        /// The coverage times store full DateTime values, date part included; the coverage days
        /// beside them are nullable integers.
        /// </summary>
        public DateTime? CoverageStartTime { get; set; }
        public DateTime? CoverageEndTime { get; set; }
        public int? CoverageStartDay { get; set; }
        public int? CoverageEndDay { get; set; }
        public string Comment { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public bool UseSystemOffDates { get; set; }

        public ServiceLevelTerm()
        {
            // bool already defaults to false, and the assignment makes that starting value
            // explicit. The column is required, so every saved row stores true or false.
            UseSystemOffDates = false;
        }
    }
    
    public class ServiceLevelTermMetadata
    {
    }

    internal class ServiceLevelTermConfiguration : EntityTypeConfiguration<ServiceLevelTerm>
    {
        public ServiceLevelTermConfiguration() : this("dbo") { }

        /// <summary>
        /// The parameterless constructor reaches this body with "dbo"; any other schema string
        /// changes only the prefix of ServiceLevelTerms.
        /// </summary>
        public ServiceLevelTermConfiguration(string schema = "dbo")
        {
            ToTable(schema + ".ServiceLevelTerms");
            HasKey(x => x.SLTermsID);

            Property(x => x.SLTermsID).HasColumnName("SLTermsID").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.SLID).HasColumnName("SLID").IsRequired();
            Property(x => x.SeverityID).HasColumnName("SeverityID").IsRequired();
            Property(x => x.ResponseTime).HasColumnName("ResponseTime").IsOptional();
            Property(x => x.ResolutionTime).HasColumnName("ResolutionTime").IsOptional();
            Property(x => x.CoverageStartTime).HasColumnName("CoverageStartTime").IsOptional();
            Property(x => x.CoverageEndTime).HasColumnName("CoverageEndTime").IsOptional();
            Property(x => x.CoverageStartDay).HasColumnName("CoverageStartDay").IsOptional();
            Property(x => x.CoverageEndDay).HasColumnName("CoverageEndDay").IsOptional();
            // Comment allows up to 256 characters, and the audit names allow 50.
            Property(x => x.Comment).HasColumnName("Comment").IsOptional().HasMaxLength(256);
            Property(x => x.CreatedBy).HasColumnName("CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName("CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName("ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").IsOptional();
            Property(x => x.UseSystemOffDates).HasColumnName("UseSystemOffDates").IsRequired();
        }
    }
}

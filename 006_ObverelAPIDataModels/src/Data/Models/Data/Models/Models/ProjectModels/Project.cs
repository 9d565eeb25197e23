/*
 * Declares the project entity and its Entity Framework 6 fluent mapping to the Projects table. A
 * new Project starts with status "Open", Exclusive false and CreatedDate set to the local time,
 * and everything else is null until assigned. The configuration maps each property to a column of
 * the same name, except Project_, and caps the string lengths. OrganizationID and ProjSubstatusID
 * are mapped only as plain nullable integer columns; no relationship or navigation property is
 * configured for them here.
 */
using Obverel.API.Data.Models.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Obverel.API.Data.Models.Models.ProjectModels
{
    public class Project:Entity
    {
        public int ProjectID { get; set; }
        public string ProjectCode { get; set; }
        public string ProjectTitle { get; set; }
        /// <summary>
        /// The trailing underscore avoids a member named like its class; the mapping stores it in
        /// the Project column, which allows up to 256 characters.
        /// </summary>
        public string Project_ { get; set; }
        public string ProjectManager { get; set; }
        /// <summary>
        /// Nullable, so a project may belong to no organization; no foreign key is declared in this
        /// mapping.
        /// </summary>
        public int? OrganizationID { get; set; }
        /// <summary>
        /// Held as a string of at most 25 characters rather than a number, so callers must compare
        /// it as text.
        /// </summary>
        public string LocationID { get; set; }
        public string Status { get; set; }
        public DateTime? CloseDate { get; set; }
        public DateTime? OpenDate { get; set; }
        public DateTime? TargetDate { get; set; }
        public bool? Exclusive { get; set; }
        public int? ProjectCategoryID { get; set; }
        public DateTime? RequiredByDate { get; set; }
        public double? EstimatedHours { get; set; }
        public double? ActualHours { get; set; }
        public double? EstimatedBudget { get; set; }
        public double? ActualBudget { get; set; }
        /// <summary>
        /// Stored as a nullable double with no range check in this code, so values outside 0 to 100
        /// are not stopped here.
        /// </summary>
        public double? PercentCompleted { get; set; }
        public int? ProjSubstatusID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public Project()
        {
            // "Open" has 4 characters and fits the 6-character Status column; any status text
            // longer than 6 characters exceeds that column.
            Status = "Open";
            Exclusive = false;
            CreatedDate = DateTime.Now; 
        }

        
    }
    class ProjectConfiguration : EntityTypeConfiguration<Project>
    {
        /// <summary>
        /// Both constructors end up with the schema "dbo" when none is given, so the table is
        /// dbo.Projects.
        /// </summary>
        public ProjectConfiguration() : this("dbo") { }
        public ProjectConfiguration(string schema = "dbo")
        {
            ToTable(schema + ".Projects");
            HasKey(x => x.ProjectID);

            // The database generates ProjectID on insert, so a new project has no stored key until
            // it has been saved.
            Property(x => x.ProjectID).HasColumnName(@"ProjectID").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.ProjectCode).HasColumnName(@"ProjectCode").IsOptional().HasMaxLength(30);
            Property(x => x.ProjectTitle).HasColumnName(@"ProjectTitle").IsOptional().HasMaxLength(50);
            Property(x => x.Project_).HasColumnName(@"Project").IsOptional().HasMaxLength(256);
            Property(x => x.ProjectManager).HasColumnName(@"ProjectManager").IsOptional().HasMaxLength(50);
            Property(x => x.OrganizationID).HasColumnName(@"OrganizationID").IsOptional();
            Property(x => x.LocationID).HasColumnName(@"LocationID").IsOptional().HasMaxLength(25);
            // This 6-character cap is the tightest limit in the mapping and governs every status
            // value written.
            Property(x => x.Status).HasColumnName(@"Status").IsOptional().HasMaxLength(6);
            Property(x => x.CloseDate).HasColumnName(@"CloseDate").IsOptional();
            Property(x => x.OpenDate).HasColumnName(@"OpenDate").IsOptional();
            Property(x => x.TargetDate).HasColumnName(@"TargetDate").IsOptional();
            Property(x => x.Exclusive).HasColumnName(@"Exclusive").IsOptional();
            Property(x => x.ProjectCategoryID).HasColumnName(@"ProjectCategoryID").IsOptional();
            Property(x => x.RequiredByDate).HasColumnName(@"RequiredByDate").IsOptional();
            Property(x => x.EstimatedHours).HasColumnName(@"EstimatedHours").IsOptional();
            Property(x => x.ActualHours).HasColumnName(@"ActualHours").IsOptional();
            Property(x => x.EstimatedBudget).HasColumnName(@"EstimatedBudget").IsOptional();
            Property(x => x.ActualBudget).HasColumnName(@"ActualBudget").IsOptional();
            Property(x => x.PercentCompleted).HasColumnName(@"PercentCompleted").IsOptional();
            Property(x => x.ProjSubstatusID).HasColumnName(@"ProjSubstatusID").IsOptional();
            Property(x => x.CreatedBy).HasColumnName(@"CreatedBy").IsOptional().HasMaxLength(50);
            Property(x => x.CreatedDate).HasColumnName(@"CreatedDate").IsOptional();
            Property(x => x.ModifiedBy).HasColumnName(@"ModifiedBy").IsOptional().HasMaxLength(50);
            Property(x => x.ModifiedDate).HasColumnName(@"ModifiedDate").IsOptional();
        }
    }
}

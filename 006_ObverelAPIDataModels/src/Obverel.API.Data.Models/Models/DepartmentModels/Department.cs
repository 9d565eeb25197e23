/*
 * Maps departments to dbo.Departments, with ID as an alias of DepartmentID. Users is left out of
 * the model, so the only link EF knows between the two types is User.Department.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.UserModels;

namespace Obverel.API.Data.Models.Models.DepartmentModels
{
    /// <summary>
    /// A responsible department (table dbo.Departments).
    /// </summary>
    public class Department : Entity, IEntityCommon
    {
        [NotMapped]
        public int ID { get { return DepartmentID; } set { DepartmentID = value; } }

        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        /// <summary>
        /// A non-nullable bool, so a new Department reads as active (false) until it is set.
        /// Internal, by contrast, can be null.
        /// </summary>
        public bool Inactive { get; set; }
        public bool? Internal { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Because it is NotMapped, EF never loads or saves it, even though it is virtual. Any code
        /// that needs the list must fill it itself.
        /// </summary>
        [NotMapped]
        public virtual ICollection<User> Users { get; set; }
    }

    internal class DepartmentConfiguration : EntityTypeConfiguration<Department>
    {
        public DepartmentConfiguration()
        {
            ToTable("dbo.Departments");
            HasKey(x => x.DepartmentID);
            Property(x => x.DepartmentID).HasColumnName("DepartmentID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // DepartmentName is required, with at most 50 characters.
            Property(x => x.DepartmentName).IsRequired().HasMaxLength(50);
        }
    }
}

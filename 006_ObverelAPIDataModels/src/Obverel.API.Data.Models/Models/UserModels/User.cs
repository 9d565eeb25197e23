/*
 * Maps users to dbo.Users with UserNbr as the identity key. Unlike the other entities, User does
 * not implement IEntityCommon and has no ID alias. Data-annotation metadata is attached from
 * UserMetadata through MetadataType. Department is a virtual navigation property that EF's naming
 * convention pairs with DepartmentID, while ActiveDirectoryUserSetting is left out of the model.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Models.DepartmentModels;

namespace Obverel.API.Data.Models.Models.UserModels
{
    /// <summary>
    /// A user (table dbo.Users), keyed by its user number.
    /// </summary>
    [MetadataType(typeof(UserMetadata))]
    public class User : Entity
    {
        /// <summary>
        /// UserNbr is the numeric key. UserID is a separate string of at most 50 characters that
        /// the configuration marks as required, so the two must not be mixed up.
        /// </summary>
        public int UserNbr { get; set; }
        public string UserID { get; set; }
        public int? UserTypeID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string EMail { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Pager { get; set; }
        public string LocationID { get; set; }
        /// <summary>
        /// Nullable, so a user may have no department, in which case Department has nothing to
        /// point to.
        /// </summary>
        public int? DepartmentID { get; set; }
        /// <summary>
        /// PrimaryOrganizationId, HomePageID, TimeZoneID and AuthenticationTypeId are non-nullable
        /// ints, so each is 0 on a new User until it is set.
        /// </summary>
        public int PrimaryOrganizationId { get; set; }
        public int HomePageID { get; set; }
        public int TimeZoneID { get; set; }
        public bool TimeZoneDlt { get; set; }
        public string ListFormat { get; set; }
        public Guid? DefaultIssueHubTabId { get; set; }
        public bool Inactive { get; set; }
        public bool? CannotLogin { get; set; }
        public bool? IsSysAdmin { get; set; }
        public bool? ShowDebug { get; set; }
        public bool? DashboardShowTimer { get; set; }
        public int? DashboardDefaultClass { get; set; }
        public int? DashboardDefaultMonths { get; set; }
        public int? DashboardReload { get; set; }
        /// <summary>
        /// Nullable, so a user with no recorded attempts may read as null rather than 0.
        /// </summary>
        public int? LoginAttempts { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public string RedirectTo { get; set; }
        public int? UserDef1ID { get; set; }
        public string UserDef1 { get; set; }
        public int? UserDef2ID { get; set; }
        public string UserDef2 { get; set; }
        public int? UserDef3ID { get; set; }
        public string UserDef3 { get; set; }
        public DateTime? UserDefDate { get; set; }
        public string UserPhoto { get; set; }
        public int AuthenticationTypeId { get; set; }
        public string AuthenticationUserId { get; set; }
        public string AuthenticationSource { get; set; }
        public string WindowsIdentifier { get; set; }
        public bool? SystemUser { get; set; }
        public string Colp4 { get; set; }
        public string Colp5 { get; set; }
        public string Colp6 { get; set; }
        public string RecordType { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// NotMapped, so EF neither loads nor saves it even though it is virtual. Callers fill it
        /// themselves.
        /// </summary>
        [NotMapped]
        public virtual ActiveDirectoryUserSetting ActiveDirectoryUserSetting { get; set; }

        /// <summary>
        /// Virtual, so EF can load it on first access if lazy loading is enabled for the context.
        /// Otherwise it stays empty unless it is included in the query.
        /// </summary>
        public virtual Department Department { get; set; }
    }

    internal class UserConfiguration : EntityTypeConfiguration<User>
    {
        public UserConfiguration()
        {
            ToTable("dbo.Users");
            HasKey(x => x.UserNbr);
            Property(x => x.UserNbr).HasColumnName("UserNbr").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // UserID is marked required, with at most 50 characters.
            Property(x => x.UserID).IsRequired().HasMaxLength(50);
        }
    }
}

/*
 * Maps GroupsMember to the GroupsMembers table in a chosen schema (dbo by default), with
 * GroupMemberID as an integer key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Obverel.API.Data.Models.Infrastructure;

namespace Obverel.API.Data.Models.Models {
    internal class GroupsMemberConfiguration : EntityTypeConfiguration<GroupsMember> {
        public GroupsMemberConfiguration() : this("dbo") {}

        public GroupsMemberConfiguration(string schema = "dbo") {
            ToTable($"{schema}.GroupsMembers");

            //Primary Key
            this.HasKeyIntegerID(x => x.GroupMemberID);

            //Common Fields
            Property(x => x.GroupID).HasColumnName("GroupID").IsRequired().HasMaxLength(50);
            // Both identifiers are required and limited to 50 characters, so every row must name a
            // group and a user.
            Property(x => x.UserID).HasColumnName("UserID").IsRequired().HasMaxLength(50);
        }
    }
}
